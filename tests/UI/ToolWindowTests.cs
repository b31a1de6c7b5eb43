/*
 * Builds a ToolWindow around a tool control and its operation, mostly the Move tool, over the
 * default file opened in the main window. The window copies the main window's region into the
 * operation and keeps the operation's layer range in step with its own fields. It enables OK only
 * while the operation is valid, and replaces the operation when a saved profile is selected.
 * ProcessOperation runs the operation on App.SlicerFile over the chosen range.
 */
using System.Drawing;
using Avalonia.Headless.XUnit;
using UVtools.Core.Operations;
using UVtools.UI;
using UVtools.UI.Controls.Tools;
using UVtools.UI.Windows;

namespace UVtools.Tests.UI;

public class ToolWindowTests
{
    private static MainWindow OpenMainWindow(int layerCount = 3) => TestFiles.OpenInMainWindow(TestFiles.Create(layerCount));

    [AvaloniaFact]
    public void Move_through_the_tool_window_moves_the_region_on_the_layer_range()
    {
        var main = OpenMainWindow();
        main.ROI = new Rectangle(1, 1, 2, 2); // layer 1's lit square
        var control = new ToolMoveControl();
        var window = new ToolWindow(control.BaseOperation, control);
        window.Show();
        // The region selected in the main window is copied into the operation when the window is
        // built.
        Assert.Equal(main.ROI, control.Operation.ROI);
        Assert.Equal("Move", window.Title);
        Assert.False(string.IsNullOrEmpty(window.Description));

        control.Operation.SetAnchor("0");
        control.Operation.MarginLeft = 10;
        // Anchor "0" with a left margin of 10 sends the 2 x 2 block to (10, 0).
        Assert.Equal(new Rectangle(10, 0, 2, 2), control.Operation.DstRoi);
        window.LayerIndexStart = 1;
        window.LayerIndexEnd = 1;
        window.ProcessOperation();

        using var moved = App.SlicerFile![1].LayerMat;
        Assert.Equal(new Rectangle(10, 0, 2, 2), App.SlicerFile[1].BoundingRectangle);
        // Byte 10 of the data is x = 10 on row 0, and it holds layer 1's brightness of 101.
        Assert.Equal(101, moved.GetDataByteSpan()[10]);
        // Layer 2 lies outside the range 1 to 1 and keeps its square.
        Assert.Equal(new Rectangle(2, 2, 2, 2), App.SlicerFile[2].BoundingRectangle); // outside the range
    }

    [AvaloniaFact]
    public void Move_refuses_a_destination_outside_the_image()
    {
        var main = OpenMainWindow();
        main.ROI = new Rectangle(0, 0, 4, 4);
        var control = new ToolMoveControl();
        var window = new ToolWindow(control.BaseOperation, control);
        Assert.True(window.ButtonOkEnabled);

        // Anchor 8 with a right margin of -1 puts the 4 x 4 destination partly off the image.
        control.Operation.SetAnchor(8);
        control.Operation.MarginRight = -1;
        Assert.False(control.Operation.IsWithinBoundary);
        Assert.False(window.ButtonOkEnabled);
        Assert.Contains("outside", control.Operation.Validate());
        // Execute throws for the invalid operation, and ProcessOperation below leaves layer 0 as
        // it was.
        Assert.Throws<InvalidOperationException>(control.Operation.Execute);
        window.ProcessOperation();
        Assert.Equal(new Rectangle(0, 0, 2, 2), App.SlicerFile![0].BoundingRectangle);

        // The ClearROI callback takes the whole model back to the middle.
        window.ClearROI();
        Assert.Equal(Rectangle.Empty, main.ROI);
        // The operation's region becomes the box around all layers' squares, (0, 0) to (4, 4).
        Assert.Equal(new Rectangle(0, 0, 4, 4), control.Operation.ROI);
        Assert.Equal((Anchor.MiddleCenter, 0), (control.Operation.Anchor, control.Operation.MarginRight));
        Assert.True(window.ButtonOkEnabled);
    }

