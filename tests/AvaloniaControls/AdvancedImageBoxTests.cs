/*
 * Headless Avalonia checks for the image box control and its helpers. The rendering checks build
 * small solid bitmaps, show the box in a 100 by 100 window and capture the rendered frame. Each
 * expected pixel then follows from the zoom, offset, overlay or tint arithmetic. Other checks call
 * the reduced-image cache, BitmapDownscaler and OverlayTransform directly. The second class covers
 * the overlay collection: one owner per overlay, one Reset per range call, what is left after a
 * bad item, and clamping of overlay values.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.VisualTree;
using UVtools.AvaloniaControls;

namespace UVtools.Tests.AvaloniaControls;

public class AdvancedImageBoxTests
{
    /// <summary>
    /// The blue background makes any pixel the image does not cover read as (0, 0, 255, 255), so
    /// the image's edge can be told apart from its black or white content.
    /// </summary>
    private static (Window Window, AdvancedImageBox Box) Show(AdvancedImageBox box)
    {
        var window = new Window { Width = 100, Height = 100, Background = Brushes.Blue, Content = box };
        window.Show();
        return (window, box);
    }

    [AvaloniaFact]
    public void Zoomed_out_image_is_drawn_through_its_reduced_copy()
    {
        // Left half white, right half black: at 1/4 the 64 px image covers 16 px.
        var image = TestApp.CreateBitmap(64, 64, (x, _) => x < 32 ? 0xFFFFFFFF : 0xFF000000);
        var (window, box) = Show(new AdvancedImageBox { Image = image, Zoom = 0.25 });
        // Zoom 0.25 is two halvings, so the box asks for reduce level 2: 64 px, then 32, then 16.
        Assert.Equal(2, box.ReduceLevel);

        var frame = window.CaptureRenderedFrame()!;
        // Columns 0 to 7 of the 16 px copy come from the white half and 8 to 15 from the black
        // half, so (4, 4) is white and (12, 4) is black. (40, 40) lies past the image and shows
        // the blue window.
        Assert.Equal((255, 255, 255, 255), TestApp.GetPixel(frame, 4, 4));
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(frame, 12, 4));
        Assert.Equal((0, 0, 255, 255), TestApp.GetPixel(frame, 40, 40));

        var reduced = BitmapDownscaler.Reduce(image, 2, null);
        Assert.Equal(new PixelSize(16, 16), reduced.PixelSize);
        // Passing the earlier result as the third argument returns that very bitmap, so the
        // caller's target is reused.
        Assert.Same(reduced, BitmapDownscaler.Reduce(image, 2, reduced));
        // Column 15 is the last of the copy and comes from the black right half.
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(reduced, 15, 0));
    }

    [AvaloniaFact]
    public void Reduced_image_cache_reuses_until_the_version_changes()
    {
        var image = TestApp.CreateBitmap(8, 8, (_, _) => 0xFFFFFFFF);
        using var cache = new ReducedImageCache();
        // The arguments are the image, the reduce level and a version; the same level and version
        // return the cached bitmap.
        var first = cache.GetBitmap(image, 1, 0);
        Assert.Same(first, cache.GetBitmap(image, 1, 0));
        // A new version redraws into the old bitmap of the same level.
        Assert.Same(first, cache.GetBitmap(image, 1, 1));
        Assert.NotSame(first, cache.GetBitmap(image, 2, 1));

        // A 5 by 3 layer with one bright pixel at index 4, the end of row 0.
        var layer = new GrayscaleImage(5, 3);
        layer.Pixels[4] = 200;
        // Level 0 yields null rather than a copy.
        Assert.Null(cache.GetGrayscale(layer, 0));
        var gray = cache.GetGrayscale(layer, 1);
        // Halving rounds up: 5 by 3 becomes 3 by 2, so the odd last column and row still get a
        // pixel.
        Assert.Equal((3, 2), (gray.Width, gray.Height));
        // Source column 4 lands in reduced column 4 / 2 = 2 of row 0, and its value 200 comes
        // through.
        Assert.Equal(200, gray.Pixels[2]);
        Assert.Same(gray, cache.GetGrayscale(layer, 1));
        layer.Pixels[0] = 50;
        // Invalidate follows the edit, and the next read then shows the new 50 in pixel 0.
        layer.Invalidate();
        Assert.Equal(50, cache.GetGrayscale(layer, 1).Pixels[0]);
    }

    [AvaloniaFact]
    public void Overlay_is_drawn_where_the_transform_maps_it()
    {
        // A 40 px black image at zoom 2 with an offset, then two rectangles given in image
        // coordinates.
        var box = new AdvancedImageBox { Image = TestApp.CreateBitmap(40, 40, (_, _) => 0xFF000000), Zoom = 2, Offset = new Point(5, 5) };
        box.Overlays.Add(new ImageBoxRectangleOverlay(new Rect(10, 10, 10, 10)) { Fill = Brushes.Red });
        box.Overlays.Add(new ImageBoxRectangleOverlay(new Rect(0, 0, 5, 5)) { Fill = Brushes.Lime, IsVisible = false });
        var (window, _) = Show(box);

        var frame = window.CaptureRenderedFrame()!;
        // (35, 35) falls where the transform puts the red rectangle, while (22, 22) lies outside
        // it on black image. (8, 8) stays black because the lime overlay is hidden.
        Assert.Equal((255, 0, 0, 255), TestApp.GetPixel(frame, 35, 35));
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(frame, 22, 22));
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(frame, 8, 8));
    }

    [AvaloniaFact]
    public void Composite_layer_is_tinted_and_faded()
    {
        var layer = new GrayscaleImage(20, 20);
        Array.Fill(layer.Pixels, (byte)255, 0, 200); // the upper 10 rows
        var box = new AdvancedImageBox
        {
            Image = TestApp.CreateBitmap(20, 20, (_, _) => 0xFF000000),
            CompositeLayer = layer,
            CompositeTint = Colors.Red,
            CompositeOpacity = 0.5
        };
        var (window, _) = Show(box);

        var frame = window.CaptureRenderedFrame()!;
        // In the bright rows, full luminance at opacity 0.5 puts red at about 255 × 0.5 ≈ 128 over
        // black. The range allows for blending rounding.
        var pixel = TestApp.GetPixel(frame, 5, 5);
        Assert.InRange(pixel.R, 120, 135);
        Assert.Equal((0, 0), (pixel.G, pixel.B));
        // The lower rows are 0 in the layer, so with alpha from luminance they are transparent and
        // the black image shows.
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(frame, 5, 15));

        // Without alpha from luminance the dark part is opaque and darkens the tint to black.
        box.CompositeAlphaFromLuminance = false;
        box.CompositeOpacity = 1;
        frame = window.CaptureRenderedFrame()!;
        Assert.Equal((255, 0, 0, 255), TestApp.GetPixel(frame, 5, 5));
        Assert.Equal((0, 0, 0, 255), TestApp.GetPixel(frame, 5, 15));
    }

    [AvaloniaFact]
    public void Scroll_group_box_scrolls_its_content()
    {
        var group = new ScrollGroupBox { Header = "Group", Content = new Border { Height = 500, Width = 50 } };
        var window = new Window { Width = 100, Height = 150, Content = group };
        window.Show();

        // Single fails if the template has no part of that name or more than one.
        var viewer = group.GetVisualDescendants().OfType<ScrollViewer>().Single(v => v.Name == "PART_ContentScrollViewer");
        Assert.True(viewer.Extent.Height > viewer.Viewport.Height);
        // The 500 px content overflows the 150 px window, so an offset of 100 holds.
        viewer.Offset = new Vector(0, 100);
        Assert.Equal(100, viewer.Offset.Y);
    }

    /// <summary>
    /// For pixel (1, 2) in a 10 by 30 image: Rotate90 gives (30 − 2, 1) = (28, 1), Rotate180 gives
    /// (10 − 1, 30 − 2) = (9, 28) and Rotate270 gives (2, 10 − 1) = (2, 9). Each flip mirrors one
    /// axis the same way.
    /// </summary>
    [Theory]
    [InlineData(AdvancedImageBox.ViewOrientation.Normal, 1, 2)]
    [InlineData(AdvancedImageBox.ViewOrientation.Rotate90, 28, 1)]
    [InlineData(AdvancedImageBox.ViewOrientation.Rotate180, 9, 28)]
    [InlineData(AdvancedImageBox.ViewOrientation.Rotate270, 2, 9)]
    [InlineData(AdvancedImageBox.ViewOrientation.FlipHorizontal, 9, 2)]
    [InlineData(AdvancedImageBox.ViewOrientation.FlipVertical, 1, 28)]
    public void Map_turns_then_scales_and_moves(AdvancedImageBox.ViewOrientation orientation, double x, double y)
    {
        // Image 10 x 30, pixel (1, 2), scale 1, origin 0.
        var transform = new OverlayTransform(orientation, new Size(10, 30), default, 1, 1);
        Assert.Equal(new Point(x, y), transform.Map(new Point(1, 2)));

        // The turned point is scaled per axis and then moved: Rotate90 gives (100 + 2 × 28, 50 + 3
        // × 1) = (156, 53).
        var scaled = new OverlayTransform(orientation, new Size(10, 30), new Point(100, 50), 2, 3);
        Assert.Equal(new Point(100 + 2 * x, 50 + 3 * y), scaled.Map(new Point(1, 2)));
        // A mapped rectangle keeps positive width and height in every orientation, even where the
        // turn reverses its corners.
        var rect = scaled.Map(new Rect(1, 2, 4, 5));
        Assert.True(rect.Width > 0 && rect.Height > 0);
    }
}

public class ImageBoxOverlayCollectionTests
{
    /// <summary>
    /// Records the action of each CollectionChanged event so the counts and kinds can be compared.
    /// </summary>
    private static (AdvancedImageBox Box, List<NotifyCollectionChangedAction> Events) CreateBox()
    {
        var box = new AdvancedImageBox();
        var events = new List<NotifyCollectionChangedAction>();
        box.Overlays.CollectionChanged += (_, e) => events.Add(e.Action);
        return (box, events);
    }

    [AvaloniaFact]
    public void An_overlay_belongs_to_one_box_once()
    {
        var (box, _) = CreateBox();
        var other = new AdvancedImageBox();
        var line = new ImageBoxLineOverlay();
        box.Overlays.Add(line);

        // An owned overlay is refused by its own box and by any other box.
        Assert.Throws<InvalidOperationException>(() => box.Overlays.Add(line));
        Assert.Throws<InvalidOperationException>(() => other.Overlays.Add(line));
        box.Overlays.Remove(line);
        // After Remove frees it, the other box accepts it.
        other.Overlays.Add(line);
        Assert.Single(other.Overlays);

        var rectangle = new ImageBoxRectangleOverlay();
        other.Overlays.Add(rectangle);
        // Setting an index to an overlay already in the collection throws and leaves the old item
        // in place.
        Assert.Throws<InvalidOperationException>(() => other.Overlays[0] = rectangle);
        Assert.Same(line, other.Overlays[0]);
    }

    [AvaloniaFact]
    public void Range_changes_raise_one_reset()
    {
        var (box, events) = CreateBox();
        box.Overlays.AddRange([new ImageBoxLineOverlay(), new ImageBoxLineOverlay()]);
        box.Overlays.ReplaceAll(box.Overlays.Take(1)); // a lazy subset of its own overlays
        Assert.Single(box.Overlays);
        box.Overlays.ReplaceAll([new ImageBoxMarkerOverlay()]);
        box.Overlays.ReplaceAll([]);
        box.Overlays.ReplaceAll([]);
        // Five range calls give four Resets. The second ReplaceAll([]) finds the collection
        // already empty and raises nothing.
        Assert.Equal(Enumerable.Repeat(NotifyCollectionChangedAction.Reset, 4), events);
        // The collection itself, unlike a lazy query over it, is refused by both range methods.
        Assert.Throws<ArgumentException>(() => box.Overlays.AddRange(box.Overlays));
        Assert.Throws<ArgumentException>(() => box.Overlays.ReplaceAll(box.Overlays));
    }

    [AvaloniaFact]
    public void A_bad_item_keeps_the_ones_before_on_add_and_empties_on_replace()
    {
        var (box, events) = CreateBox();
        var taken = new ImageBoxLineOverlay();
        new AdvancedImageBox().Overlays.Add(taken);

        var first = new ImageBoxLineOverlay();
        // AddRange keeps the items added before the owned one, so first stays and one Reset is
        // raised.
        Assert.Throws<InvalidOperationException>(() => box.Overlays.AddRange([first, taken]));
        Assert.Equal([first], box.Overlays);
        Assert.Single(events);

        // ReplaceAll ends empty after the failure and still raises a Reset, the second event.
        Assert.Throws<InvalidOperationException>(() => box.Overlays.ReplaceAll([new ImageBoxLineOverlay(), taken]));
        Assert.Empty(box.Overlays);
        Assert.Equal(2, events.Count);
        box.Overlays.Add(first); // detached by the failed replace
    }

    [Fact]
    public void Overlay_values_are_clamped()
    {
        // NaN opacity becomes 1, and a negative thickness or radius becomes 0.
        var ellipse = new ImageBoxEllipseOverlay(default, -3) { Opacity = double.NaN, StrokeThickness = -1 };
        Assert.Equal((1, 0, 0, 0), (ellipse.Opacity, ellipse.StrokeThickness, ellipse.RadiusX, ellipse.RadiusY));
        ellipse.Opacity = 1.7;
        // Opacity 1.7 clamps to 1, infinite thickness becomes 1 and a NaN radius 0.
        ellipse.StrokeThickness = double.PositiveInfinity;
        ellipse.RadiusX = double.NaN;
        Assert.Equal((1, 1, 0), (ellipse.Opacity, ellipse.StrokeThickness, ellipse.RadiusX));
        ellipse.Opacity = -0.2;
        Assert.Equal(0, ellipse.Opacity);

        var changed = new List<string?>();
        // NaN font size becomes 12, negative padding 0 and a null text "".
        var text = new ImageBoxTextOverlay { FontSize = double.NaN, Padding = -4, Text = null! };
        text.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        // Padding is already 0 after clamping, so this set raises no PropertyChanged.
        text.Padding = 0;
        Assert.Equal((12, 0, ""), (text.FontSize, text.Padding, text.Text));
        Assert.Empty(changed);
        // A NaN marker size falls back to 10.
        Assert.Equal(10, new ImageBoxMarkerOverlay(default, size: double.NaN).Size);
    }
}
