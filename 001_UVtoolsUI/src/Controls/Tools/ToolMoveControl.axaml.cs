using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using UVtools.Core.Operations;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolMoveControl : ToolControl
{
    public OperationMove Operation => BaseOperation as OperationMove;

    private bool _isMiddleCenterChecked = true;
    public bool IsMiddleCenterChecked
    {
        get => _isMiddleCenterChecked;
        set => RaiseAndSetIfChanged(ref _isMiddleCenterChecked, value);
    }

    public ToolMoveControl()
    {
        BaseOperation = new OperationMove(SlicerFile);
        if (!ValidateSpawn()) return;

        InitializeComponent();
    }
    
    public override void Callback(ToolWindow.Callbacks callback)
    {
        switch (callback)
        {
            case ToolWindow.Callbacks.Init:
            case ToolWindow.Callbacks.AfterLoadProfile:
                // OK is gated by the operation the panel has now.
                Operation.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Operation.IsWithinBoundary)) ParentWindow.ButtonOkEnabled = Operation.IsWithinBoundary;
                };
                Operation.ROI = App.MainWindow.ROI.IsEmpty ? SlicerFile.BoundingRectangle : App.MainWindow.ROI;
                break;
            case ToolWindow.Callbacks.ClearROI:
                Operation.ROI = SlicerFile.BoundingRectangle;
                Operation.Reset();
                break;
        }
    }
}
