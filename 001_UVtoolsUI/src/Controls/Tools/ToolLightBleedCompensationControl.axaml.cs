/*
 * Hosts the light bleed compensation operation in the UI, creating it for the current slicer file
 * before building the view.
 */
using Avalonia.Controls;
using UVtools.Core.Operations;

namespace UVtools.UI.Controls.Tools;

public partial class ToolLightBleedCompensationControl : ToolControl
{

    public OperationLightBleedCompensation? Operation => BaseOperation as OperationLightBleedCompensation;

    public ToolLightBleedCompensationControl()
    {
        BaseOperation = new OperationLightBleedCompensation(SlicerFile);
        // When ValidateSpawn returns false, the constructor stops before InitializeComponent,
        // leaving the view unbuilt.
        if (!ValidateSpawn()) return;
        InitializeComponent();
    }
}
