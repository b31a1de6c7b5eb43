using Avalonia;
using Avalonia.Controls;
using Markdig.Extensions.CustomContainers;
using Markdig.Renderers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// Renders <see cref="CustomContainer"/> (<c>:::class</c> …<c>:::</c> fenced divs) as a bordered
/// panel, with the container's arguments as a title above its body.
/// </summary>
public sealed class CustomContainerRenderer : AvaloniaObjectRenderer<CustomContainer>
{
    protected override void Write(AvaloniaRenderer renderer, CustomContainer obj)
    {
        var stack = new StackPanel { Spacing = 8 };

        if (!string.IsNullOrWhiteSpace(obj.Arguments))
        {
            // Arguments are the portion of the info after the class name, e.g.
            // `:::warning Heads up` yields Info="warning" and Arguments="Heads up".
            var title = new MarkdownSelectableTextBlock
            {
                Text = obj.Arguments.Trim(),
                TextWrapping = global::Avalonia.Media.TextWrapping.Wrap,
                Renderer = renderer
            };
            title.Classes.Add("markdown-custom-container-title");
            renderer.ApplyTheme(title, "MarkdownCustomContainerTitleTheme");
            stack.Children.Add(title);
        }

        // Children go into the same stack after the title, so the title stays first. Push and Pop
        // must pair, or later blocks land inside this panel.
        renderer.Push(stack);
        renderer.WriteChildren(obj);
        renderer.Pop();

        var border = new Border { Child = stack };
        border.Classes.Add("markdown-custom-container");
        renderer.ApplyTheme(border, "MarkdownCustomContainerTheme");
        // `Info` carries the container's class name; an info starting with `:` is attribute
        // syntax rather than a class name and is not added.
        if (!string.IsNullOrEmpty(obj.Info) && obj.Info[0] != ':')
        {
            // The class name lets styles target each kind of container; `:::warning` gets the
            // class "warning".
            border.Classes.Add(obj.Info);
        }
        renderer.WriteBlock(border);
    }
}
