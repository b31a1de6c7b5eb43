/*
 * Relieves the raft layers, from the ignored first layers up to the mask layer where the supports
 * start. The mask layer, found by FindMaskLayer unless set, is dilated into a keep area around the
 * supports. Each raft layer is then repainted through Paint, which only changes pixels lit in that
 * layer's own image. Relief and Dimming set the raft's interior outside the keep area to
 * OutputPixelBrightness, Relief only inside a grid of round holes. The other types clear the raft
 * outside the keep area, then draw lines between support centres or triangle tabs on them.
 */
using System.ComponentModel;
using System.Drawing;
using Emgu.CV;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;

namespace UVtools.Core.Operations;

public enum RaftReliefTypes : byte
{
    [Description("Relief: drill a grid of holes in the raft")] Relief,
    [Description("Dimming: dim the raft")] Dimming,
    [Description("Decimate: keep only the raft under the supports")] Decimate,
    [Description("Linked lines: decimate, then link each support to its nearest ones")] LinkedLines,
    [Description("Tabs: decimate, then add a triangle tab on each support")] Tabs
}

/// <summary>
/// Saves resin and eases removal on the raft layers, those below the mask layer (where the
/// supports start), while keeping the raft under the supports.
/// </summary>
public sealed class OperationRaftRelief : Operation
{
    #region Properties

    public override string Title => "Raft relief";

    public override string Description =>
        "Relieves the raft: drills holes in it, dims it, or keeps only the parts under the supports, optionally linked by lines or with tabs.";

    public override bool CanROI => false;

    public override bool HideGenericLayerRange => true;

    public RaftReliefTypes RaftReliefType
    {
        get;
        set
        {
            // The Is flags are derived from the type, so they are announced only when the type
            // really changes.
            if (!RaiseAndSetIfChanged(ref field, value)) return;
            foreach (var name in (string[])[nameof(IsRelief), nameof(IsDimming), nameof(IsDecimate), nameof(IsLinkedLines), nameof(IsTabs)])
                RaisePropertyChanged(name);
        }
    }

    public bool IsRelief => RaftReliefType == RaftReliefTypes.Relief;
    public bool IsDimming => RaftReliefType == RaftReliefTypes.Dimming;
    public bool IsDecimate => RaftReliefType == RaftReliefTypes.Decimate;
    public bool IsLinkedLines => RaftReliefType == RaftReliefTypes.LinkedLines;
    public bool IsTabs => RaftReliefType == RaftReliefTypes.Tabs;

