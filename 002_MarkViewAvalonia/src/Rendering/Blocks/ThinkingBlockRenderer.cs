/*
 * Renders a ThinkingBlock as a foldable panel: a header of chevron and title above a bordered
 * body, with the block's children written into that body. A block counts as still thinking while
 * the renderer is streaming and its closing tag has not been seen; that state picks the title, the
 * :thinking pseudo-class and the default fold, and is returned as the shell key. Fold state is
 * read from and recorded through the renderer for each block.
 */
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using MarkView.Avalonia.Parsing;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering.Blocks;

sealed class ThinkingBlockRenderer : AvaloniaObjectRenderer<ThinkingBlock>, IGrowingBlockRenderer
{
    public ThinkingBlockOptions Options { get; set; } = new();

    protected override void Write(AvaloniaRenderer renderer, ThinkingBlock obj)
    {
        var body = WriteShell(renderer, obj);
        // Null means a finished empty block, which yields no control and no children.
        if (body is null) return;

        // Children land in the body only while it is pushed; Pop restores the previous target.
        renderer.Push(body);
        renderer.WriteChildren(obj);
        renderer.Pop();
    }

    public object? ShellKey(AvaloniaRenderer renderer, ContainerBlock block) =>
        IsThinking(renderer, (ThinkingBlock)block);

    static bool IsThinking(AvaloniaRenderer renderer, ThinkingBlock block) =>
        renderer.IsStreaming && !block.HasClosingTag;

    public Panel? WriteShell(AvaloniaRenderer renderer, ContainerBlock block)
    {
        var obj = (ThinkingBlock)block;
        var thinking = IsThinking(renderer, obj);
        if (!thinking && obj.Count == 0) return null;

        var duration = renderer.MeasureThinking(obj, thinking);
        // While thinking, the thinking title; once done, the duration formatter applied to the
        // measured time when both exist, else the plain title.
        var title = thinking ? Options.ThinkingTitle
            : duration is { } d && Options.DurationTitle is { } durationTitle ? durationTitle(d)
            : Options.Title;

        var chevron = new AlertChevron();
        chevron.Classes.Add("markdown-thinking-chevron");

        var header = new FoldHeader { TextWrapping = TextWrapping.Wrap };
        header.Classes.Add("markdown-thinking-header");
        renderer.ApplyTheme(header, "MarkdownThinkingHeaderTheme");
        header.Inlines.Add(new InlineUIContainer(chevron));
        header.Inlines.Add(new Run(" "));
        header.Inlines.Add(new Run(title));

        var body = new StackPanel { Spacing = 8 };
        var content = new Border { Child = body };
        content.Classes.Add("markdown-thinking-content");
        renderer.ApplyTheme(content, "MarkdownThinkingContentTheme");

        var section = new StackPanel { Spacing = 8 };
        section.Children.Add(header);
        section.Children.Add(content);

        var root = new Border { Child = section };
        root.Classes.Add("markdown-thinking");
        renderer.ApplyTheme(root, "MarkdownThinkingTheme");
        ((IPseudoClasses)root.Classes).Set(":thinking", thinking);
        AutomationRoles.Set(root, AutomationControlType.Group);
        AutomationProperties.SetName(root, title);

        // Which expansion option serves as the default depends on whether the block is still
        // thinking.
        var expanded = renderer.GetFoldState(obj, thinking ? Options.ExpandWhileThinking : Options.ExpandWhenDone);
        CollapsibleAlert.Attach(root, header, chevron, content, expanded, renderer.FoldStateRecorder(obj));
        renderer.WriteBlock(root);

        return body;
    }
}

public sealed class YamlFrontMatterBlockRenderer : AvaloniaObjectRenderer<Markdig.Extensions.Yaml.YamlFrontMatterBlock>
{
    protected override void Write(AvaloniaRenderer renderer, Markdig.Extensions.Yaml.YamlFrontMatterBlock obj)
    {
        // YAML frontmatter is metadata, not content — suppress rendering.
    }
}
