/*
 * Builds a collapsible disclosure panel for a details block. A header text block shows a chevron
 * and the summary, using the parsed summary inlines when they exist and plain text otherwise. A
 * content panel below it receives the block's children. Both sit in a themed border that
 * automation sees as a named group. CollapsibleAlert then links the header, chevron and content to
 * the fold state the renderer keeps for this block.
 */
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using MarkView.Avalonia.Parsing;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// `<details>` is an expandable disclosure: the first `<summary>` in the block is the visible
/// header, everything after it is the body, and the header doubles as the toggle.
/// </summary>
internal sealed class DetailsBlockRenderer : AvaloniaObjectRenderer<DetailsBlock>
{
    /// <summary>
    /// Used for the header text and the accessible name when the block has no summary.
    /// </summary>
    internal const string DefaultSummary = "Details";

    protected override void Write(AvaloniaRenderer renderer, DetailsBlock obj)
    {
        var chevron = new AlertChevron();
        chevron.Classes.Add("markdown-details-chevron");

        // Worked out even when SummaryInline is set, because the border's automation name at the
        // end needs plain text.
        var summaryText = obj.Summary ?? DefaultSummary;

        var header = new FoldHeader { TextWrapping = global::Avalonia.Media.TextWrapping.Wrap };
        header.Classes.Add("markdown-details-summary");
        renderer.ApplyTheme(header, "MarkdownDetailsSummaryTheme");
        header.Inlines.Add(new InlineUIContainer(chevron));
        // Keeps the chevron from touching the first summary character.
        header.Inlines.Add(new Run(" "));

        if (obj.SummaryInline is { } summaryInline)
        {
            renderer.Push(header.Inlines);
            renderer.WriteChildren(summaryInline);
            renderer.Pop();
        }
        else
        {
            header.Inlines.Add(new Run(summaryText));
        }

        var content = new StackPanel { Spacing = 8 };
        content.Classes.Add("markdown-details-content");

        var container = new StackPanel { Spacing = 8 };
        container.Children.Add(header);
        container.Children.Add(content);

        var border = new Border { Child = container };
        border.Classes.Add("markdown-details");
        renderer.ApplyTheme(border, "MarkdownDetailsTheme");

        // Named group exposing the disclosure header button.
        AutomationRoles.Set(border, AutomationControlType.Group);
        AutomationProperties.SetName(border, summaryText);

        // Push makes the block's children render into the content panel, not the enclosing
        // document.
        renderer.Push(content);
        renderer.WriteChildren(obj);
        renderer.Pop();

        // The fold starts in the state the renderer returns for this block given StartsExpanded,
        // and the recorder stores later toggles against the same block.
        CollapsibleAlert.Attach(
            border, header, chevron, content, renderer.GetFoldState(obj, obj.StartsExpanded), renderer.FoldStateRecorder(obj));
        renderer.WriteBlock(border);
    }
}
