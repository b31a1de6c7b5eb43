/*
 * Creates an OperationDoubleExposure for the current SlicerFile, then loads the control's layout
 * only if spawn validation passes.
 */
using Avalonia.Controls;
using UVtools.Core.Operations;

namespace UVtools.UI.Controls.Tools;

public partial class ToolDoubleExposureControl : ToolControl
{
    public OperationDoubleExposure Operation => BaseOperation as OperationDoubleExposure;

    public ToolDoubleExposureControl()
    {
        BaseOperation = new OperationDoubleExposure(SlicerFile);

        // On failed validation the constructor returns with BaseOperation set but
        // InitializeComponent never called.
        if (!ValidateSpawn()) return;
        InitializeComponent();
    }
}
