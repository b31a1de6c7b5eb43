/*
 * Defines the container block for configured thinking tags and the Markdig extension that
 * registers its parser and hands the shared options to the Avalonia renderer.
 */
using Markdig;
using Markdig.Parsers;
using Markdig.Renderers;
using Markdig.Syntax;
using MarkView.Avalonia.Rendering;
using MarkView.Avalonia.Rendering.Blocks;

namespace MarkView.Avalonia.Parsing;

internal sealed class ThinkingBlock : ContainerBlock
{
    public ThinkingBlock(BlockParser parser) : base(parser)
    {
    }

    public string TagName { get; init; } = string.Empty;

    public bool HasClosingTag { get; internal set; }

    internal bool ClosesBeforeNextLine { get; set; }
}

internal sealed class ThinkingBlockExtension : IMarkdownExtension
{
    public ThinkingBlockExtension(ThinkingBlockOptions options)
    {
        Options = options;
    }

    public ThinkingBlockOptions Options { get; }

    public void Setup(MarkdownPipelineBuilder pipeline)
    {
        // Removing an earlier instance keeps the parser registered once when the extension is set
        // up again.
        pipeline.BlockParsers.TryRemove<ThinkingBlockParser>();

        var parser = new ThinkingBlockParser(Options.TagNames);
        // Placed ahead of the HTML block parser so the configured tags are claimed before they
        // parse as raw HTML; appended last if that parser is absent.
        if (!pipeline.BlockParsers.InsertBefore<HtmlBlockParser>(parser))
            pipeline.BlockParsers.Add(parser);
    }

    public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer)
    {
        // Options reach the renderer only when it is an AvaloniaRenderer with a
        // ThinkingBlockRenderer registered.
        if (renderer is AvaloniaRenderer avaloniaRenderer &&
            avaloniaRenderer.ObjectRenderers.Find<ThinkingBlockRenderer>() is { } thinking)
            thinking.Options = Options;
    }
}
