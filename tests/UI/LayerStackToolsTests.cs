/*
 * Tests tools that rebuild the layer stack. Dynamic layer height merges alike layers, and raft
 * relief reworks raft layers below the first layer that holds only supports. Redraw model repaints
 * support pixels against a second saved file, and timelapse adds lifts or virtual layers. Most
 * tools run once through the main window. Each also gets an operation built over a generated file,
 * where tables, validation messages and Execute are checked directly.
 */
using Avalonia.Headless.XUnit;
using UVtools.Core.FileFormats;
using UVtools.Core.Operations;
using UVtools.UI;
using UVtools.UI.Controls.Tools;

namespace UVtools.Tests.UI;

public class LayerStackToolsTests
{
    /// <summary>
    /// Layers 0 to 2 light the square at (2, 2), layers 3 to 5 the one at (10, 2), 4 x 4 px each.
    /// </summary>
    private static FileFormat TwoRuns() =>
        TestFiles.Create(6, (i, x, y) => y is >= 2 and < 6 && x >= (i < 3 ? 2 : 10) && x < (i < 3 ? 6 : 14) ? (byte)255 : (byte)0);

    [AvaloniaFact]
    public void Dynamic_layer_height_stacks_alike_layers()
    {
        TestFiles.OpenInMainWindow(TwoRuns());
        TestFiles.RunTool<ToolDynamicLayerHeightControl>(control =>
        {
            control.Operation.MaximumLayerHeight = 0.15f;
            control.Operation.ExposureStep = 0.5f;
            control.Operation.BottomExposureStep = 1;
        });

        var file = App.SlicerFile!;
        // Layers 0 to 2 are alike and so are 3 to 5. 0.15 mm holds three 0.05 mm layers, so each
        // run becomes one layer.
        Assert.Equal(2u, file.LayerCount);
        Assert.Equal((0.15f, 0.3f), (file[0].PositionZ, file[1].PositionZ));
        Assert.Equal((22f, 3f), (file[0].ExposureTime, file[1].ExposureTime)); // bottom 20 + 2 x 1, normal 2 + 2 x 0.5
        Assert.Equal((ushort)1, file.BottomLayerCount);
        // The merged layer keeps the 4 x 4 square, which is 16 px.
        Assert.Equal(16, TestFiles.Pixels(1).Count(pixel => pixel > 0));
    }

    [AvaloniaFact]
    public void Dynamic_layer_height_keeps_to_the_maximum_and_to_alike_layers()
    {
        var file = TwoRuns();
        var operation = new OperationDynamicLayerHeight(file) { MaximumLayerHeight = 0.1f, ExposureSetType = ExposureSetType.Multiplier, ExposureStep = 0.5f };
        operation.RebuildAutoExposureTable();
        // The automatic table lists 0.05 mm at the base 2 s and 0.1 mm at 3 s.
        Assert.Equal([(0.05f, 2f), (0.1f, 3f)], operation.ExposureTable.Select(item => (item.LayerHeight, item.Exposure)));
        operation.CopyAutomaticTableToManual();
        Assert.True(operation.IsExposureSetTypeManual);
        // Row 1 is the 0.1 mm entry, so only merged pairs take the manual 7 s.
        operation.ExposureTable[1].Exposure = 7;
        operation.Execute();
        // Layers 0-1, 2, 3-4 and 5: never three high, never across the two squares.
        Assert.Equal([0.1f, 0.15f, 0.25f, 0.3f], file.Layers.Select(layer => layer.PositionZ));
        // file[2] is layers 3 and 4 merged, 0.1 mm high, so it gets 7 s. Layer 2 stays alone
        // because its square differs from layer 3's.
        Assert.Equal(7f, file[2].ExposureTime);

        operation.LayerIndexEnd = file.LastLayerIndex;
        operation.MaximumLayerHeight = 0.05f;
        // A 0.05 mm maximum is a single layer, so nothing can merge.
        Assert.Contains("two layers", operation.Validate());
    }

