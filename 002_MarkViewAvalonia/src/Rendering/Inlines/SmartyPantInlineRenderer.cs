using System.Net;
using Markdig.Extensions.SmartyPants;

namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// Renders a <see cref="SmartyPant"/> into an Avalonia element using curly quotes, em dashes and ellipses.
/// </summary>
public sealed class SmartyPantInlineRenderer : AvaloniaObjectRenderer<SmartyPant>
{
    /// <summary>
    /// Gets/sets the smarty mapping prototype.
    /// </summary>
    public SmartyPantOptions Options { get; set; } = new();

    protected override void Write(AvaloniaRenderer renderer, SmartyPant obj)
    {
        var type = obj.ToString();
        // Without a mapping entry the SmartyPant's own text is written unchanged.
        if (Options.Mapping.TryGetValue(obj.Type, out var value))
        {
            // Decodes HTML entities so the viewer shows the character rather than the entity
            // markup.
            type = WebUtility.HtmlDecode(value);
        }

        renderer.WriteText(type.AsSpan());
    }
}
