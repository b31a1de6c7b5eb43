/*
 * Hooks HtmlDetailsGrouper.Process to run on each parsed document, but only when
 * HtmlSubsetExtension is not already in the pipeline; renderer setup adds nothing.
 */
using Markdig;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Parsing;

sealed class HtmlDetailsExtension : IMarkdownExtension
{
    public void Setup(MarkdownPipelineBuilder pipeline)
    {
        if (!pipeline.Extensions.Contains<HtmlSubsetExtension>())
            pipeline.DocumentProcessed += HtmlDetailsGrouper.Process;
    }

    public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer) { }
}
