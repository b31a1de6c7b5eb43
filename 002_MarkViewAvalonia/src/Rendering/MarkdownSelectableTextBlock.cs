using Avalonia.Controls.Documents;
using Avalonia.Input;
using MarkView.Avalonia.Rendering.Inlines;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// The text block of a paragraph, heading or title: its text takes part in the document's selection.
/// </summary>
public class MarkdownSelectableTextBlock : StyledInlinesTextBlock
{
    /// <summary>
    /// The renderer that wrote it.
    /// </summary>
    public AvaloniaRenderer? Renderer { get; set; }

    /// <summary>
    /// The plain text of inlines, as selection counts it: a line break is <see cref="Environment.NewLine"/>,
    /// an embedded control one character, whose copy text goes into <paramref name="embedded"/> at its index.
    /// </summary>
    public static string ExtractPlainText(InlineCollection? inlines, Dictionary<int, string>? embedded = null)
    {
        var text = new System.Text.StringBuilder();
        void Append(InlineCollection collection)
        {
            foreach (var inline in collection)
            {
                switch (inline)
                {
                    case Run run: text.Append(run.Text); break;
                    case LineBreak: text.Append(Environment.NewLine); break;
                    case InlineUIContainer container:
                        embedded?.Add(text.Length, container.Child is { } child ? MarkdownSelection.GetCopyText(child) ?? string.Empty : string.Empty);
                        text.Append('\uFFFC'); break;
                    case Span span: Append(span.Inlines); break;
                }
            }
        }

        if (inlines is not null) Append(inlines);
        return text.ToString();
    }

    /// <summary>
    /// A click on a link activates it in the viewer that shows the text.
    /// </summary>
    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        var hit = TextLayout.HitTestPoint(e.GetPosition(this) - new Point(Padding.Left, Padding.Top));
        var position = hit.TextPosition;
        if (!hit.IsInside || LinkAt(Inlines, ref position) is not { NavigateUri: { } uri }) return;
        this.FindAncestorOfType<MarkdownViewer>()?.ActivateLink(uri);
        e.Handled = true;
    }

    /// <summary>
    /// The link holding the character at <paramref name="position"/>, counting from the collection's start.
    /// </summary>
    private static MarkdownHyperlink? LinkAt(InlineCollection? inlines, ref int position)
    {
        foreach (var inline in inlines ?? [])
        {
            if (inline is Span span)
            {
                var found = LinkAt(span.Inlines, ref position);
                if (found is not null || position < 0) return found ?? span as MarkdownHyperlink;
                continue;
            }

            position -= inline is Run run ? run.Text?.Length ?? 0 : 1;
            if (position < 0) return null;
        }

        return null;
    }
}
