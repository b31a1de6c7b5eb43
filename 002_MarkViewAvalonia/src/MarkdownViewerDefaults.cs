using System.Collections.Generic;
using Markdig;
using MarkView.Avalonia.Extensions;

namespace MarkView.Avalonia;

/// <summary>
/// Process-wide defaults shared by every <see cref="MarkdownViewer"/>.
/// </summary>
public static class MarkdownViewerDefaults
{
	/// <summary>
	/// The <see cref="MarkdownPipeline"/> shared by new viewers.
	/// </summary>
	public static MarkdownPipeline? Pipeline { get; set; }

	/// <summary>
	/// The capacity of the shared image cache.
	/// </summary>
	public static long ImageCacheSize
	{
		// Reads and writes go straight through to the shared cache, so changing the size here
		// affects every viewer in the process at once.
		get => ImageCache.Shared.Capacity;
		set => ImageCache.Shared.Capacity = value;
	}

	/// <summary>Empties the shared image cache.</summary>
	public static void ClearImageCache() => ImageCache.Shared.Clear();

	/// <summary>Extensions shared by every viewer.</summary>
	public static IList<IMarkViewExtension> Extensions { get; } = [];

	/// <summary>Loaders for image URLs that files and HTTP can't serve, for every viewer.</summary>
	public static IList<IImageLoader> ImageLoaders { get; } = [];
}
