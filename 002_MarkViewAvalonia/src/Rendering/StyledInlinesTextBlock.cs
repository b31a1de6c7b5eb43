/*
 * A TextBlock, styled as a plain TextBlock through its style key, that applies styles to every
 * inline before each measure. It recurses into spans, so nested inline styling takes effect in
 * layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Text block for inline content with working styling properties applied
/// </summary>
public class StyledInlinesTextBlock : TextBlock
{
    protected override Type StyleKeyOverride => typeof(TextBlock);

      protected override Size MeasureOverride(
	Size availableSize)
      {
	  ApplyInlineStyling(Inlines);
	  return base.MeasureOverride(availableSize);
    }

    internal static void ApplyInlineStyling(
	InlineCollection? inlines)
    {
	if (inlines is null)
	{
	    return;
	}

	foreach (var inline in inlines)
	{
	    var element = (StyledElement)inline;
	    element.ApplyStyling();

	    if (element is Span span)
	    {
		ApplyInlineStyling(span.Inlines);
	    }
	}
    }
}
