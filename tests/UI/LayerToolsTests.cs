/*
 * Runs the blur, pattern, double-exposure and light-bleed operations on small generated files and
 * checks the pixels and layer settings they produce. Some tests open the file in the main window
 * and run a tool through TestFiles.RunTool, whose callback sets up the control's operation before
 * it runs. Others build the operation directly on a file and call Execute. Pixels come back as a
 * flat array indexed y * 20 + x, because these images are 20 pixels wide and 10 tall.
 */
using System.Drawing;
using Avalonia.Headless.XUnit;
using UVtools.Core.Operations;
using UVtools.UI;
using UVtools.UI.Controls.Tools;

namespace UVtools.Tests.UI;

public class LayerToolsTests
{
    /// <summary>
    /// Lights the 6 x 4 px square at (4, 3) of every layer.
    /// </summary>
    private static byte Square(int layer, int x, int y) => x is >= 4 and < 10 && y is >= 3 and < 7 ? (byte)255 : (byte)0;

    [AvaloniaFact]
    public void Blur_softens_the_edges_only_inside_the_region()
    {
        var main = TestFiles.OpenInMainWindow(TestFiles.Create(2, Square));
        // The region covers x 0 to 6, so the square's left edge (x = 4) is inside it and its right
        // edge (x = 9) is outside.
        main.ROI = new Rectangle(0, 0, 7, 10);
        TestFiles.RunTool<ToolBlurControl>(control =>
        {
            control.Operation!.BlurOperation = BlurAlgorithm.Blur;
            control.Operation.Size = 3;
        });

        var pixels = TestFiles.Pixels(0);
        // A 3-wide box blur at x = 4 averages x = 3, 4 and 5: (0 + 255 + 255) / 3 = 170, which is
        // 255 * 2 / 3.
        Assert.Equal(255 * 2 / 3, pixels[5 * 20 + 4]); // the left edge, inside the region
        Assert.Equal(255, pixels[5 * 20 + 9]); // the right edge, outside
        Assert.Equal(0, pixels[5 * 20 + 10]);
        // Layer 1 gets the same value, so the tool ran on both layers and not only on the one
        // shown.
        Assert.Equal(255 * 2 / 3, TestFiles.Pixels(1)[5 * 20 + 4]);
    }

    [Fact]
    public void Gaussian_blur_reaches_as_far_as_its_size()
    {
        byte[] Row(int size)
        {
            // The single layer steps hard from 0 to 200 between x = 9 and x = 10.
            var file = TestFiles.Create(1, (_, x, _) => x >= 10 ? (byte)200 : (byte)0);
            new OperationBlur(file) { Size = size }.Execute();
            using var mat = file[0].LayerMat;
            return mat.GetDataByteSpan().Slice(5 * 20 + 7, 6).ToArray(); // x = 7 to 12 across the edge
        }

        // With size 3 only x = 9 and x = 10 change (48 and 152, which sum to 200). With size 5, x
        // = 8 and x = 11 change as well.
        Assert.Equal([0, 0, 48, 152, 200, 200], Row(3)); // one pixel each side
        Assert.Equal([0, 14, 63, 137, 186, 200], Row(5)); // two
    }

    [Fact]
    public void Blur_refuses_an_even_size_where_its_kind_needs_odd()
    {
        var blur = new OperationBlur(TestFiles.Create()) { Size = 4, BlurOperation = BlurAlgorithm.GaussianBlur };
        // Gaussian and median blur both reject an even size with a message that mentions "odd".
        // The plain blur accepts size 4, and Validate returns null when nothing is wrong.
        Assert.Contains("odd", blur.Validate());
        blur.BlurOperation = BlurAlgorithm.MedianBlur;
        Assert.Contains("odd", blur.Validate());
        blur.BlurOperation = BlurAlgorithm.Blur;
        Assert.Null(blur.Validate());
    }

