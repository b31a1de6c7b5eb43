using System.Collections.Generic;

namespace MarkView.Avalonia;

/// <summary>
/// One node of a document outline. <see cref="Children"/> nests lower-level
/// headlines underneath the node whose level opens the run.
/// </summary>
public sealed record TocEntry
{
	/// <summary>Headline level.</summary>
	public required int Level { get; init; }

	/// <summary>Heading text.</summary>
	public required string Text { get; init; }

	/// <summary>The anchor slug.</summary>
	public required string Slug { get; init; }

	/// <summary>Headlines nested beneath this one. Empty for leaf entries.</summary>
	public required IReadOnlyList<TocEntry> Children { get; init; }

	/// <summary>
	/// Builds the nested outline from a depth-first list of headlines by tracking
	/// the levels above each item on a stack. Entries more than one level deeper
	/// than their predecessor attach to the nearest enclosing scope, so the tree
	/// is always well-formed; entries deeper than <paramref name="maxDepth"/> are
	/// omitted.
	/// </summary>
	public static IReadOnlyList<TocEntry> BuildTree(
		IReadOnlyList<(int Level, string Text, string Slug)> flatEntries,
		int maxDepth)
	{
		var root = new List<TocEntry>();
		// The root scope has level 0 and is never popped, so any heading level of 1 or more can
		// always attach somewhere.
		var scopes = new List<(int Level, List<TocEntry> Children)> { (0, root) };

		foreach (var (level, text, slug) in flatEntries)
		{
			// Skipped headings open no scope, so their deeper children attach to the nearest kept
			// ancestor.
			if (level > maxDepth)
				continue;
			// Pops every scope at the same or a deeper level, so a sibling or shallower heading
			// leaves the previous branch; e.g. levels 1,3,2 put both 3 and 2 under 1.
			while (scopes.Count > 1 && scopes[^1].Level >= level)
				scopes.RemoveAt(scopes.Count - 1);

			var children = new List<TocEntry>();
			var entry = new TocEntry { Level = level, Text = text, Slug = slug, Children = children };
			scopes[^1].Children.Add(entry);
			// Every kept entry becomes the open scope for following deeper headings, even if none
			// follow.
			scopes.Add((level, children));
		}

		return root;
	}
}
