using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace UVtools.UI.Controls.Tools;

public partial class ToolMoveControl : ToolControl
{
    public UVtools.Core.Operations.OperationMove Operation => BaseOperation as UVtools.Core.Operations.OperationMove;

    private bool _isMiddleCenterChecked = true;
    public bool IsMiddleCenterChecked
    {
        get => _isMiddleCenterChecked;
        set => RaiseAndSetIfChanged(ref _isMiddleCenterChecked, value);
    }

    public ToolMoveControl()
    {
        BaseOperation = new UVtools.Core.Operations.OperationMove(SlicerFile);
        if (!ValidateSpawn()) return;

        InitializeComponent();
    }
    
    public override void Callback(UVtools.UI.Windows.ToolWindow.Callbacks callback)
    {
        switch (callback)
        {
            case UVtools.UI.Windows.ToolWindow.Callbacks.Init:
            case UVtools.UI.Windows.ToolWindow.Callbacks.AfterLoadProfile:
                // OK is gated by the operation the panel has now.
                Operation.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Operation.IsWithinBoundary)) ParentWindow.ButtonOkEnabled = Operation.IsWithinBoundary;
                };
                Operation.ROI = App.MainWindow.ROI.IsEmpty ? SlicerFile.BoundingRectangle : App.MainWindow.ROI;
                break;
            case UVtools.UI.Windows.ToolWindow.Callbacks.ClearROI:
                Operation.ROI = SlicerFile.BoundingRectangle;
                Operation.Reset();
                break;
        }
    }
}