    [AvaloniaFact]
    public void Dynamic_layer_height_stacks_to_the_minimum_and_keeps_the_bottom_exposure()
    {
        var file = TestFiles.Create(5, (i, x, _) => x == i ? (byte)255 : (byte)0); // no two layers alike
        // A minimum and maximum of 0.1 force pairs even though no layers match.
        var operation = new OperationDynamicLayerHeight(file) { MinimumLayerHeight = 0.1f, MaximumLayerHeight = 0.1f, DifferentiateBottomExposures = false };
        operation.Exposure = 4; // the table follows its settings
        Assert.Equal([(0.1f, 20f, 4.1f)], operation.ExposureTable.Select(item => (item.LayerHeight, item.BottomExposure, item.Exposure)));
        operation.Execute();
        // Pairs 0-1 and 2-3 end at 0.1 and 0.2, and layer 4 stays alone at 0.25.
        Assert.Equal([0.1f, 0.2f, 0.25f], file.Layers.Select(layer => layer.PositionZ));
        // With DifferentiateBottomExposures off, the first layer still gets the table's 20 s
        // bottom exposure.
        Assert.Equal((20f, 4.1f), (file[0].ExposureTime, file[1].ExposureTime));
    }

    /// <summary>
    /// A raft from (1, 1) to (18, 8) on layers 0 to 2, then two 2 x 2 supports at (4, 4) and (14, 4).
    /// </summary>
    private static FileFormat Raft() => TestFiles.Create(5, (i, x, y) =>
        i < 3 && x is >= 1 and < 19 && y is >= 1 and < 9 || y is 4 or 5 && x is 4 or 5 or 14 or 15 ? (byte)255 : (byte)0);

    [AvaloniaFact]
    public void Raft_relief_decimates_the_raft_under_the_supports()
    {
        TestFiles.OpenInMainWindow(Raft());
        TestFiles.RunTool<ToolRaftReliefControl>(control =>
        {
            control.Operation.RaftReliefType = RaftReliefTypes.LinkedLines;
            control.Operation.ExpandSupportsMargin = 1;
            control.Operation.LineThickness = 1;
            control.Operation.TabTriangleMinLinks = 1;
        });

        var raft = TestFiles.Pixels(1);
        // The index is y * 20 + x. The support at x 4 and 5, grown by one, reaches (3, 3).
        Assert.Equal(255, raft[3 * 20 + 3]); // the support dilated by one
        Assert.Equal(0, raft[0]);
        Assert.Equal(255, raft[5 * 20 + 10]); // the line between the supports
        // (10, 8) is raft away from the line and is cleared.
        Assert.Equal(0, raft[8 * 20 + 10]);
        // Layer 3 keeps 8 lit pixels, the two 2 x 2 supports.
        Assert.Equal(4, TestFiles.Pixels(3).Count(pixel => pixel > 0) / 2); // the mask layer stays
    }

    [AvaloniaFact]
    public void Raft_relief_finds_the_mask_layer_and_keeps_the_supports_out_of_the_holes()
    {
        var file = Raft();
        var operation = new OperationRaftRelief(file) { RaftReliefType = RaftReliefTypes.Dimming, OutputPixelBrightness = 100, WallMargin = 1, ExpandSupportsMargin = 0 };
        // Layer 3 is the first above the raft that holds only the supports.
        Assert.Equal(3u, operation.FindMaskLayer());
        operation.Execute();
        using var layer = file[0].LayerMat;
        var pixels = layer.GetDataByteSpan().ToArray();
        // WallMargin 1 keeps the raft's outermost pixel at full brightness.
        Assert.Equal((255, 255, 100), (pixels[1 * 20 + 1], pixels[4 * 20 + 4], pixels[2 * 20 + 2])); // the rim, a support, the rest

        operation.LayerExposureIgnoreFirstLayers = 3;
        Assert.Equal(0u, operation.FindMaskLayer());
        // When the first 3 layers are ignored, FindMaskLayer reports 0 and Validate refuses.
        Assert.Contains("No mask layer", operation.Validate());
    }

