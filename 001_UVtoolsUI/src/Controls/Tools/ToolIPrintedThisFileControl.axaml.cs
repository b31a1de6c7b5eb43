/*
 * Hosts a tool panel that creates its operation from the current slicer file before loading its
 * layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using UVtools.Core.Operations;

namespace UVtools.UI.Controls.Tools;

public partial class ToolIPrintedThisFileControl : ToolControl
{
    public OperationIPrintedThisFile Operation => BaseOperation as OperationIPrintedThisFile;

    public ToolIPrintedThisFileControl()
    {
        BaseOperation = new OperationIPrintedThisFile(SlicerFile);
        // When ValidateSpawn fails, the constructor returns early and the layout is never loaded.
        if (!ValidateSpawn()) return;
        InitializeComponent();
    }
}
