/*
 * Tool panel that creates a raft relief operation for the loaded slicer file and can set its mask
 * layer from the layer shown in the main window.
 */
using UVtools.Core.Extensions;
using UVtools.Core.Operations;
using UVtools.AvaloniaControls;

namespace UVtools.UI.Controls.Tools;

public partial class ToolRaftReliefControl : ToolControl
{
    public OperationRaftRelief Operation => BaseOperation as OperationRaftRelief;

    public ToolRaftReliefControl()
    {
        BaseOperation = new OperationRaftRelief(SlicerFile);
        // If validation fails, the constructor returns before InitializeComponent, so the view is
        // never loaded.
        if (!ValidateSpawn()) return;
        InitializeComponent();
    }

    public void UseCurrentLayerAsMask()
    {
        Operation.MaskLayerIndex = App.MainWindow.ActualLayer;
    }
}
