/*
 * Renders a block quote as a themed border around a vertical stack with spacing 8, and marks the
 * border as an automation group.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Markdig.Syntax;

#pragma warning disable MA0048 // Rendering class names end in "Renderer" by Markdig's established convention.

namespace MarkView.Avalonia.Rendering.Blocks;

public sealed class QuoteBlockRenderer : AvaloniaObjectRenderer<QuoteBlock>
{
    protected override void Write(AvaloniaRenderer renderer, QuoteBlock obj)
    {
        var panel = new StackPanel { Spacing = 8 };
        var container = new Border { Child = panel };
        container.Classes.Add("markdown-blockquote");
        renderer.ApplyTheme(container, "MarkdownBlockquoteTheme");
        AutomationRoles.Set(container, AutomationControlType.Group);
        // Pushing the panel first sends each child block into it, and the border is emitted only
        // after the pop.
        renderer.Push(panel);
        renderer.WriteChildren(obj);
        renderer.Pop();
        renderer.WriteBlock(container);
    }
}
