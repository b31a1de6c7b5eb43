using Markdig;

namespace MarkView.Avalonia;

/// <summary>Fluent helpers for enabling extras on a <see cref="MarkdownViewer"/>.</summary>
public static class MarkdownViewerExtensions
{
	/// <summary>Swaps in the GFM pipeline plus abbreviations.</summary>
	public static MarkdownViewer UseAbbreviations(this MarkdownViewer viewer)
	{
		// Each call builds a fresh pipeline from a new builder, so chaining two of these helpers
		// keeps only the last extra; combine them in one builder to get several.
		viewer.Pipeline = Markdig.MarkdownExtensions.UseAbbreviations(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus extended alert blocks.</summary>
	public static MarkdownViewer UseAlertBlocks(this MarkdownViewer viewer)
	{
		// Alert blocks come from this library's own extension class, while abbreviations,
		// citations and the like use the Markdig class of the same name.
		viewer.Pipeline = MarkdownExtensions.UseExtendedAlertBlocks(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus citations.</summary>
	public static MarkdownViewer UseCitations(this MarkdownViewer viewer)
	{
		viewer.Pipeline = Markdig.MarkdownExtensions.UseCitations(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus figures.</summary>
	public static MarkdownViewer UseFigures(this MarkdownViewer viewer)
	{
		viewer.Pipeline = Markdig.MarkdownExtensions.UseFigures(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus footnotes.</summary>
	public static MarkdownViewer UseFootnotes(this MarkdownViewer viewer)
	{
		viewer.Pipeline = Markdig.MarkdownExtensions.UseFootnotes(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus hard line breaks.</summary>
	public static MarkdownViewer UseHardlineBreaks(this MarkdownViewer viewer)
	{
		viewer.Pipeline = MarkdownExtensions.UseHardlineBreaks(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus media links.</summary>
	public static MarkdownViewer UseMediaLinks(this MarkdownViewer viewer)
	{
		viewer.Pipeline = Markdig.MarkdownExtensions.UseMediaLinks(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null)).Build();
		return viewer;
	}

	/// <summary>Swaps in the GFM pipeline plus collapsible thinking blocks.</summary>
	public static MarkdownViewer UseThinkingBlocks(this MarkdownViewer viewer, ThinkingBlockOptions? options = null)
	{
		// Passing null options is forwarded unchanged, leaving the extension to pick its own
		// defaults.
		viewer.Pipeline = MarkdownExtensions.UseThinkingBlocks(
			MarkdownExtensions.UseGitHubExtensions(new MarkdownPipelineBuilder(), null), options).Build();
		return viewer;
	}
}
