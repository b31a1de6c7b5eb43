/*
 * Renders a thematic break as an Avalonia Separator carrying the markdown-thematic-break class and
 * the separator automation role, added as a block.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering.Blocks;

public sealed class ThematicBreakRenderer : AvaloniaObjectRenderer<ThematicBreakBlock>
{
    protected override void Write(AvaloniaRenderer renderer, ThematicBreakBlock obj)
    {
        var separator = new Separator();
        separator.Classes.Add("markdown-thematic-break");
        AutomationRoles.Set(separator, AutomationControlType.Separator);
        renderer.WriteBlock(separator);
    }
}
