/*
 * Draws vector annotations over the image in an AdvancedImageBox. Each overlay stores its geometry
 * in image-pixel coordinates and maps it to control coordinates at render time through
 * OverlayTransform. ImageBoxOverlay holds the shared visibility, opacity and tag state and routes
 * each property change through SetProperty. SetProperty first lets a subclass drop its cached pen,
 * geometry or text, then raises PropertyChanged and asks the owning box to render. Each Render
 * maps its geometry, returns early when the mapped bounds plus a stroke margin miss the clip
 * rectangle, and then draws. Marker size, font size and stroke thickness are applied after
 * mapping, so OverlayTransform never scales them.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UVtools.AvaloniaControls;

/// <summary>
/// Holds the view orientation, image size, origin and per-axis scale that place image pixels in
/// control space. Overlays compare instances with Equals to decide whether cached control-space
/// geometry still fits.
/// </summary>
internal readonly struct OverlayTransform : IEquatable<OverlayTransform>
{
    private readonly AdvancedImageBox.ViewOrientation _orientation;
    private readonly Size _imageSize;
    private readonly Point _origin;
    private readonly double _scaleX;
    private readonly double _scaleY;

    public OverlayTransform(AdvancedImageBox.ViewOrientation orientation, Size imageSize, Point origin,
        double scaleX, double scaleY)
    {
        _orientation = orientation;
        _imageSize = imageSize;
        _origin = origin;
        _scaleX = scaleX;
        _scaleY = scaleY;
    }

    /// <summary>
    /// Compares every field exactly, doubles included, so any change of zoom, pan, orientation or
    /// image size makes cached geometry stale.
    /// </summary>
    public bool Equals(OverlayTransform other) =>
        _orientation.Equals(other._orientation)
        && _imageSize == other._imageSize
        && _origin == other._origin
        && _scaleX.Equals(other._scaleX)
        && _scaleY.Equals(other._scaleY);

    public override bool Equals(object? obj) => obj is OverlayTransform other && Equals(other);

    /// <summary>
    /// Image pixels to control coordinates: the orientation within the image size first, then the
    /// scale and the origin.
    /// </summary>
    public Matrix Matrix
    {
        get
        {
            double width = _imageSize.Width, height = _imageSize.Height;
            // Each orientation matrix keeps the image rectangle on positive coordinates. Avalonia
            // transforms row vectors, so x' = x*M11 + y*M21 + M31 and y' = x*M12 + y*M22 + M32.
            // For Rotate90 on a 100x50 image, pixel (10, 5) becomes (50 - 5, 10) = (45, 10), and
            // the rotated image spans 50 wide by 100 tall.
            var orientation = _orientation switch
            {
                AdvancedImageBox.ViewOrientation.Rotate90 => new Matrix(0, 1, -1, 0, height, 0),
                AdvancedImageBox.ViewOrientation.Rotate180 => new Matrix(-1, 0, 0, -1, width, height),
                AdvancedImageBox.ViewOrientation.Rotate270 => new Matrix(0, -1, 1, 0, 0, width),
                AdvancedImageBox.ViewOrientation.FlipHorizontal => new Matrix(-1, 0, 0, 1, width, 0),
                AdvancedImageBox.ViewOrientation.FlipVertical => new Matrix(1, 0, 0, -1, 0, height),
                _ => Matrix.Identity
            };
            // Avalonia products apply the left matrix first, so orientation runs before scaling
            // and the shift by the origin. With scale 2 and origin (20, 0), the point (45, 10)
            // ends at (110, 20).
            return orientation * new Matrix(_scaleX, 0, 0, _scaleY, _origin.X, _origin.Y);
        }
    }

    /// <summary>
    /// The matrix is rebuilt from the stored fields on each call.
    /// </summary>
    public Point Map(Point point) => Matrix.Transform(point);

    /// <summary>
    /// The bounding box of the four mapped corners, so its size is never negative.
    /// </summary>
    public Rect Map(Rect rect) => rect.TransformToAABB(Matrix);

    /// <summary>
    /// Leaves the orientation out of the hash. Values that differ only in orientation share a hash
    /// but still compare unequal through Equals.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(_imageSize, _origin, _scaleX, _scaleY);
}

public enum ImageBoxMarkerStyle
{
    Plus,
    Cross,
    Circle,
    Square
}

public enum ImageBoxTextAnchor
{
    TopLeft,
    Top,
    TopRight,
    Left,
    Center,
    Right,
    BottomLeft,
    Bottom,
    BottomRight
}

/// <summary>
/// Base class for drawings in image-source coordinate space.
/// </summary>
public abstract class ImageBoxOverlay : INotifyPropertyChanged
{
    /// <summary>
    /// Private protected, so only overlay kinds in this assembly can derive from it.
    /// </summary>
    private protected ImageBoxOverlay() { }

    /// <summary>
    /// ImageBoxOverlayCollection sets this when the overlay joins a box's collection and clears it
    /// when the overlay leaves. A non-null value marks the overlay as taken, and property changes
    /// use it to request a render.
    /// </summary>
    internal AdvancedImageBox? Owner { get; set; }
    private bool _isVisible = true;
    private double _opacity = 1.0;
    private object? _tag;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool IsVisible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value);
    }

    /// <summary>
    /// Opacity multiplier of this overlay (0 = invisible, 1 = as configured).
    /// </summary>
    public double Opacity
    {
        get => _opacity;
        // NaN falls back to full opacity and other values clamp into 0..1, so 1.7 is stored as 1
        // and -0.2 as 0.
        set => SetProperty(ref _opacity, double.IsNaN(value) ? 1 : Math.Clamp(value, 0, 1));
    }

    public object? Tag
    {
        get => _tag;
        set => SetProperty(ref _tag, value);
    }

    /// <summary>
    /// Hook for subclasses to drop caches built from the changed property. It runs before the
    /// change is announced and the render requested.
    /// </summary>
    private protected virtual void OnPropertyValueChanged(string propertyName)
    {
    }

    /// <summary>
    /// Returns false and raises nothing when the default equality comparer finds the value
    /// unchanged. CallerMemberName supplies the calling property's name, which the cache hooks
    /// match against nameof.
    /// </summary>
    private protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyValueChanged(propertyName!);
        RaisePropertyChanged(propertyName);
        return true;
    }

    private protected void RaisePropertyChanged(string? propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        // Overlays without an owner only raise the event.
        Owner?.TriggerRender(false);
    }

    /// <summary>
    /// The clip rectangle is in control coordinates, since mapped bounds are tested against it.
    /// </summary>
    internal abstract void Render(DrawingContext context, in OverlayTransform transform, Rect clip);

    private protected static bool IsVisibleIn(Rect screenBounds, Rect clip, double padding)
    {
        // The padding widens the mapped bounds by the stroke's reach past the geometry. A
        // horizontal line, whose bounds have zero height, gains height here and can still
        // intersect the clip.
        return screenBounds.Inflate(padding).Intersects(clip);
    }
}

/// <summary>
/// Adds the stroke and fill shared by lines, rectangles, ellipses, polylines and markers, plus a
/// pen cached until Stroke or StrokeThickness changes.
/// </summary>
public abstract class ImageBoxShapeOverlay : ImageBoxOverlay
{
    private protected ImageBoxShapeOverlay() { }

    private IBrush? _stroke;
    private double _strokeThickness = 1;
    private IBrush? _fill;

    public IBrush? Stroke
    {
        get => _stroke;
        set => SetProperty(ref _stroke, value);
    }

    public double StrokeThickness
    {
        get => _strokeThickness;
        // Non-finite values reset to 1 and negatives clamp to 0. A thickness of 0 disables the
        // pen.
        set => SetProperty(ref _strokeThickness, double.IsFinite(value) ? Math.Max(0, value) : 1);
    }

    public IBrush? Fill
    {
        get => _fill;
        set => SetProperty(ref _fill, value);
    }

    /// <summary>
    /// Built lazily by GetPen and reset to null by OnPropertyValueChanged.
    /// </summary>
    private IPen? _pen;

    /// <summary>
    /// Subclasses override the cap and join to choose what is built into the cached pen.
    /// </summary>
    private protected virtual PenLineCap StrokeLineCap => PenLineCap.Flat;

    private protected virtual PenLineJoin StrokeLineJoin => PenLineJoin.Round;

    /// <summary>
    /// Returns null when there is no stroke or the thickness is 0, and callers treat a null pen as
    /// no outline. The cached pen is built from an immutable form of the brush and kept until
    /// Stroke or StrokeThickness is set again.
    /// </summary>
    private protected IPen? GetPen()
    {
        if (_stroke is null || _strokeThickness <= 0)
        {
            return null;
        }

        return _pen ??= new ImmutablePen(_stroke.ToImmutable(), _strokeThickness, null, StrokeLineCap, StrokeLineJoin);
    }

    /// <summary>
    /// ImageBoxPolylineOverlay calls this base version from its own override, so the pen is still
    /// dropped there.
    /// </summary>
    private protected override void OnPropertyValueChanged(string propertyName)
    {
        if (propertyName is nameof(Stroke) or nameof(StrokeThickness))
        {
            _pen = null;
        }
    }
}

/// <summary>
/// Draws a line segment between two points in image coordinate space.
/// </summary>
public sealed class ImageBoxLineOverlay : ImageBoxShapeOverlay
{
    private Point _start;
    private Point _end;

    public ImageBoxLineOverlay()
    {
    }

    public ImageBoxLineOverlay(Point start, Point end)
    {
        _start = start;
        _end = end;
    }

    public Point Start
    {
        get => _start;
        set => SetProperty(ref _start, value);
    }

    public Point End
    {
        get => _end;
        set => SetProperty(ref _end, value);
    }

    internal override void Render(DrawingContext context, in OverlayTransform transform, Rect clip)
    {
        var pen = GetPen();
        if (pen is null)
        {
            return;
        }

        Point a = transform.Map(_start);
        Point b = transform.Map(_end);
        // The endpoints are normalised into a non-negative rectangle. For example, (30, 10) to
        // (10, 40) gives x 10, y 10, width 20, height 30.
        Rect bounds = new(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        // The margin covers half the stroke width on each side plus one unit.
        if (!IsVisibleIn(bounds, clip, StrokeThickness / 2 + 1))
        {
            return;
        }

        context.DrawLine(pen, a, b);
    }
}

/// <summary>
/// Draws an axis aligned rectangle given in image coordinate space.
/// </summary>
public sealed class ImageBoxRectangleOverlay : ImageBoxShapeOverlay
{
    private Rect _bounds;

    public ImageBoxRectangleOverlay()
    {
    }

    public ImageBoxRectangleOverlay(Rect bounds)
    {
        _bounds = bounds;
    }

    public Rect Bounds
    {
        get => _bounds;
        set => SetProperty(ref _bounds, value);
    }

    /// <summary>
    /// Miter joins keep the rectangle's corners square instead of the round default.
    /// </summary>
    private protected override PenLineJoin StrokeLineJoin => PenLineJoin.Miter;

    internal override void Render(DrawingContext context, in OverlayTransform transform, Rect clip)
    {
        var pen = GetPen();
        IBrush? fill = Fill;
        // A rectangle can be fill-only or outline-only, and is skipped only when both are absent.
        if (pen is null && fill is null)
        {
            return;
        }

        // Under these orientations the mapped rectangle stays axis aligned, so its bounding box is
        // the drawn shape.
        Rect bounds = transform.Map(_bounds);
        if (!IsVisibleIn(bounds, clip, StrokeThickness / 2 + 1))
        {
            return;
        }

        context.DrawRectangle(fill, pen, bounds, 0, 0);
    }
}

/// <summary>
/// Draws an ellipse/circle in image coordinate space. When <see cref="RadiusY"/> is not
/// specified, both radii are equal and the ellipse is a circle.
/// </summary>
public sealed class ImageBoxEllipseOverlay : ImageBoxShapeOverlay
{
    private Point _center;
    private double _radiusX;
    private double _radiusY;

    public ImageBoxEllipseOverlay()
    {
    }

    public ImageBoxEllipseOverlay(Point center, double radius) : this(center, radius, radius)
    {
    }

    public ImageBoxEllipseOverlay(Point center, double radiusX, double radiusY)
    {
        _center = center;
        // Negative radii clamp to 0 here. The RadiusX and RadiusY setters also reset non-finite
        // values to 0.
        _radiusX = Math.Max(0, radiusX);
        _radiusY = Math.Max(0, radiusY);
    }

    public Point Center
    {
        get => _center;
        set => SetProperty(ref _center, value);
    }

    public double RadiusX
    {
        get => _radiusX;
        set => SetProperty(ref _radiusX, double.IsFinite(value) ? Math.Max(0, value) : 0);
    }

    public double RadiusY
    {
        get => _radiusY;
        set => SetProperty(ref _radiusY, double.IsFinite(value) ? Math.Max(0, value) : 0);
    }

    internal override void Render(DrawingContext context, in OverlayTransform transform, Rect clip)
    {
        var pen = GetPen();
        IBrush? fill = Fill;
        if (pen is null && fill is null)
        {
            return;
        }

        // Maps the bounding box rather than the center and radii, so a quarter turn swaps the
        // radii. RadiusX 10 and RadiusY 5 under Rotate90 at scale 1 map to a box 10 wide by 20
        // tall, drawn with radii 5 and 10.
        Rect bounds = transform.Map(new Rect(
            _center.X - _radiusX, _center.Y - _radiusY, _radiusX * 2, _radiusY * 2));
        if (!IsVisibleIn(bounds, clip, StrokeThickness / 2 + 1))
        {
            return;
        }

        context.DrawEllipse(fill, pen, bounds.Center, bounds.Width / 2, bounds.Height / 2);
    }
}

/// <summary>
/// Draws the line strip through the points, optionally closed and filled, in image coordinate space.
/// </summary>
public sealed class ImageBoxPolylineOverlay : ImageBoxShapeOverlay
{
    private Point[] _points = [];
    private bool _isClosed;

    /// <summary>
    /// _haveBounds and _sourceBounds cache the points' extent in image coordinates. _geometry holds
    /// the control-space path, and the two fields after it record the transform and fill state it
    /// was built for.
    /// </summary>
    private bool _haveBounds;
    private Rect _sourceBounds;
    private StreamGeometry? _geometry;
    private OverlayTransform _geometryTransform;
    private bool _geometryFilled;

    public ImageBoxPolylineOverlay()
    {
    }

    public ImageBoxPolylineOverlay(IEnumerable<Point> points, bool isClosed = false)
    {
        ArgumentNullException.ThrowIfNull(points);
        // Copies the sequence, so later changes to the caller's list do not reach the overlay.
        _points = points.ToArray();
        _isClosed = isClosed;
    }

    public IReadOnlyList<Point> Points
    {
        get => _points;
        // Skips SetProperty because each assignment stores a fresh array, which would never
        // compare equal. It always drops the caches and announces the change, even for identical
        // points.
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            _points = value.ToArray();
            OnPropertyValueChanged(nameof(Points));
            RaisePropertyChanged(nameof(Points));
        }
    }

    public bool IsClosed
    {
        get => _isClosed;
        set => SetProperty(ref _isClosed, value);
    }

    private protected override void OnPropertyValueChanged(string propertyName)
    {
        base.OnPropertyValueChanged(propertyName);
        // New points or a change of closure invalidate both caches. Stroke changes reach the base
        // hook, which drops only the pen.
        if (propertyName is nameof(Points) or nameof(IsClosed))
        {
            _haveBounds = false;
            _geometry = null;
        }
    }

    internal override void Render(DrawingContext context, in OverlayTransform transform, Rect clip)
    {
        var points = _points;
        // An empty list or a single point draws nothing.
        if (points.Length < 2)
        {
            return;
        }

        var pen = GetPen();
        // Fill applies only to a closed polyline, so an open strip without a stroke is skipped.
        IBrush? fill = _isClosed ? Fill : null;
        if (pen is null && fill is null)
        {
            return;
        }

        if (!_haveBounds)
        {
            // With at least two points the extremes are always replaced. For example, (0, 0), (4,
            // 2), (1, 5) give the rectangle at (0, 0) sized 4 by 5.
            double left = double.MaxValue, top = double.MaxValue, right = double.MinValue, bottom = double.MinValue;
            foreach (var point in points)
            {
                if (point.X < left) left = point.X;
                if (point.X > right) right = point.X;
                if (point.Y < top) top = point.Y;
                if (point.Y > bottom) bottom = point.Y;
            }

            _sourceBounds = new Rect(left, top, right - left, bottom - top);
            _haveBounds = true;
        }

        // The margin is half the stroke plus the larger of 1 and the full stroke width, wider than
        // the other shapes use. With thickness 4 it is 2 + 4 = 6.
        if (!IsVisibleIn(transform.Map(_sourceBounds), clip, StrokeThickness / 2 + Math.Max(1, StrokeThickness)))
        {
            return;
        }

        bool filled = fill is not null;
        // The path is rebuilt only when none exists, the fill state flipped, or the transform no
        // longer equals the one it was built with. Otherwise the cached geometry is drawn as is.
        if (_geometry is null || _geometryFilled != filled || !_geometryTransform.Equals(transform))
        {
            var geometry = new StreamGeometry();
            using (var sink = geometry.Open())
            {
                // The figure carries the fill flag, and EndFigure joins back to the first point
                // only for closed polylines.
                sink.BeginFigure(transform.Map(points[0]), filled);
                for (var i = 1; i < points.Length; i++)
                {
                    sink.LineTo(transform.Map(points[i]));
                }
                sink.EndFigure(_isClosed);
            }

            _geometry = geometry;
            _geometryTransform = transform;
            _geometryFilled = filled;
        }

        context.DrawGeometry(fill, pen, _geometry);
    }
}

/// <summary>
/// Draws a marker (plus, cross, circle or square) centered on a point in image coordinate space.
/// </summary>
public sealed class ImageBoxMarkerOverlay : ImageBoxShapeOverlay
{
    private Point _position;
    private double _size = 10;
    private ImageBoxMarkerStyle _style;

    public ImageBoxMarkerOverlay()
    {
    }

    public ImageBoxMarkerOverlay(Point position, ImageBoxMarkerStyle style = ImageBoxMarkerStyle.Plus, double size = 10)
    {
        _position = position;
        _style = style;
        // Non-finite sizes fall back to 10 and negatives clamp to 0, as in the Size setter.
        _size = double.IsFinite(size) ? Math.Max(0, size) : 10;
    }

    public Point Position
    {
        get => _position;
        set => SetProperty(ref _position, value);
    }

    public double Size
    {
        get => _size;
        set => SetProperty(ref _size, double.IsFinite(value) ? Math.Max(0, value) : 10);
    }

    public ImageBoxMarkerStyle Style
    {
        get => _style;
        set => SetProperty(ref _style, value);
    }

    internal override void Render(DrawingContext context, in OverlayTransform transform, Rect clip)
    {
        var pen = GetPen();
        // Only the enclosed styles use Fill. Plus and Cross need a pen and are skipped without
        // one.
        IBrush? fill = _style is ImageBoxMarkerStyle.Circle or ImageBoxMarkerStyle.Square ? Fill : null;
        if (pen is null && fill is null)
        {
            return;
        }

        // Only the position is mapped, and Size stays in control units, so the marker keeps its
        // on-screen size at any zoom. Size 10 at mapped (50, 50) gives bounds from (45, 45) to
        // (55, 55).
        Point center = transform.Map(_position);
        double radius = _size / 2;
        Rect bounds = new(center.X - radius, center.Y - radius, _size, _size);
        if (!IsVisibleIn(bounds, clip, StrokeThickness / 2 + 1))
        {
            return;
        }

        switch (_style)
        {
            case ImageBoxMarkerStyle.Plus:
                if (pen is not null)
                {
                    context.DrawLine(pen, new Point(bounds.Left, center.Y), new Point(bounds.Right, center.Y));
                    context.DrawLine(pen, new Point(center.X, bounds.Top), new Point(center.X, bounds.Bottom));
                }
                break;
            case ImageBoxMarkerStyle.Cross:
                if (pen is not null)
                {
                    context.DrawLine(pen, bounds.TopLeft, bounds.BottomRight);
                    context.DrawLine(pen, bounds.TopRight, bounds.BottomLeft);
                }
                break;
            case ImageBoxMarkerStyle.Circle:
                context.DrawEllipse(fill, pen, center, radius, radius);
                break;
            case ImageBoxMarkerStyle.Square:
                context.DrawRectangle(fill, pen, bounds, 0, 0);
                break;
        }
    }
}

/// <summary>
/// Draws text anchored at a point in image coordinate space.
/// </summary>
public sealed class ImageBoxTextOverlay : ImageBoxOverlay
{
    private Point _position;
    private string _text = string.Empty;
    private double _fontSize = 12;
    private IBrush? _foreground = Brushes.White;
    private IBrush? _background;
    private double _padding = 2;
    private ImageBoxTextAnchor _anchor;
    private FontFamily? _fontFamily;
    private FontWeight _fontWeight = FontWeight.Normal;

    public ImageBoxTextOverlay()
    {
    }

    public ImageBoxTextOverlay(Point position, string text, ImageBoxTextAnchor anchor = ImageBoxTextAnchor.TopLeft)
    {
        _position = position;
        _text = text ?? string.Empty;
        _anchor = anchor;
    }

    public Point Position
    {
        get => _position;
        set => SetProperty(ref _position, value);
    }

    public string Text
    {
        get => _text;
        set => SetProperty(ref _text, value ?? string.Empty);
    }

    public double FontSize
    {
        get => _fontSize;
        set => SetProperty(ref _fontSize, double.IsFinite(value) ? Math.Max(0, value) : 12);
    }

    public IBrush? Foreground
    {
        get => _foreground;
        set => SetProperty(ref _foreground, value);
    }

    public IBrush? Background
    {
        get => _background;
        set => SetProperty(ref _background, value);
    }

    public double Padding
    {
        get => _padding;
        set => SetProperty(ref _padding, double.IsFinite(value) ? Math.Max(0, value) : 2);
    }

    public ImageBoxTextAnchor Anchor
    {
        get => _anchor;
        set => SetProperty(ref _anchor, value);
    }

    public FontFamily? FontFamily
    {
        get => _fontFamily;
        set => SetProperty(ref _fontFamily, value);
    }

    public FontWeight FontWeight
    {
        get => _fontWeight;
        set => SetProperty(ref _fontWeight, value);
    }

    /// <summary>
    /// Cached text layout, built on the first render after a change to anything that shapes the
    /// glyphs.
    /// </summary>
    private FormattedText? _formattedText;

    private protected override void OnPropertyValueChanged(string propertyName)
    {
        // Position, anchor, background and padding only move or frame the text, so changes to them
        // keep the cached layout. Every other property forces a rebuild, including Foreground,
        // which is built into the layout.
        if (propertyName is not nameof(Position) and not nameof(Anchor) and not nameof(Background)
            and not nameof(Padding))
        {
            _formattedText = null;
        }
    }

    /// <summary>
    /// Gives the fractions of the text's width and height to shift left and up from the anchor
    /// point. TopLeft and any other value use (0, 0).
    /// </summary>
    private static (double X, double Y) GetAnchorFraction(ImageBoxTextAnchor anchor) => anchor switch
    {
        ImageBoxTextAnchor.Top => (0.5, 0),
        ImageBoxTextAnchor.TopRight => (1, 0),
        ImageBoxTextAnchor.Left => (0, 0.5),
        ImageBoxTextAnchor.Center => (0.5, 0.5),
        ImageBoxTextAnchor.Right => (1, 0.5),
        ImageBoxTextAnchor.BottomLeft => (0, 1),
        ImageBoxTextAnchor.Bottom => (0.5, 1),
        ImageBoxTextAnchor.BottomRight => (1, 1),
        _ => (0, 0)
    };

    internal override void Render(DrawingContext context, in OverlayTransform transform, Rect clip)
    {
        if (_text.Length == 0 || _fontSize <= 0 || (_foreground is null && _background is null))
        {
            return;
        }

        _formattedText ??= new FormattedText(_text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new Typeface(_fontFamily ?? FontFamily.Default, FontStyle.Normal, _fontWeight, FontStretch.Normal),
            _fontSize, _foreground);
        var formattedText = _formattedText;

        Point anchorPosition = transform.Map(_position);
        (double xFraction, double yFraction) = GetAnchorFraction(_anchor);
        // For BottomRight, text 40 by 16 anchored at mapped (100, 100) starts at (100 - 40, 100 -
        // 16) = (60, 84). Only the position goes through the transform, so the font size stays
        // constant on screen.
        double width = formattedText.Width;
        double height = formattedText.Height;

        // Round to whole units so the text renders crisp.
        Point origin = new(Math.Round(anchorPosition.X - width * xFraction),
            Math.Round(anchorPosition.Y - height * yFraction));
        Rect bounds = new(origin, new Size(width, height));
        // Padding enlarges only the background box. Text without a background is tested against
        // the clip by its glyph box alone.
        if (_background is not null)
        {
            bounds = bounds.Inflate(_padding);
        }

        if (!bounds.Intersects(clip))
        {
            return;
        }

        if (_background is not null)
        {
            context.DrawRectangle(_background, null, bounds, 0, 0);
        }

        // With only a background brush, the box is drawn but no glyphs.
        if (_foreground is not null)
        {
            context.DrawText(formattedText, origin);
        }
    }
}
