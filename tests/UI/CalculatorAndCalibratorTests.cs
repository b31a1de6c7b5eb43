/*
 * Each window test opens a generated file in the main window, runs one tool through
 * TestFiles.RunTool, then inspects App.SlicerFile or the material store. OpenInMainWindow must
 * come first, because RunTool builds the tool from App.MainWindow. Checks inside the setup
 * callback run on the live operation before OK is pressed. Checks after it see what the tool left
 * behind. The other tests build an operation directly and check its validation and derived values.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using UVtools.Core.Managers;
using UVtools.Core.Operations;
using UVtools.UI;
using UVtools.UI.Controls.Calibrators;
using UVtools.UI.Controls.Tools;

namespace UVtools.Tests.UI;

public class CalculatorAndCalibratorTests
{
    [AvaloniaFact]
    public void Calculator_converts_and_recomputes_without_changing_the_file()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create());
        var before = TestFiles.Pixels(0);
        OperationCalculator? calculator = null;
        TestFiles.RunTool<ToolCalculatorControl>(control =>
        {
            calculator = control.Operation!;
            Assert.Equal((200M, 200M), (calculator.PixelWidth, calculator.PixelHeight)); // 4 mm / 20 px, 2 mm / 10 px
            calculator.Millimeters = 1.5M;
            calculator.LiftHeight = 6;
            calculator.LiftSpeed = 60;
            calculator.RetractSpeed = 120;
            calculator.WaitTime = 0.5M;
        });

        // After OK, 1.5 mm over 0.2 mm per pixel gives 7.5 px each way. The light-off delay adds 6
        // mm lifted at 60 mm/min (6 s), 6 mm retracted at 120 mm/min (3 s) and the 0.5 s wait,
        // giving 9.5 s.
        Assert.Equal((7.5M, 7.5M, 9.5M), (calculator!.PixelsX, calculator.PixelsY, calculator.LightOffDelay));
        // The calculator only computes, so layer 0 must come back byte for byte.
        Assert.Equal(before, TestFiles.Pixels(0));
    }

    [AvaloniaFact]
    public void I_printed_this_file_books_the_resin_and_time()
    {
        // The store path is static, so pointing it at a fresh temporary file keeps the test away
        // from any other materials file.
        MaterialManager.FilePath = TestFiles.TempPath("materials.json");
        MaterialManager.Instance.Clear();
        MaterialManager.Instance.Add(new MaterialItem { Name = "Grey", BottleVolume = 1000, BottleRemaining = 30, BottlesInStock = 2 });
        var file = TestFiles.Create();
        file.MaterialMilliliters = 20;
        TestFiles.OpenInMainWindow(file);
        var window = TestFiles.RunTool<ToolIPrintedThisFileControl>(control =>
        {
            Assert.Equal((20f, 24f), (control.Operation.Volume, control.Operation.PrintTime)); // the exposures: 20 + 2 + 2 s
            // A multiplier of 2 books the print twice, giving 40 ml and 48 s.
            control.Operation.Multiplier = 2;
        });

        // 40 ml: the open bottle's 30, then 10 of the next one.
        MaterialManager.Instance.Reload();
        // Reloading first means the values below are the ones written to the store file, not only
        // the in-memory item.
        var material = MaterialManager.Instance.Single();
        // Stock drops from 2 to 1 as the second bottle opens, and PrintCount follows the
        // multiplier.
        Assert.Equal((990f, 1, 40f, 2f), (material.BottleRemaining, material.BottlesInStock, material.Consumed, material.PrintCount));
        Assert.Equal(48f, material.PrintTime);
        Assert.False(window.IsVisible); // closed by OK
    }

    [AvaloniaFact]
    public void I_printed_this_file_refuses_without_a_material()
    {
        MaterialManager.FilePath = TestFiles.TempPath("materials.json");
        MaterialManager.Instance.Clear();
        var operation = new OperationIPrintedThisFile(TestFiles.Create());
        // With the store cleared there is nothing to book against, and the message names the
        // material.
        Assert.Contains("material", operation.Validate());
        var material = new MaterialItem { BottleVolume = 100, BottleRemaining = 10 };
        // Consuming 50 ml from a 10 ml remainder with no stock left stops at 0.
        material.Consume(50);
        Assert.Equal((0f, 0), (material.BottleRemaining, material.BottlesInStock)); // no stock to open
    }

    [AvaloniaFact]
    public void Blooming_effect_calibration_writes_one_layer_per_object_and_height()
    {
        TestFiles.OpenInMainWindow(TestFiles.Create());
        TestFiles.RunTool<CalibrateBloomingEffectControl>(control =>
        {
            var operation = control.Operation;
            (operation.ObjectCount, operation.ObjectDiameter, operation.ObjectMargin) = (3, 4, 2);
            (operation.LeftRightMargin, operation.TopBottomMargin) = (1, 1);
            (operation.ObjectHeight, operation.LayerHeight, operation.BottomLayers) = (0.2f, 0.05f, 1);
            (operation.WaitTimeBeforeCureStart, operation.WaitTimeBeforeCureIncrement) = (2, 1);
            using var preview = operation.GetLayerPreview();
            var pixels = preview.GetDataByteSpan().ToArray();
            // The index is y * 20 + x. A 1 px margin, 4 px discs and 2 px gaps start the discs at
            // x 1, 7 and 13, so row 3 crosses their middles at 3, 9 and 15, while x 6 falls in a
            // gap.
            Assert.Equal((255, 0, 255, 255), (pixels[3 * 20 + 3], pixels[3 * 20 + 6], pixels[3 * 20 + 9], pixels[3 * 20 + 15])); // three disc centres
        });

        var file = App.SlicerFile!;
        // Each object is 0.2 mm tall, which is 4 layers of 0.05 mm, so three objects give 12
        // layers. One bottom layer per object gives 3 bottom layers.
        Assert.Equal((12u, (ushort)3), (file.LayerCount, file.BottomLayerCount));
        // Layers are grouped by height, one per object, so the first three share Z 0.05 and wait
        // 2, 3 and 4 s: the start plus 1 s per object.
        Assert.Equal([2f, 3f, 4f], file.Layers.Take(3).Select(layer => layer.WaitTimeBeforeCure));
        Assert.Equal([0.05f, 0.05f, 0.05f, 0.1f], file.Layers.Take(4).Select(layer => layer.PositionZ));
        // Layer 3 begins the second height, past the bottom layers, so it takes the normal 2 s.
        Assert.Equal((20f, 2f), (file[0].ExposureTime, file[3].ExposureTime));
        var first = TestFiles.Pixels(0);
        Assert.Equal((255, 0), (first[3 * 20 + 3], first[3 * 20 + 9])); // only the first disc
    }

    [AvaloniaFact]
    public void Blooming_effect_calibration_refuses_objects_that_do_not_fit()
    {
        var operation = new OperationCalibrateBloomingEffect(TestFiles.Create()) { ObjectCount = 6, ObjectDiameter = 4, ObjectMargin = 2 };
        Assert.Null(operation.Validate()); // 3 columns and 2 rows of 4 px and 2 between
        operation.ObjectCount = 7;
        Assert.Contains("Only 6", operation.Validate());
        operation.LeftRightMargin = 3;
        // With 3 px on each side, 14 px remain, which is room for two columns (4 + 2 + 4). Two
        // rows of two give 4.
        Assert.Contains("Only 4", operation.Validate());
    }

    [AvaloniaFact]
    public void Grayscale_calibration_writes_bottom_interface_and_pie_layers()
    {
        var file = TestFiles.Create();
        (file.ResolutionX, file.ResolutionY) = (100, 100);
        TestFiles.OpenInMainWindow(file);
        TestFiles.RunTool<CalibrateGrayscaleControl>(control =>
        {
            var operation = control.Operation!;
            operation.BrightnessMaxPercentage = 50; // no divisions: OK is disabled
            Assert.False(control.ParentWindow!.ButtonOkEnabled);
            (operation.BottomLayers, operation.InterfaceLayers, operation.NormalLayers) = (1, 2, 3);
            (operation.BrightnessMinPercentage, operation.BrightnessMaxPercentage, operation.BrightnessStepPercentage) = (100, 250, 50);
            (operation.OuterMargin, operation.InnerMargin) = (0, 5);
            (operation.EnableText, operation.EnableDivisions, operation.AntiAlias) = (false, false, false);
            // From 100 to 250 in steps of 50 there are 4 brightnesses, and 360 / 4 gives 90
            // degrees each.
            Assert.Equal((4, 90.0), (operation.Divisions, operation.DivisionsSteps));
            // The preview is drawn 20 ms after the last change.
            for (var wait = 0; wait < 100 && control.PreviewImage is null; wait++, Thread.Sleep(20)) Dispatcher.UIThread.RunJobs();
            // The loop above runs queued UI jobs for up to about 2 s, so the delayed preview has
            // time to appear.
            Assert.True(control.ParentWindow.ButtonOkEnabled && control.PreviewImage is not null);
        });

        var result = App.SlicerFile!;
        // 1 bottom, 2 interface and 3 normal layers at 0.05 mm give 6 layers and 0.3 mm.
        Assert.Equal((6u, (ushort)1, 0.3f), (result.LayerCount, result.BottomLayerCount, result.PrintHeight));
        Assert.Equal((20f, 2f), (result[0].ExposureTime, result[1].ExposureTime));
        Assert.Equal(255, TestFiles.Pixels(1)[75 * 100 + 75]);
        var pie = TestFiles.Pixels(3);
        // Clockwise from the right: 100 lower right, 150 lower left, 200 upper left, 250 upper right; a full rim.
        Assert.Equal((100, 150, 200, 250), (pie[75 * 100 + 75], pie[75 * 100 + 25], pie[25 * 100 + 25], pie[25 * 100 + 75]));
        // Row 50, column 97 lies by the right edge, which the rim reaches because there is no
        // outer margin.
        Assert.Equal(255, pie[50 * 100 + 97]);
    }

    [Fact]
    public void Grayscale_divisions_follow_the_brightness_range()
    {
        var operation = new OperationCalibrateGrayscale { BrightnessMinPercentage = 140, BrightnessMaxPercentage = 255, BrightnessStepPercentage = 5 };
        // (255 - 140) / 5 + 1 gives 24 brightnesses, and 360 / 24 gives 15 degrees each.
        Assert.Equal((24, 15.0), (operation.Divisions, operation.DivisionsSteps));
        operation.BrightnessMaxPercentage = 100;
        // A maximum below the minimum leaves no divisions, which Validate rejects.
        Assert.Equal(0, operation.Divisions);
        Assert.NotNull(operation.Validate());
    }
}
