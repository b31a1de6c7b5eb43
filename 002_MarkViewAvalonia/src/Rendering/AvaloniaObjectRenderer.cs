/*
 * Base for renderers that draw one Markdig syntax node type through AvaloniaRenderer.
 */
using Markdig.Renderers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Subclasses pick TObject, which must be a Markdig syntax object.
/// </summary>
public abstract class AvaloniaObjectRenderer<TObject> : MarkdownObjectRenderer<AvaloniaRenderer, TObject>
	where TObject : MarkdownObject
{
}
