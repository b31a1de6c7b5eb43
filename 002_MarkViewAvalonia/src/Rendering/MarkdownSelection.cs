using Avalonia;
using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Attached properties for expressing what a bit of the document copies.
/// </summary>
public static class MarkdownSelection
{
    /// <summary>
    /// The text that copying this control puts on the clipboard when it is selected.
    /// </summary>
    public static readonly AttachedProperty<string?> CopyTextProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>(
            "CopyText",
            typeof(MarkdownSelection));

    /// <summary>
    /// Returns null for controls that never had a copy text set, since the property is registered
    /// with no default value.
    /// </summary>
    public static string? GetCopyText(Control control) => control.GetValue(CopyTextProperty);

    public static void SetCopyText(Control control, string? value) => control.SetValue(CopyTextProperty, value);
}