    [AvaloniaFact]
    public void Pattern_tiles_the_region_in_a_grid()
    {
        // As the assertions across these tests show, TestFiles.Create() gives three layers, and
        // layer i has a 2 x 2 square at (i, i) with brightness 100 + i.
        var main = TestFiles.OpenInMainWindow(TestFiles.Create());
        main.ROI = new Rectangle(0, 0, 2, 2); // layer 0's square
        TestFiles.RunTool<ToolPatternControl>(control =>
        {
            control.Operation!.SetAnchor("0");
            control.Operation.Cols = 3;
            control.Operation.Rows = 2;
            control.Operation.ColSpacing = 1;
            control.Operation.RowSpacing = 2;
        });

        var pixels = TestFiles.Pixels(0);
        // Tiles step by tile size plus spacing: columns at x = 0, 3, 6 (2 + 1) and rows at y = 0,
        // 4 (2 + 2). Point (7, 5) is the last pixel of the bottom-right tile.
        foreach (var (x, y) in new[] { (0, 0), (3, 0), (6, 0), (0, 4), (3, 4), (7, 5) }) Assert.Equal(100, pixels[y * 20 + x]);
        // Six tiles of 4 pixels and nothing else are lit, so the source square at (0, 0) counts as
        // one of the tiles.
        Assert.Equal(6 * 4, pixels.Count(pixel => pixel > 0));
        // Layer 2's region is empty, so its tiles add nothing and only its own square at (2, 2)
        // stays lit.
        Assert.Equal(4, TestFiles.Pixels(2).Count(pixel => pixel > 0)); // its square is outside the region
    }

    [AvaloniaFact]
    public void Pattern_fit_and_spacing_arithmetic()
    {
        // No window is involved: the region is given to the constructor, so the limits come from
        // the 20 x 10 image and the 2 x 2 block at (8, 4).
        var pattern = new OperationPattern(TestFiles.Create(), new Rectangle(8, 4, 2, 2)) { ColSpacing = 1, RowSpacing = 1 };
        Assert.Equal((7u, 3u), (pattern.MaxCols, pattern.MaxRows)); // (20 + 1) / 3, (10 + 1) / 3
        pattern.Cols = 3;
        // The free width 20 - 3 * 2 = 14 is shared over the 2 gaps between 3 columns, giving 7.
        pattern.FillColumnSpacing();
        Assert.Equal(7, pattern.ColSpacing); // (20 - 3 * 2) / 2
        // The grid is 3 * 2 + 2 * 7 = 20 wide. Centered on the region's middle, x = 9, it starts
        // at 9 - 10 = -1, which is off the image.
        Assert.Equal(new Rectangle(-1, 4, 20, 2), pattern.Boundary); // centered on the region
        Assert.False(pattern.IsWithinBoundary);
        // Anchor "4" places the 20-wide grid at x = 0 and keeps y = 4 = (10 - 2) / 2, so the grid
        // now fits.
        pattern.SetAnchor("4");
        Assert.Equal(new Rectangle(0, 4, 20, 2), pattern.Boundary);
        Assert.True(pattern.IsWithinBoundary);
        // Four rows need 4 * 2 + 3 * 1 = 11 pixels, but the image is 10 pixels tall.
        pattern.Rows = 4;
        Assert.False(pattern.IsWithinBoundary);
        Assert.Contains("does not fit", pattern.Validate());
        // Zero columns are clamped up to one.
        pattern.Cols = 0;
        Assert.Equal(1u, pattern.Cols);
    }

