/*
 * Makes single and double tildes both parse as strikethrough and render as a del element. A
 * one-tilde run is turned into an inline with DelimiterCount 2, so "~x~" and "~~x~~" end up alike.
 */
using System.Linq;
using Markdig;
using Markdig.Parsers.Inlines;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Parsing;

sealed class GitHubStrikethroughExtension : IMarkdownExtension
{
    public void Setup(MarkdownPipelineBuilder pipeline)
    {
        var emphasis = pipeline.InlineParsers.FindExact<EmphasisInlineParser>();
        if (emphasis is null) return;

        // The descriptor allows one or two tildes, also inside words, and is added only when no
        // '~' descriptor exists yet.
        if (!emphasis.EmphasisDescriptors.Any(d => d.Character == '~'))
            emphasis.EmphasisDescriptors.Add(new EmphasisDescriptor('~', 1, 2, true));
        emphasis.TryCreateEmphasisInlineList.Add(CreateStrikethrough);
    }

    public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer)
    {
        // The HTML renderer has no tag of its own for the tilde: it is <del>.
        if (renderer.ObjectRenderers.FindExact<Markdig.Renderers.Html.Inlines.EmphasisInlineRenderer>() is not { } emphasis) return;
        var getTag = emphasis.GetTag;
        // Wraps the previous tag lookup so every other emphasis keeps its old tag.
        emphasis.GetTag = inline => inline is { DelimiterChar: '~', DelimiterCount: 2 } ? "del" : getTag(inline);
    }

    static EmphasisInline? CreateStrikethrough(char emphasisChar, int delimiterCount) =>
        emphasisChar == '~' && delimiterCount == 1
            ? new EmphasisInline { DelimiterChar = '~', DelimiterCount = 2 }
            : null;
}
