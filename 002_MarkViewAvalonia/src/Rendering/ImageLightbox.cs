/*
 * Shows one image in an overlay panel that the user can zoom and pan with the toolbar buttons, the
 * keyboard, the mouse wheel, a drag, a pinch or a touchpad magnify. Every zoom input goes through
 * ZoomBy and every pan input through PanBy. Both only update the shared _zoom and _pan fields and
 * invalidate arrange. ArrangeOverride then recomputes the view rectangle, refits or re-clamps the
 * zoom, clamps the pan and places the image and its backing. Close and save are raised as events
 * rather than acted on. While attached, the panel copies later source and background changes from
 * the original picture.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Input.GestureRecognizers;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.VisualTree;

// A viewer for an image: a backing tinted with the image's own background (as seen through the
// image's transparent areas), the image at the zoom and pan set by the user, and a toolbar (zoom in/out, a
// readout of the zoom, fit, and optionally save) beside a close button. Escape, a press outside the toolbar and the
// close button are all left to the consumer, which dismisses the overlay.
namespace MarkView.Avalonia.Rendering;

internal sealed class ImageLightbox : Panel
{
    /// <summary>
    /// Any kind other than ZoomIn, ZoomOut and Save, which in practice is Fit, draws the
    /// corner-bracket glyph in ZoomGlyph.GetStrokes.
    /// </summary>
    internal enum ZoomGlyphKind
    {
        ZoomIn,
        ZoomOut,
        Fit,
        Save,
    }

    /// <summary>
    /// Fitting may enlarge an image at most twice its natural size, and only when enlarge-to-fit is
    /// set on the picture; otherwise fitting never enlarges past 1.
    /// </summary>
    internal const double MaxFitEnlargement = 2;
    /// <summary>
    /// MaxZoom is this factor times the larger of the fit zoom and 1.
    /// </summary>
    internal const double MaxZoomFactor = 8;
    /// <summary>
    /// ZoomOut uses the reciprocal (0.8), so one step in and one step out return to the same zoom
    /// unless a clamp intervened.
    /// </summary>
    internal const double ZoomStep = 1.25;
    /// <summary>
    /// Raised to the power of the wheel delta: a delta of 1 multiplies the zoom by 1.2, and -1
    /// divides it by 1.2.
    /// </summary>
    internal const double WheelZoomStep = 1.2;
    /// <summary>
    /// Distance in device-independent pixels a pressed pointer must travel before the press counts
    /// as a drag instead of a click.
    /// </summary>
    internal const double DragThreshold = 4;
    /// <summary>
    /// Arrow keys pan by this fraction of the view: a view of 800x600 pans 80 horizontally or 60
    /// vertically per key.
    /// </summary>
    internal const double KeyPanFraction = 0.1;

    /// <summary>
    /// Translucent black backdrop, used unless a style sets Background.
    /// </summary>
    private static readonly IBrush DefaultBackdrop = new ImmutableSolidColorBrush(Color.FromArgb(0xCC, 0, 0, 0));

    private readonly Image _picture;
    private readonly bool _enlargeToFit;
    /// <summary>
    /// Offset of the image centre from the view centre, in panel coordinates.
    /// </summary>
    private Vector _pan;
    /// <summary>
    /// Arranged area minus the image margin. It stays empty until the first arrange, so FitZoom is
    /// 0 and zoom requests before then are ignored.
    /// </summary>
    private Rect _view;
    /// <summary>
    /// Only the pointer that started the current press is tracked; other pointers are ignored until
    /// EndPress clears this.
    /// </summary>
    private IPointer? _pressPointer;
    private Point _pressPosition;
    private Point _lastPosition;
    private bool _dragging;
    /// <summary>
    /// Cumulative scale of the last pinch event, or null between gestures so that each new gesture
    /// starts from 1.
    /// </summary>
    private double? _pinchScale;

    /// <summary>
    /// Focusable so the panel receives keys, clipped so a zoomed image never draws outside it, and
    /// tab navigation Once so Tab handling stays with GetNextTabStop.
    /// </summary>
    static ImageLightbox()
    {
        BackgroundProperty.OverrideDefaultValue<ImageLightbox>(DefaultBackdrop);
        FocusableProperty.OverrideDefaultValue<ImageLightbox>(true);
        ClipToBoundsProperty.OverrideDefaultValue<ImageLightbox>(true);

        KeyboardNavigation.TabNavigationProperty.OverrideDefaultValue<ImageLightbox>(KeyboardNavigationMode.Once);
    }

    public ImageLightbox(Image picture, IInputElement returnFocus, ThemeLookup? themes = null)
    {
        themes ??= ThemeLookup.ForApplication();
        _picture = picture;
        _enlargeToFit = ImageZoom.GetEnlargeToFit(picture);
        ReturnFocus = returnFocus;

        Classes.Add("markdown-image-lightbox");
        AutomationRoles.Set(this, AutomationControlType.Image);
        var pictureName = AutomationProperties.GetName(picture);
        if (pictureName is not null &&
            pictureName.Length > 0)
        {
            AutomationProperties.SetName(this, pictureName);
        }

        // The image is arranged at exactly its natural size times the zoom, so Fill scales it to
        // that size. Hit testing is off so that presses land on the panel.
        Image = new Image { Source = picture.Source, Stretch = Stretch.Fill, IsHitTestVisible = false };
        Image.Classes.Add("markdown-image-lightbox-image");

        // The backing is arranged to the image bounds and shows the picture's background through
        // transparent pixels.
        Backing = new Border { Background = ImageZoom.GetBackground(picture), IsHitTestVisible = false };
        Backing.Classes.Add("markdown-image-lightbox-backing");
        Backing.Theme = themes.Get("MarkdownImageLightboxBackingTheme");

        CloseButton = CreateButton(
            new CloseGlyph(),
            "markdown-image-lightbox-close",
            () => CloseRequested?.Invoke());
        CloseButton.HorizontalAlignment = HorizontalAlignment.Right;
        CloseButton.VerticalAlignment = VerticalAlignment.Top;

        ZoomOutButton = CreateButton(new ZoomGlyph(ZoomGlyphKind.ZoomOut), "markdown-image-lightbox-zoom-out", ZoomOut);
        ZoomInButton = CreateButton(new ZoomGlyph(ZoomGlyphKind.ZoomIn), "markdown-image-lightbox-zoom-in", ZoomIn);
        FitButton = CreateButton(new ZoomGlyph(ZoomGlyphKind.Fit), "markdown-image-lightbox-zoom-fit", ZoomToFit);
        foreach (var button in new[] { ZoomOutButton, ZoomInButton, FitButton })
        {
            button.Classes.Add("markdown-image-lightbox-zoom");
        }

        SaveButton = CreateButton(
            new ZoomGlyph(ZoomGlyphKind.Save),
            "markdown-image-lightbox-save",
            () => SaveRequested?.Invoke());
        SaveButton.Classes.Add("markdown-image-lightbox-zoom");

        ZoomLevel = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center };
        ZoomLevel.Classes.Add("markdown-image-lightbox-zoom-level");
        ZoomLevel.Theme = themes.Get("MarkdownImageLightboxZoomLevelTheme");

        Toolbar = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Children =
                {
                    ZoomOutButton,
                    ZoomLevel,
                    ZoomInButton,
                    FitButton,
                    SaveButton,
                },
            },
        };
        Toolbar.Classes.Add("markdown-image-lightbox-toolbar");
        Toolbar.Theme = themes.Get("MarkdownImageLightboxToolbarTheme");

        // Child order is the z-order: the backing is drawn under the image, and both buttons sit
        // above them.
        Children.Add(Backing);
        Children.Add(Image);
        Children.Add(CloseButton);
        Children.Add(Toolbar);

        // The recognizer raises the pinch events; ending a pinch clears the stored scale.
        GestureRecognizers.Add(new PinchGestureRecognizer());
        AddHandler(PinchEvent, OnPinch);
        AddHandler(
            PinchEndedEvent,
            (_, _) => _pinchScale = null);
        AddHandler(PointerTouchPadGestureMagnifyEvent, OnMagnify);

        AttachedToVisualTree += OnAttached;
        DetachedFromVisualTree += OnDetached;
        KeyDown += OnKeyDown;
        PointerPressed += OnPointerPressed;
        PointerMoved += OnPointerMoved;
        PointerReleased += OnPointerReleased;
        PointerCaptureLost += OnPointerCaptureLost;
        PointerWheelChanged += OnPointerWheelChanged;
    }

    public event Action? CloseRequested;
    public event Action? SaveRequested;

    public Image Picture => _picture;
    public IInputElement ReturnFocus { get; }
    public Image Image { get; }
    public Border Backing { get; }
    public Button CloseButton { get; }
    public Border Toolbar { get; }
    public Button ZoomOutButton { get; }
    public Button ZoomInButton { get; }
    public Button FitButton { get; }
    public Button SaveButton { get; }
    public TextBlock ZoomLevel { get; }
    public double Zoom => _zoom;
    public bool IsFitted => _isFitted;

    /// <summary>
    /// Starts fitted, so the first arrange computes the fit zoom and centres the image.
    /// </summary>
    private bool _isFitted = true;
    private double _zoom = 1;

    /// <summary>
    /// Zero size when there is no source, which makes FitZoom return 0.
    /// </summary>
    private Size NaturalSize => Image.Source?.Size ?? default;

    /// <summary>
    /// Largest zoom at which the whole image fits the view, capped by the enlargement limit.
    /// Example: a view of 800x600 and an image of 1600x900 give min(0.5, 0.667) = 0.5.
    /// </summary>
    private double FitZoom
    {
        get
        {
            var natural = NaturalSize;
            if (natural.Width <= 0 || natural.Height <= 0)
            {
                return 0;
            }

            return Math.Min(Math.Min(_view.Width / natural.Width, _view.Height / natural.Height),
                _enlargeToFit ? MaxFitEnlargement : 1);
        }
    }

    /// <summary>
    /// You can zoom out to the fit zoom or to 100%, whichever is smaller. With a fit of 0.5 the
    /// minimum is 0.5; with a fit of 2 it is 1.
    /// </summary>
    private double MinZoom => Math.Min(FitZoom, 1);

    /// <summary>
    /// Example: a fit of 0.5 allows up to 8x, and a fit of 2 allows up to 16x.
    /// </summary>
    private double MaxZoom => Math.Max(FitZoom, 1) * MaxZoomFactor;

    /// <summary>
    /// Tab cycles through a ring of the panel itself plus every button that is focusable, visible
    /// and enabled. An element not in the ring counts as the panel. With three usable buttons
    /// (count 4), going forward from index 3 wraps to 0, the panel.
    /// </summary>
    internal IInputElement GetNextTabStop(IInputElement current, bool forward)
    {
        var focusable = new List<IInputElement> { this };
        foreach (var button in new[] { CloseButton, ZoomOutButton, ZoomInButton, FitButton, SaveButton })
        {
            if (button is { Focusable: true, IsEffectivelyVisible: true, IsEffectivelyEnabled: true })
            {
                focusable.Add(button);
            }
        }

        int index = Math.Max(0, focusable.IndexOf(current));
        int count = focusable.Count;
        return focusable[forward ? (index + 1) % count : (index + count - 1) % count];
    }

    /// <summary>
    /// Button and key zoom is centred on the view.
    /// </summary>
    public void ZoomIn() => ZoomBy(ZoomStep, _view.Center);

    public void ZoomOut() => ZoomBy(1 / ZoomStep, _view.Center);

    /// <summary>
    /// Only clears the pan and sets the flag; ArrangeOverride computes the fitted zoom.
    /// </summary>
    public void ZoomToFit()
    {
        _isFitted = true;
        _pan = default;
        InvalidateArrange();
    }

    /// <summary>
    /// Scales the zoom by factor while keeping the point under origin fixed on screen. It does
    /// nothing before a view or image size exists.
    /// </summary>
    public void ZoomBy(double factor, Point origin)
    {
        var fit = FitZoom;
        if (fit <= 0)
        {
            return;
        }

        // Snaps a result within rounding error of the fit zoom to exactly the fit zoom, so
        // repeated steps can return the view to the fitted state.
        var newZoom = Math.Clamp(_zoom * factor, MinZoom, MaxZoom);
        if (Math.Abs(newZoom - fit) < fit * 1e-9)
        {
            newZoom = fit;
        }

        // Example: view centre (400,300), pan 0, origin (500,300), zoom going from 1 to 2. The
        // image centre moves to 500 + (-100 x 2) = 300, so the pan becomes (-100,0) and the point
        // that was 100 to the right of centre stays at 500. The pan is clamped at arrange.
        var center = _view.Center + _pan;
        _pan = (Vector)(origin + ((center - origin) * (newZoom / _zoom)) - _view.Center);
        _zoom = newZoom;
        _isFitted = newZoom == fit;
        InvalidateArrange();
    }

    /// <summary>
    /// Positive deltas move the image right or down.
    /// </summary>
    public void PanBy(Vector delta)
    {
        _pan += delta;
        ClampPan();
        InvalidateArrange();
    }

    /// <summary>
    /// Keeps the image edges from moving inside the view edges. On an axis where the image is
    /// smaller than the view, the pan is 0 and the image stays centred. Example: an image 1000 wide
    /// in a view 800 wide allows X between -100 and 100.
    /// </summary>
    private void ClampPan()
    {
        var image = NaturalSize * _zoom;
        var maxX = Math.Max(0, (image.Width - _view.Width) / 2);
        var maxY = Math.Max(0, (image.Height - _view.Height) / 2);
        _pan = new Vector(Math.Clamp(_pan.X, -maxX, maxX), Math.Clamp(_pan.Y, -maxY, maxY));
    }

    /// <summary>
    /// Marks Click handled so that the routed event goes no further up the tree after the action
    /// runs.
    /// </summary>
    private Button CreateButton(Control glyph, string className, Action action)
    {
        var button = new Button { Content = glyph };
        button.Classes.Add(className);
        button.Click += (_, e) =>
        {
            action();
            e.Handled = true;
        };
        return button;
    }

    /// <summary>
    /// Measures the children so they can be arranged, but asks for no size; the panel takes
    /// whatever size its parent arranges.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        base.MeasureOverride(availableSize);
        return default;
    }

    /// <summary>
    /// Order matters here: the view is set first, then the zoom is refitted or re-clamped because
    /// FitZoom depends on the view, then the pan is clamped against the new zoom, and only then is
    /// the image placed.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
        _view = new Rect(finalSize).Deflate(Image.Margin);
        if (FitZoom > 0)
        {
            if (_isFitted)
            {
                _zoom = FitZoom;
                _pan = default;
            }
            else
            {
                _zoom = Math.Clamp(_zoom, MinZoom, MaxZoom);
            }

            ClampPan();
            var image = NaturalSize * _zoom;
            var center = _view.Center + _pan;
            var bounds = new Rect(center.X - (image.Width / 2), center.Y - (image.Height / 2), image.Width, image.Height);
            // The rectangle is inflated by the margin because arranging an element includes its
            // margin; Image.Bounds then excludes the margin, so the backing matches the drawn
            // image.
            Image.Arrange(bounds.Inflate(Image.Margin));
            Backing.Arrange(Image.Bounds);
        }
        else
        {
            // With no usable size, the image fills the panel and the backing gets an empty
            // rectangle.
            Image.Arrange(new Rect(finalSize));
            Backing.Arrange(default);
        }

        // Both are given the full area; their alignments place the close button top-right and the
        // toolbar bottom-centre.
        CloseButton.Arrange(new Rect(finalSize));
        Toolbar.Arrange(new Rect(finalSize));
        // Example: a zoom of 0.5 shows "50%".
        ZoomLevel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0:0}%", _zoom * 100);
        return finalSize;
    }

    /// <summary>
    /// Re-copies the source and background in case they changed while detached. The subscription is
    /// removed on detach so the picture holds no handler into a detached overlay.
    /// </summary>
    private void OnAttached(object? sender, VisualTreeAttachmentEventArgs e)
    {
        Image.Source = _picture.Source;
        Backing.Background = ImageZoom.GetBackground(_picture);
        _picture.PropertyChanged += OnPicturePropertyChanged;
    }

    private void OnDetached(object? sender, VisualTreeAttachmentEventArgs e) =>
        _picture.PropertyChanged -= OnPicturePropertyChanged;

    private void OnPicturePropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (e.Property == ImageZoom.BackgroundProperty)
        {
            Backing.Background = ImageZoom.GetBackground(_picture);
        }
        // A null source is not copied, so the overlay keeps the last image.
        if (e.Property == Image.SourceProperty && _picture.Source is { } source)
        {
            Image.Source = source;
            InvalidateArrange();
        }
    }

    /// <summary>
    /// Left and Up pan by positive steps, so the image moves right or down and shows more of its
    /// left or top side.
    /// </summary>
    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // The save chord, handled here rather than as a TopLevel accelerator so it works wherever the focus is —
        // including a toolbar button, where a button's own keydown would take Enter or Space and shadow an accelerator.
        if (e.Key == Key.S &&
            e.KeyModifiers == CommandModifiers &&
            SaveButton.IsVisible)
        {
            SaveRequested?.Invoke();
            e.Handled = true;
            return;
        }

        var step = new Vector(_view.Width, _view.Height) * KeyPanFraction;
        switch (e.Key)
        {
            case Key.Escape:
                CloseRequested?.Invoke();
                break;
            case Key.Add:
            case Key.OemPlus:
                ZoomIn();
                break;
            case Key.Subtract:
            case Key.OemMinus:
                ZoomOut();
                break;
            case Key.D0:
            case Key.NumPad0:
                ZoomToFit();
                break;
            case Key.Left:
                PanBy(new Vector(step.X, 0));
                break;
            case Key.Right:
                PanBy(new Vector(-step.X, 0));
                break;
            case Key.Up:
                PanBy(new Vector(0, step.Y));
                break;
            case Key.Down:
                PanBy(new Vector(0, -step.Y));
                break;
            // Other keys, such as Tab, are left unhandled and keep routing.
            default:
                return;
        }

        e.Handled = true;
    }

    /// <summary>
    /// The platform's command modifier, with Control used when no platform settings are available.
    /// </summary>
    private KeyModifiers CommandModifiers =>
        Application.Current?.PlatformSettings?.HotkeyConfiguration.CommandModifiers ?? KeyModifiers.Control;

    /// <summary>
    /// Only a left-button press starts tracking, and only when no other pointer is already tracked.
    /// </summary>
    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (_pressPointer is not null ||
            !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            return;
        }

        _pressPointer = e.Pointer;
        _pressPosition = _lastPosition = e.GetPosition(this);
        _dragging = false;
    }

    /// <summary>
    /// Until the pointer has travelled DragThreshold from the press, the movement is ignored: 3
    /// pixels leaves it a click. After that, each move pans by the step since the last move, so the
    /// image follows the pointer one to one.
    /// </summary>
    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        if (!ReferenceEquals(e.Pointer, _pressPointer))
        {
            return;
        }

        var position = e.GetPosition(this);
        if (!_dragging)
        {
            var travelled = position - _pressPosition;
            if (Math.Sqrt((travelled.X * travelled.X) + (travelled.Y * travelled.Y)) < DragThreshold)
            {
                return;
            }

            _dragging = true;
            Cursor = new Cursor(StandardCursorType.SizeAll);
        }

        PanBy(position - _lastPosition);
        _lastPosition = position;
        e.Handled = true;
    }

    /// <summary>
    /// The tracked press is cleared on every path. It closes the overlay only for a left-button
    /// click that did not turn into a drag, that was released inside the panel and that was not on
    /// the toolbar.
    /// </summary>
    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (!ReferenceEquals(e.Pointer, _pressPointer))
        {
            return;
        }

        var wasDragging = _dragging;
        EndPress();
        if (wasDragging ||
            e.InitialPressMouseButton != MouseButton.Left ||
            !new Rect(Bounds.Size).Contains(e.GetPosition(this)) ||
            IsOnToolbar(e.Source))
        {
            return;
        }

        CloseRequested?.Invoke();
        e.Handled = true;
    }

    /// <summary>
    /// A lost capture ends the press without closing the overlay.
    /// </summary>
    private void OnPointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
    {
        if (ReferenceEquals(e.Pointer, _pressPointer))
        {
            EndPress();
        }
    }

    private void EndPress()
    {
        _pressPointer = null;
        Cursor = null;
    }

    /// <summary>
    /// True for the toolbar and anything inside it.
    /// </summary>
    private bool IsOnToolbar(object? source) => source is Visual visual &&
        (ReferenceEquals(visual, Toolbar) || Toolbar.IsVisualAncestorOf(visual));

    /// <summary>
    /// Zooms about the pointer; a zero vertical delta gives a factor of 1.
    /// </summary>
    private void OnPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        ZoomBy(Math.Pow(WheelZoomStep, e.Delta.Y), e.GetPosition(this));
        e.Handled = true;
    }

    /// <summary>
    /// e.Scale is cumulative since the gesture began, so it is divided by the previous scale to get
    /// this step's factor. Scales of 1.1 and then 1.21 give factors of 1.1 and 1.1. The positive
    /// check prevents dividing by zero.
    /// </summary>
    private void OnPinch(object? sender, PinchEventArgs e)
    {
        var previous = _pinchScale ?? 1;
        _pinchScale = e.Scale;
        if (previous > 0)
        {
            ZoomBy(e.Scale / previous, e.ScaleOrigin);
        }

        e.Handled = true;
    }

    /// <summary>
    /// Delta.X is taken as a relative change: 0.1 zooms by 1.1 about the pointer.
    /// </summary>
    private void OnMagnify(object? sender, PointerDeltaEventArgs e)
    {
        ZoomBy(1 + e.Delta.X, e.GetPosition(this));
        e.Handled = true;
    }

    /// <summary>
    /// Draws line segments inside a square sized by the inherited font size. Strokes are given in
    /// 0..1 coordinates and scaled by At. A font size of 16 gives a 16-unit box and a pen 2 wide
    /// with round caps.
    /// </summary>
    internal abstract class StrokeGlyph : Control
    {
        internal abstract (Point From, Point To)[] GetStrokes();

        static StrokeGlyph()
        {
            // Redraws when the inherited foreground changes and re-measures when the font size
            // changes.
            AffectsRender<StrokeGlyph>(TextElement.ForegroundProperty);
            AffectsMeasure<StrokeGlyph>(TextElement.FontSizeProperty);
        }

        internal double BoxSize => Math.Round(GetValue(TextElement.FontSizeProperty));

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(BoxSize, BoxSize);
        }

        public override void Render(DrawingContext context)
        {
            var pen = new Pen(GetValue(TextElement.ForegroundProperty), thickness: BoxSize / 8, lineCap: PenLineCap.Round);
            foreach (var (from, to) in GetStrokes())
            {
                context.DrawLine(pen, from, to);
            }
        }

        private protected Point At(double x, double y) => new(BoxSize * x, BoxSize * y);
    }

    /// <summary>
    /// Two diagonals forming an X.
    /// </summary>
    internal sealed class CloseGlyph : StrokeGlyph
    {
        internal override (Point From, Point To)[] GetStrokes() =>
            [(At(0.2, 0.2), At(0.8, 0.8)), (At(0.8, 0.2), At(0.2, 0.8))];
    }

    /// <summary>
    /// A plus for zoom in, a minus for zoom out, and a downward arrow over an open tray for save.
    /// Any other kind draws four corner brackets.
    /// </summary>
    internal sealed class ZoomGlyph : StrokeGlyph
    {
        public ZoomGlyph(ZoomGlyphKind kind) => Kind = kind;

        internal ZoomGlyphKind Kind { get; }

        internal override (Point From, Point To)[] GetStrokes() => Kind switch
        {
            ZoomGlyphKind.ZoomIn => [(At(0.2, 0.5), At(0.8, 0.5)), (At(0.5, 0.2), At(0.5, 0.8))],
            ZoomGlyphKind.ZoomOut => [(At(0.2, 0.5), At(0.8, 0.5))],
            ZoomGlyphKind.Save =>
            [
                (At(0.5, 0.15), At(0.5, 0.6)), (At(0.3, 0.42), At(0.5, 0.62)), (At(0.7, 0.42), At(0.5, 0.62)),
                (At(0.15, 0.65), At(0.15, 0.85)), (At(0.15, 0.85), At(0.85, 0.85)), (At(0.85, 0.85), At(0.85, 0.65)),
            ],
            _ => [
                (At(0.15, 0.4), At(0.15, 0.15)), (At(0.15, 0.15), At(0.4, 0.15)), (At(0.6, 0.15), At(0.85, 0.15)),
                (At(0.85, 0.15), At(0.85, 0.4)), (At(0.85, 0.6), At(0.85, 0.85)), (At(0.85, 0.85), At(0.6, 0.85)),
                (At(0.4, 0.85), At(0.15, 0.85)), (At(0.15, 0.85), At(0.15, 0.6)),
            ],
        };
    }
}
