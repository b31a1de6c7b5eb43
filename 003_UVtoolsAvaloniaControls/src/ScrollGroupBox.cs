using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;

namespace UVtools.AvaloniaControls;

/// <summary>
/// Represents a content control that displays a scrollable content area with a header.
/// </summary>
/// <remarks>
/// This class inherits from <see cref="GroupBox"/> and is implemented in the same way, but scrolls it's content...
/// </remarks>
[TemplatePart("PART_ContentScrollViewer", typeof(ScrollViewer))]
[TemplatePart("PART_ScrollContentPresenter", typeof(ContentPresenter))]
public class ScrollGroupBox : GroupBox
{ }
