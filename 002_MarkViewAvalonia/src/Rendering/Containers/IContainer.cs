using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering.Containers;

/// <summary>
/// Where the renderer writes: a panel of blocks, or the inlines of a text.
/// </summary>
internal interface IContainer
{
    void Add(Control child);
}
