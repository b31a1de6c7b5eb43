using Avalonia.Platform.Storage;

namespace UVtools.UI;

public static class AvaloniaStatic
{
    public static readonly List<FilePickerFileType> GifFileFilter = [CreateFilePickerFileType("GIF animation", "gif")];

    public static readonly List<FilePickerFileType> HtmlFileFilter = [CreateFilePickerFileType("Web page", "html")];

    /// <summary>
    /// A picker filter for files of these extensions (given without the dot).
    /// </summary>
    public static FilePickerFileType CreateFilePickerFileType(string name, params IEnumerable<string> extensions) =>
        new(name) { Patterns = extensions.Select(extension => $"*.{extension}").ToList() };

    /// <summary>
    /// The picker filters of a list of descriptions and their extensions.
    /// </summary>
    public static List<FilePickerFileType> ToAvaloniaFileFilter(IEnumerable<KeyValuePair<string, List<string>>> filters) =>
        filters.Select(filter => CreateFilePickerFileType(filter.Key, filter.Value)).ToList();
}
