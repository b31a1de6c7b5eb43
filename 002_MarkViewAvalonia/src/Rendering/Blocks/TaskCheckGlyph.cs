using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// A task-list check box. The square is drawn as a shape instead of taken from a font, so every
/// font family and both states look the same. The checked mark is a two-segment check on that
/// same square. The glyph text still drives measurement and layout; only the drawing is replaced.
/// </summary>
internal sealed class TaskCheckGlyph : TextBlock
{
    public const string CheckedGlyph = "☑";
    public const string UncheckedGlyph = "☐";

    private const double BoxSizeRatio = 0.8;
    private const double CenterAboveBaselineRatio = 0.3; // ≈ the x-height center

    public TaskCheckGlyph(bool isChecked) => IsChecked = isChecked;

    /// <summary>
    /// Lets styles and themes written for TextBlock apply to this control too.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TextBlock);

    // The state lives in the text, even though it renders as a shape.
    public bool IsChecked
    {
        // Any text other than the checked glyph reads as unchecked.
        get => Text == CheckedGlyph;
        set => Text = value ? CheckedGlyph : UncheckedGlyph;
    }

    // Round to whole pixels so the stroke is crisp rather than blurred across two pixels.
    private double BoxSize => Math.Round(FontSize * BoxSizeRatio);

    protected override Size MeasureOverride(Size availableSize)
    {
        var measured = base.MeasureOverride(availableSize);
        // Widen the measured width when the font's glyph is narrower than the drawn square plus
        // padding.
        return measured.WithWidth(Math.Max(measured.Width, BoxSize + Padding.Left + Padding.Right));
    }

    protected override void RenderTextLayout(DrawingContext context, Point origin)
    {
        var brush = Foreground;
        var shape = GetShape(origin);

        // A null brush leaves the square unfilled, so only its outline is stroked.
        context.DrawRectangle(
            null,
            new Pen(brush, shape.Thickness, lineJoin: PenLineJoin.Bevel),
            shape.Outline,
            shape.CornerRadius,
            shape.CornerRadius);

        if (!IsChecked)
        {
            return;
        }

        // Round caps and join rather than Avalonia's default flat caps, which leave a square
        // end on each check stroke next to the outline's round corners.
        var tickGeometry = new PolylineGeometry(shape.Tick, isFilled: false);
        context.DrawGeometry(
            null,
            new Pen(
                brush,
                shape.Thickness * 1.5,
                lineCap: PenLineCap.Round,
                lineJoin: PenLineJoin.Round),
            tickGeometry);
    }

    // Computes the geometry as plain numbers, without building any brush or pen.
    internal CheckShape GetShape(Point origin)
    {
        var size = BoxSize;

        // Keep the stroke at least one pixel wide at small font sizes.
        var thickness = Math.Max(1, Math.Round(FontSize / 14));
        var innerWidth = Bounds.Width - Padding.Left - Padding.Right;
        // Centered in the content width. When the box is wider than that, it starts at the left
        // edge instead.
        var left = origin.X + Math.Max(0, (innerWidth - size) / 2);
        // Example at FontSize 16: box 13, stroke 1, center 4.8 above the baseline. The top sits
        // 11.3 above it.
        var top = origin.Y + TextLayout.Baseline - FontSize * CenterAboveBaselineRatio - size / 2;

        // Stroke widths are centered on their path, so insetting the outline by half the stroke
        // width keeps the stroke inside the nominal square instead of spilling past it.
        var outline = new Rect(left, top, size, size).Deflate(thickness / 2);

        // The check: three points placed relative to the square and scaled with it.
        var cornerRadius = size * 0.2;
        var tick = new[]
        {
            new Point(left + size * 0.24, top + size * 0.52),
            new Point(left + size * 0.43, top + size * 0.70),
            new Point(left + size * 0.76, top + size * 0.32)
        };

        return new CheckShape(outline, cornerRadius, thickness, tick);
    }

    // The square's outline and corner radius, the stroke thickness and the check's points.
    internal readonly record struct CheckShape(Rect Outline, double CornerRadius, double Thickness, Point[] Tick);
}
