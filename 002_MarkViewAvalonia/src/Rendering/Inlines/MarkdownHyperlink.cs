using Avalonia.Controls.Documents;
using Markdig.Helpers;

namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// An Avalonia Span element that carries a link target and title.
/// </summary>
public sealed class MarkdownHyperlink : Span
{
    /// <summary>
    /// Gets or sets the link target.
    /// </summary>
    public Uri? NavigateUri { get; set; }

    /// <summary>
    /// Gets or sets the link title.
    /// </summary>
    public string? Title { get; set; }
}
