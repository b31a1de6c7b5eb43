using System;
using System.Collections.Generic;
using MarkView.Avalonia.Extensions;

namespace MarkView.Avalonia;

/// <summary>
/// Helpers for registering a <see cref="FenceRendererExtension"/> — either for
/// every viewer (via <see cref="MarkdownViewerDefaults.Extensions"/>) or on one
/// viewer at a time.
/// </summary>
public static class MarkdownViewerFenceRendererExtensions
{
	/// <summary>Registers a fence renderer in the shared defaults, for every viewer.</summary>
	public static void AddFenceRenderer(
		this IList<IMarkViewExtension> extensions,
		string language,
		FenceRendererFactory factory) =>
		extensions.Add(new FenceRendererExtension(language, factory));

	/// <summary>Registers a fence renderer on this viewer alone.</summary>
	public static MarkdownViewer UseFenceRenderer(
		this MarkdownViewer viewer,
		string language,
		FenceRendererFactory factory)
	{
		// Built before the loop so an invalid language or factory throws before any existing
		// renderer is removed.
		var extension = new FenceRendererExtension(language, factory);
		var extensions = viewer.Extensions;
		// Walking backwards keeps indexes valid while removing, and clears every earlier renderer
		// for the language so the new one is the only match.
		for (var i = extensions.Count - 1; i >= 0; i--)
		{
			// Language matching ignores case, so "Mermaid" replaces a renderer registered as
			// "mermaid".
			if (extensions[i] is FenceRendererExtension existing
				&& string.Equals(existing.Language, language, StringComparison.OrdinalIgnoreCase))
				extensions.RemoveAt(i);
		}

		extensions.Add(extension);
		// Re-renders at once so the new renderer applies to the current document.
		viewer.RenderMarkdown();
		return viewer;
	}
}
