/*
 * Supplies a regex that captures, as group c, a line's leading heading, quote, bullet or
 * ordered-list marker.
 */
namespace MarkView.Avalonia;

using System.Text.RegularExpressions;

partial class MarkdownSource
{
    [GeneratedRegex(@"^(?:(?<c>#{1,6}|[>+-])(?=\s|$)|\d{1,9}(?<c>[.)])(?=\s|$))", RegexOptions.Multiline)]
    private static partial Regex LinePrefixRegex();
}