    [AvaloniaFact]
    public void Layer_range_keeps_the_end_at_or_after_the_start()
    {
        OpenMainWindow(6);
        var control = new ToolMoveControl();
        var window = new ToolWindow(control.BaseOperation, control);
        // By default the range is the whole file: indexes 0 to 5 of 6 layers.
        Assert.Equal((0u, 5u, 5u), (window.LayerIndexStart, window.LayerIndexEnd, window.MaximumLayerIndex));

        window.LayerIndexStart = 4;
        window.LayerIndexEnd = 2;
        // An end before the start is raised to the start, leaving a range of one layer.
        Assert.Equal((4u, "1"), (window.LayerIndexEnd, window.LayerRangeCountStr));
        window.LayerIndexEnd = 5;
        window.LayerRangeSync = true;
        // Sync pulls the end to the start as soon as it is switched on, and disables editing the
        // end.
        Assert.Equal((4u, false), (window.LayerIndexEnd, window.LayerIndexEndEnabled)); // collapsed at once
        window.LayerIndexStart = 3;
        Assert.Equal(3u, window.LayerIndexEnd);
        // Layer 3 ends at (3 + 1) * 0.05 = 0.2 mm.
        Assert.Equal(0.2f, window.LayerEndMM);
        // The operation has the range as it changes, not only at OK.
        Assert.Equal((3u, 3u), (control.Operation.LayerIndexStart, control.Operation.LayerIndexEnd));
        window.LayerRangeSync = false;
        Assert.True(window.LayerIndexEndEnabled);

        var changed = new List<string?>();
        ((System.ComponentModel.INotifyPropertyChanged)window).PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        window.IsProfilesVisible = true;
        // Changing IsProfilesVisible also raises a change for IsContentVisible.
        Assert.Contains(nameof(ToolWindow.IsContentVisible), changed);
    }

    [AvaloniaFact]
    public void A_saved_profile_loads_back_the_same_settings()
    {
        // Profiles go to a test file, so Move starts this test with none.
        OperationProfiles.FilePath = TestFiles.TempPath("profiles.json");
        OpenMainWindow();
        var control = new ToolMoveControl();
        var window = new ToolWindow(control.BaseOperation, control);
        control.Operation.SetAnchor("2");
        control.Operation.MarginTop = 3;
        control.Operation.IsCutMove = false;
        window.ProfileText = "corner";
        window.SaveProfile();
        Assert.Equal(["corner"], window.Profiles.Select(profile => profile.ToString()));

        control.Operation.Reset();
        var before = control.Operation;
        window.SelectedProfileItem = window.Profiles[0];
        // Selecting the profile puts a new operation instance into the control, bound to the open
        // file, with the saved anchor, margin and cut flag.
        Assert.NotSame(before, control.Operation);
        Assert.Equal((Anchor.TopRight, 3, false), (control.Operation.Anchor, control.Operation.MarginTop, control.Operation.IsCutMove));
        Assert.Same(App.SlicerFile, control.Operation.SlicerFile);
        Assert.Single(OperationProfiles.GetProfiles(typeof(OperationMove)));
        control.Operation.MarginTop = -10; // OK is gated by the loaded operation
        // OK now follows the loaded operation, which a top margin of -10 puts off the image.
        Assert.False(window.ButtonOkEnabled);

        window.DeleteProfile();
        Assert.Empty(window.Profiles);
    }

    [AvaloniaFact]
    public void The_blur_panel_shows_the_operation_of_a_loaded_profile()
    {
        var main = OpenMainWindow();
        var control = (ToolBlurControl)main.CreateTool(typeof(ToolBlurControl))!;
        var window = new ToolWindow(control.BaseOperation, control);
        window.SelectedProfileItem = new OperationBlur { BlurOperation = BlurAlgorithm.Blur, Size = 7 };
        // After selection, the typed Operation and BaseOperation are one object carrying the
        // profile's settings.
        Assert.Same(control.BaseOperation, control.Operation);
        Assert.Equal((BlurAlgorithm.Blur, 7), (control.Operation!.BlurOperation, control.Operation.Size));
    }
}