    [AvaloniaFact]
    public void Double_exposure_doubles_each_layer_at_the_same_height()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create(3, Square));
        TestFiles.RunTool<ToolDoubleExposureControl>(control =>
        {
            control.Operation.FirstBottomExposure = 30;
            control.Operation.SecondBottomExposure = 10;
            control.Operation.FirstNormalErodeIterations = 1;
            control.Operation.SecondNormalExposure = 1.5f;
            control.Operation.SecondNormalErodeIterations = 0;
            // With SecondLayerDifference set, a normal layer's second exposure holds only what the
            // first exposure lost to erosion.
            control.Operation.SecondLayerDifference = true;
            control.Operation.SecondLayerDifferenceOverlapErodeIterations = 0;
            control.Operation.SecondLayerLiftHeight = 0.5f;
        });

        var file = App.SlicerFile!;
        // Each of the 3 layers becomes two, and the single bottom layer becomes two bottom layers.
        Assert.Equal((6u, (ushort)2), (file.LayerCount, file.BottomLayerCount));
        // The copy has the same Z as its original, so doubling adds no height.
        Assert.Equal(file[0].PositionZ, file[1].PositionZ);
        Assert.Equal((30f, 10f, 0.5f), (file[0].ExposureTime, file[1].ExposureTime, file[1].LiftHeight));
        // The first exposure of the first normal layer keeps a lift of 6; only the second copies
        // take the 0.5.
        Assert.Equal(6f, file[2].LiftHeight);
        // Normal layers: the first eroded by one pixel, the second only the rim the first left out.
        Assert.Equal(4 * 2, TestFiles.Pixels(2).Count(pixel => pixel > 0));
        // Eroding the 6 x 4 square by one pixel leaves 4 x 2 = 8 pixels, so the rim is 24 - 8 =
        // 16.
        Assert.Equal(6 * 4 - 4 * 2, TestFiles.Pixels(3).Count(pixel => pixel > 0));
        Assert.Equal(1.5f, file[3].ExposureTime);
    }

    [Fact]
    public void Double_exposure_erodes_a_model_on_the_image_edge_only_inside()
    {
        var file = TestFiles.Create(2, (_, x, y) => x < 6 && y < 4 ? (byte)255 : (byte)0);
        // Layer 0 is outside the range. Layer 1 becomes indexes 1 and 2, so file[1] is its first,
        // eroded exposure.
        new OperationDoubleExposure(file) { LayerIndexStart = 1, FirstNormalErodeIterations = 1 }.Execute();
        // The 6 x 4 block at (0, 0) became 5 x 3: only the right and bottom sides were eroded.
        Assert.Equal(new Rectangle(0, 0, 5, 3), file[1].BoundingRectangle);
    }

    [AvaloniaFact]
    public void Double_exposure_splits_bottom_and_normal_by_the_range()
    {
        var operation = new OperationDoubleExposure(TestFiles.Create(4));
        Assert.True(operation.IsBottomLayersEnabled && operation.IsNormalLayersEnabled);
        operation.LayerIndexStart = 1;
        // Starting the range at 1 skips layer 0, the only bottom layer.
        Assert.False(operation.IsBottomLayersEnabled);
        operation.LayerIndexStart = 0;
        operation.LayerIndexEnd = 0;
        // The range 0 to 0 holds only the bottom layer.
        Assert.False(operation.IsNormalLayersEnabled);
        Assert.Equal((20f, 2f), (operation.FirstBottomExposure, operation.SecondNormalExposure));
    }

    [AvaloniaFact]
    public void Light_bleed_dims_the_pixels_after_an_empty_gap()
    {
        // Pixel (0, 0) is lit on layers 1 to 4 and empty on layer 0; pixel (1, 0) on every layer.
        TestFiles.OpenInMainWindow(TestFiles.Create(5, (i, x, y) => y == 0 && (x == 1 || x == 0 && i > 0) ? (byte)200 : (byte)0));
        TestFiles.RunTool<ToolLightBleedCompensationControl>(control => control.Operation!.DimBy = "40, 25");

        // Pixel (0, 0) starts a run on layer 1, after the empty layer 0: 200 - 40 = 160, then 200
        // - 25 = 175, then 200 once the list runs out. Pixel (1, 0) starts on layer 0 with no gap
        // below it, so it is never dimmed.
        Assert.Equal([0, 200], TestFiles.Pixels(0)[..2]);
        Assert.Equal([160, 200], TestFiles.Pixels(1)[..2]);
        Assert.Equal([175, 200], TestFiles.Pixels(2)[..2]);
        Assert.Equal([200, 200], TestFiles.Pixels(3)[..2]);

        var operation = new OperationLightBleedCompensation(App.SlicerFile!)
            { DimBy = "10", DimSubject = LightBleedDimSubject.AllRuns, LookupMode = LightBleedLookupMode.Next };
        operation.Execute();
        Assert.Equal([190, 190], TestFiles.Pixels(4)[..2]); // before the top of the file
        Assert.Equal(200, TestFiles.Pixels(0)[1]);
    }

    [Fact]
    public void Light_bleed_parses_dim_by_and_refuses_a_bad_value()
    {
        var operation = new OperationLightBleedCompensation(TestFiles.Create()) { DimBy = " 40,25 , 10" };
        Assert.Equal([40, 25, 10], operation.DimByValues);
        // The largest step, 40, sets the floor: 255 - 40 = 215, and 215 / 255 = 84.31 %.
        Assert.Equal((40, 215, 84.31), (operation.MaximumSubtraction, operation.MinimumBrightness, operation.MinimumBrightnessPercentage));
        // Each of these values fails the 1 to 254 range and leaves the floor at 255, as if nothing
        // were dimmed.
        foreach (var bad in new[] { "40, x", "0", "255", "" })
        {
            operation.DimBy = bad;
            Assert.Contains("1 to 254", operation.Validate());
            Assert.Equal(255, operation.MinimumBrightness);
        }
    }
}
