/*
 * Lets a renderer build a panel shell for a container block and give an object key for that shell.
 */
using Avalonia.Controls;

using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering;

internal interface IGrowingBlockRenderer
{
    Panel WriteShell(AvaloniaRenderer renderer, ContainerBlock block);

    object ShellKey(AvaloniaRenderer renderer, ContainerBlock block);
}
