using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Platform.Storage;

namespace UVtools.UI.Controls.Tools;

public partial class ToolLayerExportMeshControl : ToolControl
{
    public UVtools.Core.Operations.OperationLayerExportMesh Operation => BaseOperation as UVtools.Core.Operations.OperationLayerExportMesh;

    public ToolLayerExportMeshControl()
    {
        BaseOperation = new UVtools.Core.Operations.OperationLayerExportMesh(SlicerFile);
        // When spawn validation fails, the XAML tree is never loaded.
        if (!ValidateSpawn()) return;

        InitializeComponent();
    }

    public async Task ChooseFilePath()
    {
        using var file = await App.MainWindow.SaveFilePickerAsync(SlicerFile, GetFilters());
        var path = file?.TryGetLocalPath();
        // A cancelled dialog, or a picked file with no local path, leaves the previous FilePath
        // untouched.
        if (path is null) return;
            
        Operation.FilePath = path;
    }

    public List<Avalonia.Platform.Storage.FilePickerFileType> GetFilters()
    {
        var list = new List<Avalonia.Platform.Storage.FilePickerFileType>();
        // One picker filter per available mesh format, in the same order.
        foreach (var extension in UVtools.Core.MeshFormats.MeshFile.AvailableMeshFiles)
        {
            list.Add(AvaloniaStatic.CreateFilePickerFileType(extension.Description, extension.Extension));
        }

        return list;
    }
}
