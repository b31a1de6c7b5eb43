using Avalonia;
using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering.Blocks;

// A flat, monochrome glyph for targets too small for emoji to read — a copy page looks right for
// copying text, a cog-wheel not. PathIcon exposes its geometry and recolors it through
// Foreground. The path is fitted into the control's bounds rather than hooking PathIcon's
// internal template-part binding, which renders its visual root but not the inner Path
// reliably here.
internal sealed class CopyIcon : PathIcon
{
    /// <summary>
    /// Render reads Data and Foreground directly, so a change to either must trigger a redraw.
    /// </summary>
    static CopyIcon() => AffectsRender<CopyIcon>(DataProperty, ForegroundProperty);

    // Bypasses the theme's control template: the path is drawn directly instead of through
    // PathIcon's template part, which renders nothing visible here.
    public CopyIcon() => Template = null;

    /// <summary>
    /// Keeps the theme's PathIcon styles, such as size and foreground, applying to this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(PathIcon);

    public override void Render(global::Avalonia.Media.DrawingContext context)
    {
        var geometry = Data;
        var brush = Foreground;
        if (geometry == null || brush == null)
        {
            return;
        }

        var bounds = geometry.Bounds;
        // A zero-sized path would make the scale below divide by zero.
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        var size = Bounds.Size;
        // The uniform scale fits the whole path without distortion. For example, a 24×24 path in a
        // 16×20 control scales by 16/24, ending up 16×16 with 2 px above and below.
        var scale = Math.Min(size.Width / bounds.Width, size.Height / bounds.Height);
        var offset = new Vector(
            ((size.Width - bounds.Width * scale) / 2) - bounds.X * scale,
            ((size.Height - bounds.Height * scale) / 2) - bounds.Y * scale);

        using (context.PushTransform(Matrix.CreateScale(scale, scale) * Matrix.CreateTranslation(offset)))
        {
            context.DrawGeometry(brush, null, geometry);
        }
    }
}
