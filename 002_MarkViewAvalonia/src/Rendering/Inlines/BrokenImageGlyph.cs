/*
 * Draws a fixed outline path as a square glyph sized from the inherited font size, scaling a
 * 16-unit design onto that box.
 */
namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// Draws an inline image failure marker.
/// </summary>
internal sealed class BrokenImageGlyph : Control
{
    internal const string PathData = "M2,2 H9 L7,7 L10,10 L8,14 H2 Z M3.5,12 L5.5,9 L7,11 M11,2 H14 V14 H10 L12,10 L9,7 Z";
    internal const double DesignSize = 16.0;
    internal const double StrokeThickness = 1.25;

    private const double BoxSizeRatio = 1.15;

    private Geometry? _geometry;

    static BrokenImageGlyph()
    {
        // A foreground change only needs a redraw, but a font size change alters BoxSize, so it
        // remeasures.
        AffectsRender<BrokenImageGlyph>(TextElement.ForegroundProperty);
        AffectsMeasure<BrokenImageGlyph>(TextElement.FontSizeProperty);
    }

    /// <summary>
    /// The side is the font size times 1.15, rounded. For example, 14 gives 16.1, which rounds to
    /// 16 and a scale of 1.0 in Render.
    /// </summary>
    internal double BoxSize => Math.Round(GetValue(TextElement.FontSizeProperty) * BoxSizeRatio);

    /// <summary>
    /// Parsed on first use and cached per instance.
    /// </summary>
    internal Geometry Geometry => _geometry ??= Geometry.Parse(PathData);

    protected override Size MeasureOverride(Size availableSize) => new(BoxSize, BoxSize);

    protected override bool BypassFlowDirectionPolicies => true;

    public override void Render(DrawingContext context)
    {
        double scale = BoxSize / DesignSize;
        // The pen sits inside the scale transform, so the stroke thickness scales with the glyph
        // too.
        using (context.PushTransform(Matrix.CreateScale(scale, scale)))
        {
            context.DrawGeometry(
                null,
                new Pen(GetValue(TextElement.ForegroundProperty), StrokeThickness),
                Geometry);
        }
    }
}
