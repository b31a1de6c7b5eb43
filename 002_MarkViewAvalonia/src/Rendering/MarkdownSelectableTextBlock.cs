using Avalonia.Controls.Documents;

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
    /// an embedded control one character.
    /// </summary>
    public static string ExtractPlainText(InlineCollection? inlines)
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
                    case InlineUIContainer: text.Append('\uFFFC'); break;
                    case Span span: Append(span.Inlines); break;
                }
            }
        }

        if (inlines is not null) Append(inlines);
        return text.ToString();
    }
}
