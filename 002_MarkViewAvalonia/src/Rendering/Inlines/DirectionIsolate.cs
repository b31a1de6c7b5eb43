/*
 * Runs holding one Unicode bidi control: U+2066 opens a left-to-right isolate, and U+2069 closes
 * it.
 */
namespace MarkView.Avalonia.Rendering.Inlines;

internal sealed class DirectionIsolate : Run
{
    private DirectionIsolate(string text) : base(text)
    {
    }

    public static DirectionIsolate LeftToRight() => new("\u2066");

    public static DirectionIsolate Pop() => new("\u2069");
}
