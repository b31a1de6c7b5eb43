/*
 * Builds a GIF layer-export operation for the current slicer file and lets the user choose where
 * the GIF is saved.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using System.Threading.Tasks;
using UVtools.Core.Operations;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolLayerExportGifControl : ToolControl
{
    #region Properties    
    public OperationLayerExportGif Operation => BaseOperation as OperationLayerExportGif;
    #endregion

    #region Constructor
    public ToolLayerExportGifControl()
    {
        // The operation is created before the spawn check, so it exists even when the control
        // returns without initializing its components.
        BaseOperation = new OperationLayerExportGif(SlicerFile);

        if (!ValidateSpawn()) return;
            
        InitializeComponent();
    }

    public async Task ChooseFilePath()
    {
        using var file = await App.MainWindow.SaveFilePickerAsync(SlicerFile, AvaloniaStatic.GifFileFilter);
        var result = file?.TryGetLocalPath();
        // A cancelled picker or a file with no local path leaves FilePath unchanged.
        if(result is null) return;

        Operation.FilePath = result;
    }
    #endregion

}
