using Avalonia.Controls;
using Markdig.Extensions.Footers;
using Markdig.Renderers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// Renders a <see cref="FooterBlock"/> as a distinctly styled panel holding the footer's content.
/// </summary>
public sealed class FooterBlockRenderer : AvaloniaObjectRenderer<FooterBlock>
{
    protected override void Write(AvaloniaRenderer renderer, FooterBlock obj)
    {
        var panel = new StackPanel { Spacing = 4 };
        panel.Classes.Add("markdown-footer");
        renderer.ApplyTheme(panel, "MarkdownFooterTheme");

        // Push before writing so the children land in the panel, and Pop before adding the panel
        // so it goes to the previous target.
        renderer.Push(panel);
        renderer.WriteChildren(obj);
        renderer.Pop();

        renderer.WriteBlock(panel);
    }
}