    [AvaloniaFact]
    public void Redraw_model_redraws_the_supports_only()
    {
        // The body lights the square at (2, 2); the file adds a support pixel row below it.
        var body = TestFiles.Create(3, (_, x, y) => x is >= 2 and < 4 && y is >= 2 and < 4 ? (byte)255 : (byte)0);
        var bodyPath = TestFiles.TempPath("body.mslz");
        body.Save(bodyPath);
        TestFiles.OpenInMainWindow(TestFiles.Create(3, (_, x, y) => x is >= 2 and < 4 && y is >= 2 and < 5 || x == 10 && y == 8 ? (byte)255 : (byte)0));
        TestFiles.RunTool<ToolRedrawModelControl>(control =>
        {
            control.Operation.FilePath = bodyPath;
            control.Operation.Brightness = 50;
            control.Operation.ContactPointsOnly = true;
        });

        var pixels = TestFiles.Pixels(1);
        // Body pixels stay at 255, while the extra row touching the body is redrawn at 50.
        Assert.Equal((255, 50, 255), (pixels[2 * 20 + 2], pixels[4 * 20 + 2], pixels[8 * 20 + 10])); // the lone pixel touches nothing
    }

    [Fact]
    public void Redraw_model_refuses_a_body_of_another_size_or_layer_count()
    {
        var operation = new OperationRedrawModel(TestFiles.Create(3)) { FilePath = TestFiles.TempPath("other.mslz") };
        // Before the file exists, the message asks for one. After that, the layer count and the
        // resolution must match the open file's 3 layers and 20 x 10.
        Assert.Contains("Select", operation.Validate());
        TestFiles.Create(4).Save(operation.FilePath);
        Assert.Contains("4 layers", operation.Validate());
        var other = TestFiles.Create(3);
        other.ResolutionX = 40;
        other.Save(operation.FilePath);
        Assert.Contains("40 x 10", operation.Validate());
    }

    [AvaloniaFact]
    public void Timelapse_raises_the_plate_every_n_millimetres()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create(10));
        TestFiles.RunTool<ToolTimelapseControl>(control =>
        {
            control.Operation.RaisePositionZ = 10;
            control.Operation.RaiseEachNthHeight = 0.2f;
            control.Operation.WaitTimeAfterLift = 3;
        });

        var file = App.SlicerFile!;
        Assert.Equal(10u, file.LayerCount);
        // A lift comes every 0.2 mm, which is every fourth layer from layer 0. The lift goes up to
        // Z 10, so it is 10 minus 0.05, 0.25 and 0.45.
        Assert.Equal((9.95f, 9.75f, 9.55f), (file[0].LiftHeight, file[4].LiftHeight, file[8].LiftHeight));
        Assert.Equal((3f, 10f), (file[4].WaitTimeAfterLift, file[5].LiftHeight)); // layer 5 keeps its lift
    }

    [AvaloniaFact]
    public void Timelapse_counts_its_lifts_and_inserts_virtual_layers()
    {
        var file = TestFiles.Create(10);
        var operation = new OperationTimelapse(file) { RaisePositionZ = 0.3f, RaiseEachNthHeight = 0, RaiseMode = TimelapseRaiseMode.VirtualLayer };
        // With no step, every layer under 0.3 mm lifts.
        Assert.Equal(5u, operation.NumberOfLifts); // 0.05 to 0.25
        operation.RaisePositionZ = 10;
        operation.RaiseEachNthHeight = 0.2f;
        // 0.2 / 0.05 means every 4th layer.
        Assert.Equal((4u, 4u), (operation.NumberOfLifts, operation.RaiseEachNthLayers)); // 0, 4, 8 and the last
        operation.Execute();
        // Execute adds one virtual layer per lift: 10 + 4 gives 14.
        Assert.Equal(14u, file.LayerCount);
        // Each virtual layer sits at Z 10 right after its real layer, so the original layer 1
        // moves to index 2.
        Assert.Equal((10f, 0.1f, 10f), (file[1].PositionZ, file[2].PositionZ, file[13].PositionZ));
        // The virtual layer is expected to hold brightness 1 at (0, 0).
        Assert.Equal(1, file[1].LayerMat.GetDataByteSpan()[0]);

        operation.RaisePositionZ = 0.01f;
        // A raise height below the first layer's 0.05 mm leaves no lifts, which Validate refuses.
        Assert.Equal(0u, operation.NumberOfLifts);
        Assert.NotNull(operation.Validate());
        var fresh = new OperationTimelapse(TestFiles.Create(10));
        fresh.OptimizeRaisePositionZ();
        Assert.Equal(10f, fresh.RaisePositionZ); // 0.5 mm + 5, at least 10
    }
}
