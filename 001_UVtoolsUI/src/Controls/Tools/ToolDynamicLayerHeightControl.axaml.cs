/*
 * Builds a dynamic layer height operation for the loaded slicer file, warns when the file cannot
 * use per-layer exposure times, and rebuilds the operation's automatic exposure table when the
 * tool window spawns or loads a profile.
 */
using Avalonia.Controls;
using UVtools.Core.Operations;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolDynamicLayerHeightControl : ToolControl
{
    public OperationDynamicLayerHeight Operation => BaseOperation as OperationDynamicLayerHeight;
    
    public double LayerHeight => SlicerFile.LayerHeight;
    /// <summary>
    /// Twice the file's layer height, rounded by Layer.RoundHeight, so 0.05 gives 0.1.
    /// </summary>
    public double MinimumLayerHeight => Core.Layers.Layer.RoundHeight(SlicerFile.LayerHeight * 2);
    public double MaximumLayerHeight => 0.2f;

    public ToolDynamicLayerHeightControl()
    {
        BaseOperation = new OperationDynamicLayerHeight(SlicerFile);
        // If validation fails, InitializeComponent is never reached.
        if (!ValidateSpawn()) return;

        if (!SlicerFile.CanUseLayerExposureTime)
        {
            // Only a warning: the control still initializes.
            App.MainWindow.MessageBoxWaring("Your printer seems to not support this tool, still you are allowed to run it for analyze, packing layers or simulation.\n" +
                                            "Do not print this file after run this tool on a not compatible printer, it will result in malformed model and height violation.\n" +
                                            "Run this at your own risk!", BaseOperation.Title);
        }

        InitializeComponent();
    }

    public override void Callback(ToolWindow.Callbacks callback)
    {
        // Without a loaded file there is nothing to rebuild.
        if (SlicerFile is null) return;
        switch (callback)
        {
            case ToolWindow.Callbacks.Spawned:

                Operation.RebuildAutoExposureTable();
                break;
            case ToolWindow.Callbacks.AfterLoadProfile:
                // A loaded profile may change settings, so the table is rebuilt as on spawn.
                Operation.RebuildAutoExposureTable();
                break;
        }
    }
}
