using System;
using System.Threading.Tasks;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using UVtools.Core.Extensions;
using UVtools.Core.Operations;
using UVtools.UI.Extensions;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolLayerExportImageControl : ToolControl
{
    /// <summary>
    /// The as-cast yields null if BaseOperation holds any other operation type.
    /// </summary>
    public OperationLayerExportImage Operation => BaseOperation as OperationLayerExportImage;

    public ToolLayerExportImageControl()
    {
        BaseOperation = new OperationLayerExportImage(SlicerFile);
        // If ValidateSpawn fails, the constructor returns before InitializeComponent, so the XAML
        // is never loaded.
        if (!ValidateSpawn()) return;
        InitializeComponent();
    }

    public async Task ChooseFolder()
    {
        var result = await App.MainWindow.OpenFolderPickerAsync(SlicerFile, null, false);

        // An empty selection leaves the previous OutputFolder unchanged.
        if (result.Count == 0) return;

        // Only the first picked folder is used, and TryGetLocalPath gives null when it has no
        // local file-system path.
        Operation.OutputFolder = result[0].TryGetLocalPath();
    }
}
