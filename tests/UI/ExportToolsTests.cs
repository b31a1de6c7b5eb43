/*
 * Runs the export tools on generated files, either through the main window or on an operation
 * built directly. It then reads the written GIF, HTML, PNG and STL files back to check frame
 * counts, names, sizes, pixels and whether the mesh is closed. ReadStl parses the binary STL for
 * the mesh test. Crop_rotate_flip checks CropRotateFlip on a small 3 x 2 image whose values show
 * where each pixel lands.
 */
using System.Drawing;
using System.Numerics;
using Avalonia.Headless.XUnit;
using Sdcb.SimdCodecs.Gif;
using SkiaSharp;
using UVtools.Core.Extensions;
using UVtools.Core.Operations;
using UVtools.UI.Controls.Tools;

namespace UVtools.Tests.UI;

public class ExportToolsTests
{
    [AvaloniaFact]
    public void Gif_export_writes_a_frame_per_packed_layer()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create(5));
        var path = TestFiles.TempPath("layers.gif");
        TestFiles.RunTool<ToolLayerExportGifControl>(control =>
        {
            control.Operation.FilePath = path;
            // Skip 1 exports every other layer, and a scale of 100 with no clipping keeps the full
            // 20 x 10 frame.
            control.Operation.Skip = 1;
            control.Operation.Fps = 30;
            control.Operation.Scale = 100;
            control.Operation.ClipLayerImage = false;
            control.Operation.RepeatCount = 3;
        });

        var info = GifDecoder.ReadInfo(File.ReadAllBytes(path));
        Assert.Equal((20, 10, 3), (info.Width, info.Height, info.FrameCount)); // layers 0, 2 and 4
        // Setting RepeatCount makes the GIF carry a loop count.
        Assert.NotNull(info.LoopCount);
    }

    [Fact]
    public void Gif_delay_rounds_to_hundredths_and_skip_packs_the_range()
    {
        var gif = new OperationLayerExportGif(TestFiles.Create(10)) { Fps = 30, Skip = 2 };
        // 1000 / 30 gives 33.3 ms, and the delay is kept to whole hundredths of a second, so it
        // becomes 30 ms.
        Assert.Equal(30u, gif.RoundedFrameDelayMilliseconds); // 33.3 ms
        Assert.Equal(4u, gif.LayersToPack); // 0, 3, 6, 9
        // 4 frames at 0.03 s each.
        Assert.Equal(0.12, gif.RoundedDuration);
        gif.Fps = 0;
        // With Fps 0 the test expects a 1 s delay.
        Assert.Equal(1000u, gif.RoundedFrameDelayMilliseconds);
    }

    [AvaloniaFact]
    public void Html_export_holds_the_chosen_parts()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create(3));
        var path = TestFiles.TempPath("file.html");
        TestFiles.RunTool<ToolLayerExportHtmlControl>(control =>
        {
            control.Operation.FilePath = path;
            control.Operation.ExportRawData = false;
        });

        var html = File.ReadAllText(path);
        // The heading is the name OpenInMainWindow saved the file under.
        Assert.Contains("<h1>model.mslz</h1>", html);
        Assert.Contains("id=\"layer-settings\"", html);
        // 0.15 is 3 layers of 0.05 mm.
        Assert.Contains("<td>0.15</td>", html);
        Assert.Equal(4, html.Split("data:image/png;base64,").Length - 1); // a thumbnail and three layers
        // ExportRawData false leaves the raw-data section out.
        Assert.DoesNotContain("id=\"raw-data\"", html);
    }

    [AvaloniaFact]
    public void Image_export_writes_a_named_file_per_layer()
    {
        var main = TestFiles.OpenInMainWindow(TestFiles.Create(11));
        // Only this 4 x 3 region at the origin is exported.
        main.ROI = new Rectangle(0, 0, 4, 3);
        var folder = TestFiles.TempPath("images");
        TestFiles.RunTool<ToolLayerExportImageControl>(control =>
        {
            control.Operation.OutputFolder = folder;
            control.Operation.PrependFileName = "slice";
            control.Operation.ProduceRotateDirection = RotateDirection.Rotate90Clockwise;
        });

        var files = Directory.GetFiles(folder).Select(file => Path.GetFileName(file)).Order().ToArray();
        Assert.Equal(11, files.Length);
        // Eleven layers end at index 10, so names are padded to two digits.
        Assert.Equal(["slice00.png", "slice01.png"], files[..2]);
        using var image = SKBitmap.Decode(Path.Combine(folder, "slice01.png"));
        Assert.Equal((3, 4), (image.Width, image.Height)); // the region, turned
        Assert.Equal(101, image.GetPixel(1, 1).Red); // (1, 1) of a 3 px high region turned clockwise comes from (1, 1)
    }

    [Fact]
    public void Image_names_are_padded_to_the_last_layer_index()
    {
        var export = new OperationLayerExportImage(TestFiles.Create(101)) { PrependFileName = "", ProduceImageType = LayerExportImageType.JPG };
        // The last index, 100, has three digits, so 7 becomes 007. With an empty prefix the name
        // is just the number and the extension.
        Assert.Equal(("007.jpg", "100.jpg"), (export.GetFileName(7), export.GetFileName(100)));
        export.LeftPad = false;
        Assert.Equal("7.jpg", export.GetFileName(7));
    }

    [Fact]
    public void Crop_rotate_flip_turns_the_pixels()
    {
        using var mat = TestFiles.CreateMat(3, 2, (x, y) => (byte)(y * 3 + x + 1)); // 1 2 3 / 4 5 6
        byte[] Turned(RotateDirection rotate, FlipDirection flip)
        {
            // Rectangle.Empty is expected to mean the whole image, since every result below holds
            // all 6 values.
            using var result = mat.CropRotateFlip(Rectangle.Empty, rotate, flip);
            return result.GetDataByteSpan().ToArray();
        }

        // Results are row-major. Turned clockwise, the 3 x 2 image becomes 2 wide and 3 high, with
        // rows 4 1, 5 2 and 6 3.
        Assert.Equal([4, 1, 5, 2, 6, 3], Turned(RotateDirection.Rotate90Clockwise, FlipDirection.None));
        Assert.Equal([3, 6, 2, 5, 1, 4], Turned(RotateDirection.Rotate90CounterClockwise, FlipDirection.None));
        Assert.Equal([6, 5, 4, 3, 2, 1], Turned(RotateDirection.Rotate180, FlipDirection.None));
        Assert.Equal([3, 2, 1, 6, 5, 4], Turned(RotateDirection.None, FlipDirection.Horizontally));
        Assert.Equal([4, 5, 6, 1, 2, 3], Turned(RotateDirection.None, FlipDirection.Vertically));
    }

    [AvaloniaFact]
    public void Mesh_export_writes_a_closed_surface_of_the_lit_pixels()
    {
        // An L of three pixels on two layers: 3 x 2 = 6 boxes.
        TestFiles.OpenInMainWindow(TestFiles.Create(2, (_, x, y) => x < 2 && y == 0 || x == 0 && y == 1 ? (byte)255 : (byte)0));
        var path = TestFiles.TempPath("model.stl");
        TestFiles.RunTool<ToolLayerExportMeshControl>(control => control.Operation.FilePath = path);

        var triangles = ReadStl(path);
        // Faces: top and bottom 3 + 3, sides 8 per layer: (6 + 16) x 2 triangles.
        Assert.Equal(44, triangles.Count);
        // Closed: every edge is shared by two triangles, once in each direction.
        var edges = triangles.SelectMany(t => new[] { (t[0], t[1]), (t[1], t[2]), (t[2], t[0]) }).ToList();
        // Each directed edge must have its reverse somewhere, so no edge is open and all faces
        // wind the same way.
        Assert.All(edges, edge => Assert.Contains((edge.Item2, edge.Item1), edges));
        // Two layers of 0.05 mm put the top at 0.1.
        Assert.Equal(0.1f, triangles.Max(t => t.Max(corner => corner.Z)), 0.0001f);
        Assert.Equal(0.4f, triangles.Max(t => t.Max(corner => corner.X)), 0.0001f); // 2 px of 4 mm / 20 px
    }

    /// <summary>
    /// Reads a binary STL: an 80-byte header, a uint32 triangle count, then for each triangle 12
    /// floats (a normal and three corners) and a 2-byte attribute. The normal is dropped.
    /// </summary>
    private static List<Vector3[]> ReadStl(string path)
    {
        using var reader = new BinaryReader(File.OpenRead(path));
        reader.ReadBytes(80);
        var count = reader.ReadUInt32();
        var triangles = new List<Vector3[]>();
        for (int i = 0; i < count; i++)
        {
            var values = Enumerable.Range(0, 12).Select(_ => reader.ReadSingle()).ToArray();
            reader.ReadUInt16();
            triangles.Add([new(values[3], values[4], values[5]), new(values[6], values[7], values[8]), new(values[9], values[10], values[11])]);
        }

        return triangles;
    }
}
