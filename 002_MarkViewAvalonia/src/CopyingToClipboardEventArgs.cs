using Avalonia.Interactivity;

namespace MarkView.Avalonia;

/// <summary>Provides copied Markdown and the origin of the copy operation.</summary>
public sealed class CopyingToClipboardEventArgs(
    MarkdownCopyOrigin origin,
    string text,
    string? html = null)
    : RoutedEventArgs
{
    /// <summary>Gets where the copy operation originated.</summary>
    public MarkdownCopyOrigin Origin { get; } = origin;

    /// <summary>
    /// Gets or sets the Markdown that will be written to the clipboard. Assigning <see langword="null"/>
    /// clears the text.
    /// </summary>
    public string Text { get => field; set => field = value ?? string.Empty; } = text;

    /// <summary>Gets or sets the HTML fragment written to the clipboard, if any.</summary>
    public string? Html { get; set; } = html;

    /// <summary>Gets or sets whether to suppress the clipboard write and terminate this operation.</summary>
    public bool Cancel { get; set; }
}