    /// <summary>
    /// The first layer of the supports, whose lit pixels are kept on the raft; 0 finds it.
    /// </summary>
    public uint MaskLayerIndex { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The first layers, left as they are.
    /// </summary>
    public byte LayerExposureIgnoreFirstLayers { get; set => RaiseAndSetIfChanged(ref field, value); }

    public byte OutputPixelBrightness
    {
        get;
        set
        {
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged(nameof(OutputPixelCoveragePercent));
        }
    }

    /// <summary>
    /// A brightness of 128 shows as 50.2 percent.
    /// </summary>
    public decimal OutputPixelCoveragePercent => Math.Round(OutputPixelBrightness * 100M / 255M, 2);

    public byte LinesPixelBrightness { get; set => RaiseAndSetIfChanged(ref field, value); } = 255;

    /// <summary>
    /// How many pixels around the supports are kept.
    /// </summary>
    public byte ExpandSupportsMargin { get; set => RaiseAndSetIfChanged(ref field, value); } = 15;

    /// <summary>
    /// The rim of the raft, in pixels, kept whole.
    /// </summary>
    public byte WallMargin { get; set => RaiseAndSetIfChanged(ref field, value); } = 20;

    public ushort TabTriangleBase { get; set => RaiseAndSetIfChanged(ref field, value); } = 40;

    public ushort TabTriangleHeight { get; set => RaiseAndSetIfChanged(ref field, value); } = 40;

    /// <summary>
    /// With linked lines, each support links to at least this many nearest supports.
    /// </summary>
    public byte TabTriangleMinLinks { get; set => RaiseAndSetIfChanged(ref field, value); } = 2;

    /// <summary>
    /// With linked lines, the outermost supports are linked all around.
    /// </summary>
    public bool TabTriangleLinkOuterSupports { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    public byte CircleDiameter { get; set => RaiseAndSetIfChanged(ref field, value); } = 20;

    public byte LineThickness { get; set => RaiseAndSetIfChanged(ref field, value); } = 10;

    public byte CircleHoleSpacing { get; set => RaiseAndSetIfChanged(ref field, value); } = 40;

    #endregion

    #region Constructor

    public OperationRaftRelief() { }

    public OperationRaftRelief(FileFormat slicerFile) : base(slicerFile) { }

    #endregion

    #region Methods

    /// <summary>
    /// Counts the nonzero bytes, one a pixel.
    /// </summary>
    private static int LitCount(Mat mat) => mat.GetDataByteSpan().Length - mat.GetDataByteSpan().Count((byte)0);

    /// <summary>
    /// The mask layer: the set one, else the first after the ignored ones whose lit area is under
    /// half of the layer below; 0 when none is found.
    /// </summary>
    public uint FindMaskLayer()
    {
        // A set index is returned unchecked; Validate checks it against the file.
        if (MaskLayerIndex > 0) return MaskLayerIndex;
        // Math.Min keeps an ignore count past the end of the file on the last layer.
        using var first = SlicerFile[Math.Min(LayerExposureIgnoreFirstLayers, SlicerFile.LastLayerIndex)].LayerMat;
        var previous = LitCount(first);
        for (uint index = LayerExposureIgnoreFirstLayers + 1u; index < SlicerFile.LayerCount; index++)
        {
            using var mat = SlicerFile[index].LayerMat;
            var lit = LitCount(mat);
            // The supports start where the lit area falls below half of the layer under it, in
            // integer halves: 10000 lit pixels then 4000 returns this index, since 4000 < 5000.
            if (lit < previous / 2) return index;
            previous = lit;
        }

        // 0 means not found. The search starts above layer 0, so 0 is never a found mask layer.
        return 0;
    }

    public override string? Validate()
    {
        if (base.Validate() is { } message) return message;
        var mask = FindMaskLayer();
        if (mask == 0) return "No mask layer was found: set the layer where the supports start.";
        // The mask layer must lie above the ignored layers and inside the file, so the raft range
        // from the ignore count to mask - 1 holds at least one layer.
        return mask <= LayerExposureIgnoreFirstLayers || mask > SlicerFile.LastLayerIndex
            ? $"The mask layer {mask} leaves no raft layer to relieve."
            : null;
    }

    /// <summary>
    /// Returns a new Mat, which the caller disposes. The source is left as it is, and zero
    /// iterations give a plain copy.
    /// </summary>
    private static Mat Morph(Mat source, int iterations, bool erode)
    {
        var result = source.Clone();
        if (iterations <= 0) return result;
        // Each iteration with this 3 x 3 ellipse grows or shrinks the lit area by about one pixel.
        // The point (-1, -1) is OpenCV's mark for the element's centre.
        using var element = CvInvoke.GetStructuringElement(Emgu.CV.CvEnum.ElementShape.Ellipse, new Size(3, 3), new Point(-1, -1));
        if (erode) CvInvoke.Erode(source, result, element, new Point(-1, -1), iterations);
        else CvInvoke.Dilate(source, result, element, new Point(-1, -1), iterations);
        return result;
    }

    /// <summary>
    /// The centre of each group of touching lit pixels.
    /// </summary>
    private static List<PointF> Centroids(Mat mat)
    {
        // Copied to an array because a span cannot be captured by the lambda.
        var data = mat.GetDataByteSpan().ToArray();
        // Each centre is the mean column (Index % Width) and mean row (Index / Width) of the
        // group's pixels, e.g. pixels at (2, 3) and (4, 3) give (3, 3).
        return PixelGroups.Find(mat.Width, mat.Height, 1, (_, i) => data[i] > 0)
            .Select(group => new PointF((float)group.Average(cell => cell.Index % mat.Width), (float)group.Average(cell => cell.Index / mat.Width)))
            .ToList();
    }

    /// <summary>
    /// The convex hull of the points, in order around it.
    /// </summary>
    private static List<PointF> Hull(List<PointF> points)
    {
        // Andrew's monotone chain over points sorted by X then Y. With duplicates removed, fewer
        // than three points come back as they are.
        var sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
        if (sorted.Count < 3) return sorted;
        // Positive when o-a-b turns counterclockwise in X-right, Y-up terms. Points giving zero or
        // less are popped, so collinear points drop out.
        static float Cross(PointF o, PointF a, PointF b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        var hull = new List<PointF>();
        // The forward pass builds one chain and the reverse pass the other. start keeps the second
        // pass from popping the first chain's points.
        foreach (var pass in (IEnumerable<PointF>[])[sorted, Enumerable.Reverse(sorted)])
        {
            var start = hull.Count;
            foreach (var point in pass)
            {
                while (hull.Count >= start + 2 && Cross(hull[^2], hull[^1], point) <= 0) hull.RemoveAt(hull.Count - 1);
                hull.Add(point);
            }

            // Each chain's last point is the first of the other chain, so it is dropped to avoid
            // listing it twice.
            hull.RemoveAt(hull.Count - 1);
        }

        return hull;
    }

    /// <summary>
    /// Sets to <paramref name="brightness"/> the lit raft pixels where <paramref name="inside"/>(x, y).
    /// </summary>
    private static void Paint(Span<byte> target, ReadOnlySpan<byte> raft, int width, byte brightness, Func<int, int, bool> inside)
    {
        // Only pixels lit in raft, the unchanged copy, are touched, so empty pixels stay empty. x
        // and y come from the flat index.
        for (int i = 0; i < target.Length; i++)
            if (raft[i] > 0 && inside(i % width, i / width)) target[i] = brightness;
    }

    protected override void ExecuteInternally()
    {
        var maskIndex = FindMaskLayer();
        using var supports = SlicerFile[maskIndex].LayerMat;
        // keep is the supports grown by ExpandSupportsMargin pixels. Pixels inside it are never
        // relieved or cleared.
        using var keep = Morph(supports, ExpandSupportsMargin, false);
        var keepData = keep.GetDataByteSpan().ToArray();
        // Support centres are needed only to draw lines or tabs.
        var centroids = RaftReliefType is RaftReliefTypes.LinkedLines or RaftReliefTypes.Tabs ? Centroids(supports) : [];
        var links = new List<(PointF A, PointF B)>();
        // Each support links to its TabTriangleMinLinks nearest others by squared distance. Two
        // supports nearest to each other add the pair once from each end.
        foreach (var point in RaftReliefType == RaftReliefTypes.LinkedLines ? centroids : [])
            links.AddRange(centroids.Where(other => other != point)
                .OrderBy(other => Math.Pow(other.X - point.X, 2) + Math.Pow(other.Y - point.Y, 2))
                .Take(TabTriangleMinLinks).Select(other => (point, other)));
        if (IsLinkedLines && TabTriangleLinkOuterSupports)
        {
            var hull = Hull(centroids);
            // The modulo closes the loop from the last hull point back to the first.
            for (int i = 0; i < hull.Count; i++) links.Add((hull[i], hull[(i + 1) % hull.Count]));
        }

        // The mean of the support centres, which the tabs point away from.
        var center = centroids.Count == 0 ? PointF.Empty : new PointF(centroids.Average(p => p.X), centroids.Average(p => p.Y));
        // Hole centres repeat every diameter plus spacing, 60 pixels with the defaults.
        var pitch = CircleDiameter + CircleHoleSpacing;
        // The mask layer itself is left as it is.
        for (uint index = LayerExposureIgnoreFirstLayers; index < maskIndex; index++)
        {
            var layer = SlicerFile[index];
            using var mat = layer.LayerMat;
            var data = mat.GetDataByteSpan();
            // raft keeps the layer's original pixels, so Paint's lit test is not disturbed by
            // pixels already written into data.
            var raft = data.ToArray();
            int width = mat.Width;

            if (RaftReliefType is RaftReliefTypes.Relief or RaftReliefTypes.Dimming)
            {
                using var raftMat = mat.Clone();
                // Eroding by WallMargin leaves out a rim of about that many pixels along the
                // raft's edges, which stays whole.
                using var inner = Morph(raftMat, WallMargin, true);
                var innerData = inner.GetDataByteSpan().ToArray();
                var radius = CircleDiameter / 2.0;
                Paint(data, raft, width, OutputPixelBrightness, (x, y) =>
                {
                    var i = y * width + x;
                    // Pixels on the rim or in the keep area keep their value.
                    if (innerData[i] == 0 || keepData[i] > 0) return false;
                    if (IsDimming) return true;
                    // The nearest hole centre of the grid.
                    double cx = Math.Round((x - radius) / pitch) * pitch + radius, cy = Math.Round((y - radius) / pitch) * pitch + radius;
                    // With a diameter of 20 and pitch 60, x = 75 gives round(65 / 60) = 1 and cx =
                    // 70. That is 5 pixels from the centre, so inside the hole.
                    return Math.Pow(x - cx, 2) + Math.Pow(y - cy, 2) <= radius * radius;
                });
            }
            else
            {
                // Clears every lit raft pixel outside the keep area before the lines and tabs are
                // drawn over it.
                Paint(data, raft, width, 0, (x, y) => keepData[y * width + x] == 0);
                foreach (var (a, b) in links)
                    Paint(data, raft, width, LinesPixelBrightness, (x, y) => MatExtensions.DistanceToSegment(a, b, x, y) <= LineThickness / 2.0);
                foreach (var point in IsTabs ? centroids : [])
                {
                    // A triangle on the support, its tip pointing away from the middle of the supports.
                    var angle = Math.Atan2(point.Y - center.Y, point.X - center.X);
                    // The tip lies TabTriangleHeight out from the support along the line from the
                    // centre. A support at the centre gets angle 0, pointing along +X.
                    var tip = new PointF((float)(point.X + Math.Cos(angle) * TabTriangleHeight), (float)(point.Y + Math.Sin(angle) * TabTriangleHeight));
                    var half = TabTriangleBase / 2.0;
                    // The base corners sit half the base to each side, square to that line.
                    var left = new PointF((float)(point.X - Math.Sin(angle) * half), (float)(point.Y + Math.Cos(angle) * half));
                    var right = new PointF((float)(point.X + Math.Sin(angle) * half), (float)(point.Y - Math.Cos(angle) * half));
                    Paint(data, raft, width, LinesPixelBrightness, (x, y) => InTriangle(new PointF(x, y), left, right, tip));
                }
            }

            layer.LayerMat = mat;
        }
    }

    /// <summary>
    /// A point is inside or on an edge when the three side tests don't have mixed signs, which
    /// holds for either winding of the corners.
    /// </summary>
    private static bool InTriangle(PointF p, PointF a, PointF b, PointF c)
    {
        static float Side(PointF p1, PointF p2, PointF p3) => (p1.X - p3.X) * (p2.Y - p3.Y) - (p2.X - p3.X) * (p1.Y - p3.Y);
        float d1 = Side(p, a, b), d2 = Side(p, b, c), d3 = Side(p, c, a);
        return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
    }

    #endregion
}
