/*
 * Adds document-processed hooks: details grouping that keeps HTML runs only when
 * HtmlDetailsExtension is present, and subset grouping always runs after it. The renderer setup
 * does nothing.
 */
using Markdig;
using Markdig.Parsers;
using Markdig.Renderers;

namespace MarkView.Avalonia.Parsing;

internal sealed class HtmlSubsetExtension : IMarkdownExtension
{
    public void Setup(MarkdownPipelineBuilder pipeline)
    {
        if (pipeline.Extensions.Contains<HtmlDetailsExtension>())
        {
            pipeline.DocumentProcessed += document => HtmlDetailsGrouper.Process(document, keepHtml: true);
        }
        pipeline.DocumentProcessed += HtmlSubsetGrouper.Process;
    }

    public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer)
    {
    }
}
