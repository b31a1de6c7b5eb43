using System.ComponentModel;
using System.Drawing;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Layers;

/// <summary>
/// A printing issue found in a file's layers.
/// </summary>
public class MainIssue
{
    public enum IssueType
    {
        /// <summary>Lit pixels with nothing lit under them on the layer below.</summary>
        [Description("Island")] Island,
        /// <summary>Lit pixels reaching past the layer below by more than the margin.</summary>
        [Description("Overhang")] Overhang,
        /// <summary>Empty pixels enclosed on every side and above: resin can't drain from them.</summary>
        [Description("Resin trap")] ResinTrap,
        /// <summary>Lit pixels on the image's edge.</summary>
        [Description("Touching bounds")] TouchingBound
    }

    public IssueType Type { get; set; }

    /// <summary>
    /// The first layer it is on.
    /// </summary>
    public uint LayerIndex { get; init; }

    /// <summary>
    /// How many layers it spans.
    /// </summary>
    public uint LayerCount { get; init; } = 1;

    /// <summary>
    /// Its pixels on its first layer.
    /// </summary>
    public Point[] Pixels { get; init; } = [];

    /// <summary>
    /// Its size, in pixels (in voxels for a resin trap).
    /// </summary>
    public double Area { get; set; }

    public string LayerInfoString => LayerCount > 1 ? $"Layers {LayerIndex} to {LayerIndex + LayerCount - 1}" : $"Layer {LayerIndex}";

    public Rectangle BoundingRectangle => Pixels.Length == 0 ? Rectangle.Empty
        : Rectangle.FromLTRB(Pixels.Min(p => p.X), Pixels.Min(p => p.Y), Pixels.Max(p => p.X) + 1, Pixels.Max(p => p.Y) + 1);

    public override string ToString() => $"{Type}: {LayerInfoString}, {Area} px";

    #region Detection

    /// <summary>
    /// Finds the islands, overhangs, resin traps and pixels touching the bounds of a file.
    /// </summary>
    /// <param name="overhangMargin">How many pixels a layer may reach past the one below.</param>
    public static List<MainIssue> Detect(FileFormat slicerFile, int overhangMargin = 5)
    {
        int width = (int)slicerFile.ResolutionX, height = (int)slicerFile.ResolutionY;
        var lit = slicerFile.Layers.Select(layer =>
        {
            using var mat = layer.LayerMat;
            return mat.GetDataByteSpan().ToArray().Select(pixel => pixel > 0).ToArray();
        }).ToArray();
        var issues = new List<MainIssue>();
        MainIssue Issue(IssueType type, List<(int Layer, int Index)> cells)
        {
            var first = cells.Min(cell => cell.Layer);
            return new MainIssue
            {
                Type = type, LayerIndex = (uint)first, LayerCount = (uint)(cells.Max(cell => cell.Layer) - first + 1), Area = cells.Count,
                Pixels = cells.Where(cell => cell.Layer == first).Select(cell => new Point(cell.Index % width, cell.Index / width)).ToArray()
            };
        }

        for (int layer = 0; layer < lit.Length; layer++)
        {
            var pixels = lit[layer];
            var edge = Enumerable.Range(0, pixels.Length).Where(i => pixels[i] && (i % width is 0 || i % width == width - 1 || i / width is 0 || i / width == height - 1))
                .Select(i => (layer, i)).ToList();
            if (edge.Count > 0) issues.Add(Issue(IssueType.TouchingBound, edge));
            if (layer == 0) continue;

            var below = lit[layer - 1];
            var islandPixels = new HashSet<int>();
            foreach (var group in PixelGroups.Find(width, height, 1, (_, i) => pixels[i]))
            {
                if (group.Any(cell => below[cell.Index])) continue;
                issues.Add(Issue(IssueType.Island, group.Select(cell => (layer, cell.Index)).ToList()));
                islandPixels.UnionWith(group.Select(cell => cell.Index));
            }

            // Past the margin: no lit pixel of the layer below within it.
            bool Unsupported(int i)
            {
                if (!pixels[i] || islandPixels.Contains(i)) return false;
                int x = i % width, y = i / width;
                for (int ny = Math.Max(0, y - overhangMargin); ny <= Math.Min(height - 1, y + overhangMargin); ny++)
                for (int nx = Math.Max(0, x - overhangMargin); nx <= Math.Min(width - 1, x + overhangMargin); nx++)
                    if (below[ny * width + nx]) return false;
                return true;
            }

            foreach (var group in PixelGroups.Find(width, height, 1, (_, i) => Unsupported(i)))
                issues.Add(Issue(IssueType.Overhang, group.Select(cell => (layer, cell.Index)).ToList()));
        }

        // Resin drains through the image's edge and out of the top: the empty cells reached from there are open.
        foreach (var group in PixelGroups.Find(width, height, lit.Length, (layer, i) => !lit[layer][i]))
        {
            if (group.Any(cell => cell.Layer == lit.Length - 1 || cell.Index % width is 0 || cell.Index % width == width - 1
                                  || cell.Index / width is 0 || cell.Index / width == height - 1)) continue;
            issues.Add(Issue(IssueType.ResinTrap, group));
        }

        return issues;
    }

    #endregion
}
