using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Platform.Storage;
using SukiUI.Controls;
using Avalonia.Controls;
using UVtools.Core.FileFormats;
using UVtools.Core.Operations;

namespace UVtools.UI.Windows;

/// <summary>
/// The program's window base: raises PropertyChanged for its CLR properties, and opens the file pickers.
/// </summary>
public class GenericWindow : SukiWindow, INotifyPropertyChanged
{
    #region BindableBase

    /// <summary>
    /// Hides <see cref="Avalonia.AvaloniaObject"/>'s explicit implementation, so bindings to CLR properties see it.
    /// </summary>
    public new event PropertyChangedEventHandler? PropertyChanged;

    protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Properties

    public FileFormat? SlicerFile => App.SlicerFile;

    /// <summary>
    /// Whether the window's content area shows.
    /// </summary>
    public bool IsContentVisible { get; set => RaiseAndSetIfChanged(ref field, value); } = true;

    #endregion

    #region Constructors

    public GenericWindow() { }

    /// <summary>
    /// A window titled by <paramref name="title"/>, else by the operation's title.
    /// </summary>
    public GenericWindow(Operation? operation, string? title, bool sizeToContent, bool canResize, WindowStartupLocation startupLocation)
    {
        Title = title ?? operation?.Title ?? "UVtools";
        SizeToContent = sizeToContent ? SizeToContent.WidthAndHeight : SizeToContent.Manual;
        CanResize = canResize;
        WindowStartupLocation = startupLocation;
    }

    #endregion

    #region Pickers

    public async Task<IReadOnlyList<IStorageFile>> OpenFilePickerAsync(string? startDirectory, IReadOnlyList<FilePickerFileType> filters)
    {
        return await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            FileTypeFilter = filters,
            SuggestedStartLocation = await GetFolderAsync(startDirectory)
        });
    }

    /// <summary>
    /// Asks where to save, starting in <paramref name="file"/>'s folder with its name.
    /// </summary>
    /// <param name="file">The file the saved one derives from, or null.</param>
    /// <param name="filters">The kinds offered; the first is the default extension.</param>
    /// <param name="suggestedFileName">The name offered, else the file's name without its extension.</param>
    /// <param name="keepFileExtensionInName">Offers the file's name with its extension, e.g. "model.mslz" for "model.mslz.html".</param>
    public async Task<IStorageFile?> SaveFilePickerAsync(FileFormat? file, IReadOnlyList<FilePickerFileType>? filters,
        string? suggestedFileName = null, bool keepFileExtensionInName = false)
    {
        var filePath = file?.FileFullPath;
        suggestedFileName ??= keepFileExtensionInName ? Path.GetFileName(filePath) : Path.GetFileNameWithoutExtension(filePath);
        return await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            FileTypeChoices = filters,
            DefaultExtension = filters?.FirstOrDefault()?.Patterns?.FirstOrDefault()?.TrimStart('*', '.'),
            SuggestedFileName = suggestedFileName,
            SuggestedStartLocation = await GetFolderAsync(Path.GetDirectoryName(filePath)),
            ShowOverwritePrompt = true
        });
    }

    /// <summary>
    /// Asks for a folder, starting in <paramref name="file"/>'s folder.
    /// </summary>
    public async Task<IReadOnlyList<IStorageFolder>> OpenFolderPickerAsync(FileFormat? file, string? title, bool allowMultiple)
    {
        return await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = title,
            AllowMultiple = allowMultiple,
            SuggestedStartLocation = await GetFolderAsync(Path.GetDirectoryName(file?.FileFullPath))
        });
    }

    private async Task<IStorageFolder?> GetFolderAsync(string? path) =>
        string.IsNullOrWhiteSpace(path) || !Directory.Exists(path) ? null : await StorageProvider.TryGetFolderFromPathAsync(path);

    #endregion
}
