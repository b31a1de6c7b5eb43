using Avalonia;
using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering;

// A single find match: an entry and a character range within it.
internal readonly record struct FindMatch(IndexEntry Entry, int Start, int Length)
{
    // Computes the match's bounds in content coordinates. The TextBlock's Padding
    // offsets its text, so a location within the text translates by exactly that
    // padding. A match that spans no laid-out text has no bounds.
    public Rect? GetBounds()
    {
        var textBlock = Entry.TextBlock;
        Rect? bounds = null;
        // Each laid-out line the range touches yields its own rectangle; the union covers all of
        // them, so a match wrapping across lines gets one box spanning both.
        foreach (var rectangle in textBlock.TextLayout.HitTestTextRange(Start, Length))
            bounds = bounds is { } b ? b.Union(rectangle) : rectangle;
        return bounds?.Translate(new Vector(textBlock.Padding.Left, textBlock.Padding.Top));
    }
}
