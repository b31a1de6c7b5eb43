/*
 * Shows an abbreviation's label as a themed TextBlock inside an InlineUIContainer, with its
 * expansion as a tooltip. A missing abbreviation gives an empty label.
 */
using Markdig.Extensions.Abbreviations;

namespace MarkView.Avalonia.Rendering.Inlines;

public sealed class AbbreviationInlineRenderer : AvaloniaObjectRenderer<AbbreviationInline>
{
    protected override void Write(AvaloniaRenderer renderer, AbbreviationInline obj)
    {
        Abbreviation? abbreviation = obj.Abbreviation;
        string label = abbreviation?.Label ?? string.Empty;
        string expansion = abbreviation?.Text.ToString() ?? string.Empty;
        var text = new TextBlock { Text = label };
        text.Classes.Add("markdown-abbr");
        renderer.ApplyTheme(text, "MarkdownAbbreviationTheme");
        MarkdownSelection.SetCopyText(text, label);
        // An empty expansion attaches no tooltip, so no blank popup appears.
        if (!string.IsNullOrEmpty(expansion))
            ToolTip.SetTip(text, expansion);
        renderer.WriteInline(new InlineUIContainer { Child = text });
    }
}
