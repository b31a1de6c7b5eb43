using Markdig;
using Markdig.Extensions.AutoLinks;
using Markdig.Extensions.Alerts;
using Markdig.Extensions.EmphasisExtras;
using Markdig.Extensions.Tables;
using Markdig.Helpers;
using Markdig.Parsers;
using Markdig.Renderers;
using Markdig.Renderers.Html;
using Markdig.Renderers.Html.Inlines;
using Markdig.Renderers.Normalize;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MarkView.Avalonia.Parsing;

namespace MarkView.Avalonia;

/// <summary>Optional extensions for GitHub-compatible Markdown beyond Markdig's bundled set.</summary>
public static class MarkdownExtensions
{
    /// <summary>
    /// Enables GitHub-compatible line breaks by converting every Markdown soft line break to a
    /// hardline. This changes the meaning of ordinary paragraph wrapping.
    /// </summary>
    public static MarkdownPipelineBuilder UseHardlineBreaks(this MarkdownPipelineBuilder builder)
        => builder.UseSoftlineBreakAsHardlineBreak();

    /// <summary>
    /// Enables HTML <c>&lt;details&gt;</c> and <c>&lt;summary&gt;</c> elements.
    /// </summary>
    public static MarkdownPipelineBuilder UseHtmlDetails(this MarkdownPipelineBuilder builder)
    {
        builder.Extensions.AddIfNotAlready<HtmlDetailsExtension>();
        return builder;
    }

    /// <summary>
    /// Enables the supported subset of HTML tags.
    /// </summary>
    public static MarkdownPipelineBuilder UseHtmlSubset(this MarkdownPipelineBuilder builder)
    {
        builder.Extensions.AddIfNotAlready<HtmlSubsetExtension>();
        return builder;
    }

    /// <summary>
    /// Enables extended alert blocks in addition to the alert blocks provided by Markdig.
    /// </summary>
    public static MarkdownPipelineBuilder UseExtendedAlertBlocks(this MarkdownPipelineBuilder builder)
    {
        builder.Extensions.AddIfNotAlready<ExtendedAlertExtension>();

        return builder.Use<AlertExtension>();
    }

    /// <summary>
    /// Enables thinking blocks, replacing any thinking block extension already added.
    /// </summary>
    public static MarkdownPipelineBuilder UseThinkingBlocks(
        this MarkdownPipelineBuilder builder,
        ThinkingBlockOptions? options = null)
    {
        builder.Extensions.ReplaceOrAdd<ThinkingBlockExtension>(new ThinkingBlockExtension(options ?? new()));
        return builder;
    }

    /// <summary>
    /// Enables the HTML subset together with auto-links, CJK-friendly emphasis, emoji, emphasis extras,
    /// grid and pipe tables, task lists, and YAML front matter.
    /// </summary>
    public static MarkdownPipelineBuilder UseSupportedExtensions(
        this MarkdownPipelineBuilder builder,
        MarkdownExtensionsOptions? options = null)
        => builder
            .UseHtmlSubset()
            .UseAutoLinks()
            .UseCjkFriendlyEmphasis()
            .UseEmojiAndSmiley(enableSmileys: false)
            .UseEmphasisExtras(EmphasisExtraOptions.Strikethrough | EmphasisExtraOptions.Marked | EmphasisExtraOptions.Subscript | EmphasisExtraOptions.Superscript | EmphasisExtraOptions.Inserted)
            .UseGridTables()
            .UsePipeTables(options?.PipeTable)
            .UseTaskLists()
            .UseYamlFrontMatter();

    /// <summary>Enables the Markdown-oriented GitHub pipeline.</summary>
    public static MarkdownPipelineBuilder UseGitHubExtensions(
        this MarkdownPipelineBuilder builder,
        MarkdownExtensionsOptions? options = null)
    {
        builder.Extensions.AddIfNotAlready<GitHubStrikethroughExtension>();

        return builder.UseHtmlDetails()
            .UseHtmlSubset()
            .UseAlertBlocks()
            .UseAutoLinks()
            .UseCjkFriendlyEmphasis()
            .UseEmojiAndSmiley(enableSmileys: false)
            .UseFootnotes()
            .UsePipeTables(options?.PipeTable)
            .UseTaskLists()
            .UseYamlFrontMatter();
    }
}

/// <summary>Configures extensions that need explicit construction arguments.</summary>
public sealed record MarkdownExtensionsOptions
{
    /// <summary>Gets the options passed to the pipe-table extension.</summary>
    public PipeTableOptions? PipeTable { get; init; }
}
