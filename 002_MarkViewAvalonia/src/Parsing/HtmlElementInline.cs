using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Parsing;

/// <summary>
/// An inline HTML element of a given kind, holding its content as child inlines.
/// </summary>
internal sealed class HtmlElementInline : ContainerInline
{
    /// <summary>
    /// Kind is set once here and cannot change afterwards.
    /// </summary>
    public HtmlElementInline(HtmlElementKind kind) => Kind = kind;

    public HtmlElementKind Kind { get; }
}

/// <summary>
/// The size declared for an <c>&lt;img&gt;</c> element. Either value may be absent.
/// </summary>
internal readonly record struct HtmlImageSize(int? Width, int? Height);
