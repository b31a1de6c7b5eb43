using System;
using System.Linq;

using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Styling;

namespace MarkView.Avalonia;

/// <summary>How a <see cref="MarkdownImage"/> treats its decoded size when the pane is narrower.</summary>
public enum ImageResizeMode
{
    /// <summary>Scale down to fit the pane width. Never scales up.</summary>
    ScaleDownToFit,

    /// <summary>Use the image's natural pixel dimensions, capped at the pane width.</summary>
    Natural,

    /// <summary>Stretch the image to fill the pane width.</summary>
    Fill
}

/// <summary>
/// Whether the viewer renders with High Contrast rules.
/// </summary>
public enum HighContrastMode
{
    /// <summary>Follow the system setting.</summary>
    System,

    /// <summary>Always render with High Contrast rules.</summary>
    Enabled,

    /// <summary>Never render with High Contrast rules.</summary>
    Disabled
}

/// <summary>
/// Options for finding text in the document.
/// </summary>
[Flags]
public enum MarkdownFindOptions
{
    /// <summary>
    /// Values are bit flags, so options combine with bitwise OR; None (zero) means case-insensitive
    /// matching anywhere within words.
    /// </summary>
    None = 0,
    /// <summary>
    /// MatchCase and WholeWord use separate bits, so MatchCase | WholeWord is 3 and each can be
    /// tested independently.
    /// </summary>
    MatchCase = 1,
    WholeWord = 2

}

/// <summary>Which kind of source a clipboard copy came from.</summary>
public enum MarkdownCopyOrigin
{
    /// <summary>Copied the selection as plain text.</summary>
    Selection,

    /// <summary>Copied the selection as Markdown source slices.</summary>
    SelectionAsMarkdown,

    /// <summary>Copied a fenced code block body.</summary>
    CodeBlock,

    /// <summary>Copied a math block body.</summary>
    MathBlock,

    /// <summary>Copied the URL of a link.</summary>
    Link,

    /// <summary>Copied a heading's link URL (<c>#anchor</c>).</summary>
    HeadingLink,

    /// <summary>Copied a table.</summary>
    Table,

    /// <summary>
    /// Copied a table as Markdown source.
    /// </summary>
    TableAsMarkdown
}
/// <summary>
/// Image format.
/// </summary>
public enum MarkdownImageFormat
{
    /// <summary>
    /// Png is the first member and so the zero value, which a default-initialised field of this
    /// type holds.
    /// </summary>
    Png,
    Svg,

}
