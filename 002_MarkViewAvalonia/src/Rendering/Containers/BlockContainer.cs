/*
 * Wraps an Avalonia Panel so that block-level controls can be appended to its children through the
 * IContainer interface.
 */
using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering.Containers;

internal sealed class BlockContainer : IContainer
{
    private readonly Panel _panel;

    public BlockContainer(Panel panel) => _panel = panel;

    public Panel Panel => _panel;

    public void Add(Control child) => _panel.Children.Add(child);
}
