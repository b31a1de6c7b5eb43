/*
 * Builds a mesh-export operation for the current slicer file and lets the user choose its output
 * path through a save dialog. The dialog offers one filter per available mesh format, and the
 * chosen path is written to the operation's FilePath.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;
using UVtools.Core.MeshFormats;
using UVtools.Core.Operations;

namespace UVtools.UI.Controls.Tools;

public partial class ToolLayerExportMeshControl : ToolControl
{
    public OperationLayerExportMesh Operation => BaseOperation as OperationLayerExportMesh;

    public ToolLayerExportMeshControl()
    {
        BaseOperation = new OperationLayerExportMesh(SlicerFile);
        // When ValidateSpawn returns false, the constructor returns before InitializeComponent.
        if (!ValidateSpawn()) return;

        InitializeComponent();
    }

    public async Task ChooseFilePath()
    {
        using var file = await App.MainWindow.SaveFilePickerAsync(SlicerFile, GetFilters());
        var path = file?.TryGetLocalPath();
        // A cancelled dialog or a file with no local path leaves FilePath unchanged.
        if (path is null) return;
            
        Operation.FilePath = path;
    }

    public List<FilePickerFileType> GetFilters()
    {
        var list = new List<FilePickerFileType>();
        // Filters follow the order of AvailableMeshFiles.
        foreach (var extension in MeshFile.AvailableMeshFiles)
        {
            list.Add(AvaloniaStatic.CreateFilePickerFileType(extension.Description, extension.Extension));
        }

        return list;
    }
}
