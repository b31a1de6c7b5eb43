/*
 * Hosts the pattern operation in a tool window, building it from the loaded slicer file and the
 * main window's region of interest. On init or profile load it sets the operation's region to the
 * main window's selection, or the file's bounding rectangle when nothing is selected, and ties the
 * OK button to whether the pattern stays within bounds.
 */
using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Markup.Xaml;
using UVtools.Core.Operations;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolPatternControl : ToolControl
{
    /// <summary>
    /// Null when BaseOperation is not an OperationPattern; the callbacks below assume it is.
    /// </summary>
    public OperationPattern? Operation => BaseOperation as OperationPattern;

    public bool IsDefaultAnchorChecked
    {
        get => _isDefaultAnchorChecked;
        set => RaiseAndSetIfChanged(ref _isDefaultAnchorChecked, value);
    }
    private bool _isDefaultAnchorChecked = true;

    public ToolPatternControl()
    {
        // The operation is assigned before ValidateSpawn; when validation fails,
        // InitializeComponent is skipped and the view is never built.
        BaseOperation = new OperationPattern(SlicerFile, App.MainWindow!.ROI);

        if (!ValidateSpawn()) return;
        InitializeComponent();
    }

    public override void Callback(ToolWindow.Callbacks callback)
    {
        switch (callback)
        {
            case ToolWindow.Callbacks.Init:
            case ToolWindow.Callbacks.AfterLoadProfile:
                Operation!.ROI = App.MainWindow!.ROI.IsEmpty ? SlicerFile.BoundingRectangle : App.MainWindow.ROI;
                // A new handler is attached on every Init or AfterLoadProfile callback, so after a
                // profile load earlier subscriptions remain alongside the new one.
                Operation.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(OperationPattern.IsWithinBoundary))
                    {
                        ParentWindow!.ButtonOkEnabled = Operation.IsWithinBoundary;
                    }
                };
                break;
            case ToolWindow.Callbacks.ClearROI:
                // Clearing the selection falls back to the whole model's bounding rectangle, the
                // same fallback used when no region is selected.
                Operation!.SetRoi(SlicerFile.BoundingRectangle);
                break;
        }
    }
}
