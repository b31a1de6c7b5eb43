/*
 * Declares three internal value sets for parsing: an alert's fold state, an HTML text alignment,
 * and the kinds of inline HTML formatting element.
 */
using System.Text.Json;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

using Markdig.Syntax;

namespace MarkView.Avalonia.Parsing

{
    internal enum AlertFold
    {
        None,
        Collapsed,
        Expanded
    }

    internal enum HtmlAlignment
    {
        Left,
        Center,
        Right,
        Justify
    }

    internal enum HtmlElementKind
    {
        Bold,
        Italic,
        Strikethrough,
        Underline,
        Mark,
        Subscript,
        Superscript,
        Keyboard
    }
}
