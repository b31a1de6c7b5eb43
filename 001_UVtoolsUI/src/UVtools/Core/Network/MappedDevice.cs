using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using ZLinq;
using UVtools.Core.Extensions;

namespace UVtools.Core.Network;

public partial class MappedDevice : ObservableObject
{
    /// <summary>
    /// No initialiser, so CompatibleExtensions is null on a new device unless set. Name and Path
    /// start as empty strings.
    /// </summary>
    private string compatibleExtensions;
    /// <summary>
    /// New devices default to enabled. The built-in default entry in GeneralUserSettings overrides
    /// this to false.
    /// </summary>
    [ObservableProperty] private bool isEnabled = true;
    [ObservableProperty] private string path = string.Empty;
    [ObservableProperty] private string name = string.Empty;

    /// <summary>
    /// Uses SetProperty, so a change notifies bindings like the generated properties do.
    /// </summary>
    public string CompatibleExtensions
    {
        get => compatibleExtensions;
        set => SetProperty(ref compatibleExtensions, value);
    }

    /// <summary>
    /// Whether the device takes files of this one's extension.
    /// </summary>
    public bool IsCompatible(string filePath) => CompatibleExtensions.AcceptsExtensionOf(filePath);

    /// <summary>
    /// Copies the file into the device's folder, replacing one of the same name.
    /// </summary>
    /// <returns>The copy's path.</returns>
    public string CopyFile(string filePath)
    {
        var destination = System.IO.Path.Combine(Path, System.IO.Path.GetFileName(filePath));
        File.Copy(filePath, destination, true);
        return destination;
    }

}
