namespace MarkView.Avalonia.Parsing;

partial class HtmlInlineBuilder
{
    /// <summary>
    /// Whether the tag pairs into an element: the formatting tags, links, code, and script and style (dropped).
    /// </summary>
    private static bool IsElement(string name) => FormattingKind(name) is not null || name is "a" or "code" or "script" or "style";
}
