/*
 * Rebuilds a solid from the layer images. Cells reduces each layer to a grid of solid cells.
 * ExecuteInternally then walks the range holding the grids of the layers below, at and above the
 * current one, and adds a square face on each side of a solid cell whose neighbour is empty. Each
 * cell is a box from the previous layer's Z to its own, sized by the pixel pitch times the quality
 * step. Faces are split into triangles collected in one list and written once as a binary STL.
 */
using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;
using UVtools.Core.MeshFormats;

namespace UVtools.Core.Operations;

public enum LayerExportMeshFormat : byte
{
    [Description("Binary STL (.stl)")] BinarySTL
}

/// <summary>
/// Each value is the cell's side in pixels, cast to int as the step.
/// </summary>
public enum LayerExportMeshQuality : byte
{
    [Description("Accurate: each pixel")] Accurate = 1,
    [Description("Average: each 2 x 2 pixels")] Average = 2,
    [Description("Quick: each 4 x 4 pixels")] Quick = 4
}

/// <summary>
/// Writes the lit pixels of the layers as a closed mesh: one box a pixel, a pixel wide and a layer high,
/// with a face wherever the box beside it is empty.
/// </summary>
public sealed class OperationLayerExportMesh : Operation
{
    #region Properties

    public override string Title => "Export layers to mesh";

    public override string Description => "Rebuilds the model from its layers as a mesh file.";

    public override bool CanROI => false;

    public override bool HaveProfiles => false;

    public string? FilePath { get; set => RaiseAndSetIfChanged(ref field, value); }

    public LayerExportMeshFormat MeshFileFormat { get; set => RaiseAndSetIfChanged(ref field, value); }

    public LayerExportMeshQuality Quality { get; set => RaiseAndSetIfChanged(ref field, value); } = LayerExportMeshQuality.Accurate;

    public RotateDirection RotateDirection { get; set => RaiseAndSetIfChanged(ref field, value); }

    public FlipDirection FlipDirection { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// A pixel is solid above 127; otherwise any lit pixel is.
    /// </summary>
    public bool StripAntiAliasing { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    #endregion

    #region Constructor

    public OperationLayerExportMesh() { }

    public OperationLayerExportMesh(FileFormat slicerFile) : base(slicerFile) { }

    #endregion

    #region Methods

    public override string? Validate() =>
        base.Validate() ?? (string.IsNullOrWhiteSpace(FilePath) ? "Choose the file to write." : null);

    /// <summary>
    /// The solid cells of a layer, each <see cref="Quality"/> pixels square.
    /// </summary>
    private bool[,] Cells(uint index)
    {
        using var layer = SlicerFile[index].LayerMat;
        using var image = layer.CropRotateFlip(Rectangle.Empty, RotateDirection, FlipDirection);
        var step = (int)Quality;
        // Rounds up so edge pixels still get a cell: a width of 1441 with step 4 gives 361
        // columns, the last covering one pixel.
        var cells = new bool[(image.Width + step - 1) / step, (image.Height + step - 1) / step];
        var pixels = image.GetDataByteSpan();
        // Reads the span as one byte a pixel in rows of Width bytes. The OR makes a cell solid
        // when any one of its pixels passes the threshold, e.g. a single pixel of 200 in a 4 x 4
        // block under Quick.
        for (int y = 0; y < image.Height; y++)
        for (int x = 0; x < image.Width; x++)
            cells[x / step, y / step] |= pixels[y * image.Width + x] > (StripAntiAliasing ? 127 : 0);
        return cells;
    }

    protected override void ExecuteInternally()
    {
        var turned = RotateDirection is RotateDirection.Rotate90Clockwise or RotateDirection.Rotate90CounterClockwise;
        // The pixel size is the display size over the resolution, e.g. 120 over 2400 pixels gives
        // 0.05, the value also used when the display size is not positive.
        float pixelX = SlicerFile.DisplayWidth > 0 ? SlicerFile.DisplayWidth / SlicerFile.ResolutionX : 0.05f;
        float pixelY = SlicerFile.DisplayHeight > 0 ? SlicerFile.DisplayHeight / SlicerFile.ResolutionY : 0.05f;
        // A quarter turn swaps the image's axes, so the pixel sizes swap with them.
        if (turned) (pixelX, pixelY) = (pixelY, pixelX);
        pixelX *= (int)Quality;
        pixelY *= (int)Quality;

        var corners = new List<Vector3>();
        // Each quad becomes the triangles a-b-c and a-c-d, so corners always grows by whole
        // triangles of three points.
        void Quad(Vector3 a, Vector3 b, Vector3 c, Vector3 d) => corners.AddRange([a, b, c, a, c, d]);

        bool[,]? below = null;
        var current = Cells(LayerIndexStart);
        // z0 is the bottom of the current slab: the previous layer's height, or 0 for layer 0.
        var z0 = LayerIndexStart == 0 ? 0 : SlicerFile[LayerIndexStart - 1].PositionZ;
        for (var index = LayerIndexStart; index <= LayerIndexEnd; index++)
        {
            // above stays null on the last layer, and below is null on the first, so those layers
            // always get top and bottom faces.
            var above = index < LayerIndexEnd ? Cells(index + 1) : null;
            var z1 = SlicerFile[index].PositionZ;
            int width = current.GetLength(0), height = current.GetLength(1);
            // Cells outside the grid, or in a null grid, count as empty, so cells on the border
            // get side faces.
            bool Solid(bool[,]? cells, int x, int y) => cells is not null && x >= 0 && y >= 0 && x < width && y < height && cells[x, y];
            for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                if (!current[x, y]) continue;
                // The image's rows go down; the mesh's Y goes up.
                float x0 = x * pixelX, x1 = x0 + pixelX, y0 = (height - 1 - y) * pixelY, y1 = y0 + pixelY;
                if (!Solid(current, x - 1, y)) Quad(new(x0, y0, z0), new(x0, y0, z1), new(x0, y1, z1), new(x0, y1, z0));
                if (!Solid(current, x + 1, y)) Quad(new(x1, y0, z0), new(x1, y1, z0), new(x1, y1, z1), new(x1, y0, z1));
                // Row y + 1 lies lower in the mesh, so its missing neighbour gives the face at y0;
                // row y - 1 gives the one at y1.
                if (!Solid(current, x, y + 1)) Quad(new(x0, y0, z0), new(x1, y0, z0), new(x1, y0, z1), new(x0, y0, z1));
                if (!Solid(current, x, y - 1)) Quad(new(x0, y1, z0), new(x0, y1, z1), new(x1, y1, z1), new(x1, y1, z0));
                if (!Solid(below, x, y)) Quad(new(x0, y0, z0), new(x0, y1, z0), new(x1, y1, z0), new(x1, y0, z0));
                if (!Solid(above, x, y)) Quad(new(x0, y0, z1), new(x1, y0, z1), new(x1, y1, z1), new(x0, y1, z1));
            }

            (below, current) = (current, above!);
            // The next layer's slab starts at this one's top.
            z0 = z1;
        }

        MeshFile.WriteBinaryStl(FilePath!, corners);
    }

    #endregion
}
