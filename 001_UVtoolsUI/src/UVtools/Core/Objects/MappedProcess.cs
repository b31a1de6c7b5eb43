using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;
using ZLinq;
using UVtools.Core.Extensions;

namespace UVtools.Core.Objects;

public partial class MappedProcess : ObservableObject
{
    /// <summary>
    /// This field is hand-written instead of generated, and it has no initialiser, so
    /// CompatibleExtensions is null until it is assigned.
    /// </summary>
    private string compatibleExtensions;
    /// <summary>
    /// The generated properties start as false or null; a new process entry is disabled and does
    /// not wait for exit unless set.
    /// </summary>
    [ObservableProperty] private bool isEnabled;
    [ObservableProperty] private bool waitForExit;
    [ObservableProperty] private string name;
    [ObservableProperty] private string applicationPath;
    [ObservableProperty] private string arguments;


    /// <summary>
    /// Uses SetProperty, so a change raises the same notification as the generated properties.
    /// </summary>
    public string CompatibleExtensions
    {
        get => compatibleExtensions;
        set => SetProperty(ref compatibleExtensions, value);
    }

    /// <summary>
    /// Whether the process takes files of this one's extension.
    /// </summary>
    public bool IsCompatible(string filePath) => CompatibleExtensions.AcceptsExtensionOf(filePath);

    /// <summary>
    /// Starts the application with the file: its path stands where the arguments say {0}, else after them.
    /// Waits for the application to end when <see cref="WaitForExit"/>.
    /// </summary>
    public async Task Run(string filePath)
    {
        var arguments = Arguments ?? string.Empty;
        arguments = arguments.Contains("{0}") ? arguments.Replace("{0}", filePath) : $"{arguments} \"{filePath}\"".TrimStart();
        using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(ApplicationPath, arguments) { UseShellExecute = false });
        if (WaitForExit && process is not null) await process.WaitForExitAsync();
    }
}
