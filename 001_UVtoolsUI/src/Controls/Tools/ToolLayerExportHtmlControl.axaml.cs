/*
 * Tool panel that creates an HTML layer-export operation for the current slicer file and lets the
 * user choose its output path with a save dialog.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using System;
using System.Threading.Tasks;
using UVtools.Core.Extensions;
using UVtools.Core.FileFormats;
using UVtools.Core.Operations;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolLayerExportHtmlControl : ToolControl
{
    public OperationLayerExportHtml Operation => BaseOperation as OperationLayerExportHtml;

    public ToolLayerExportHtmlControl()
    {
        BaseOperation = new OperationLayerExportHtml(SlicerFile);
        // The operation must exist before validation runs; if validation fails, the layout is
        // never loaded.
        if(!ValidateSpawn()) return;
        InitializeComponent();
    }

    public async Task ChooseFilePath()
    {
        using var filepath = await App.MainWindow.SaveFilePickerAsync(SlicerFile, AvaloniaStatic.HtmlFileFilter, null, true);
        var path = filepath?.TryGetLocalPath();
        // A cancelled dialog or a non-local location leaves the existing FilePath unchanged.
        if (path is null) return;
        Operation.FilePath = path;
    }
}
