/*
 * Defers work until a control comes near the visible area. On attach it finds the clipping
 * ancestor to track and listens to that ancestor's effective viewport. On detach it stops
 * listening. The first change that places the control within one viewport height of the visible
 * region unsubscribes and runs the callback.
 */
namespace MarkView.Avalonia.Rendering;

public static class ViewportTracking
{
    /// Runs realize once element reaches near the current viewport.
    public static void RunWhenNearViewport(Control element, Action realize)
    {
        Layoutable? tracker = null;

        void Attached(object? sender, VisualTreeAttachmentEventArgs e)
        {
            tracker = TrackerOf(element);
            tracker.EffectiveViewportChanged += ViewportChanged;
        }

        void Detached(object? sender, VisualTreeAttachmentEventArgs e) => Detach();

        void ViewportChanged(object? sender, EffectiveViewportChangedEventArgs e)
        {
            if (element.TranslatePoint(default, tracker!) is not { } origin
                || !IsNearViewport(new Rect(origin, element.Bounds.Size), e.EffectiveViewport))
                return;

            Detach();
            element.AttachedToVisualTree -= Attached;
            realize();
        }

        void Detach()
        {
            if (tracker is null)
                return;

            tracker.EffectiveViewportChanged -= ViewportChanged;
            tracker = null;
        }

        element.AttachedToVisualTree += Attached;
        element.DetachedFromVisualTree += Detached;
    }

    /// <summary>
    /// Walks up toward the nearest ScrollContentPresenter and keeps the outermost clipping
    /// Layoutable below it. If no ancestor clips, the element itself is returned.
    /// </summary>
    internal static Layoutable TrackerOf(Control element)
    {
        Layoutable tracker = element;
        for (Visual? ancestor = element.GetVisualParent();
            ancestor is not null and not ScrollContentPresenter;
            ancestor = ancestor.GetVisualParent())
            if (ancestor.ClipToBounds && ancestor is Layoutable layoutable)
                tracker = layoutable;
        return tracker;
    }

    internal static bool IsNearViewport(Rect bounds, Rect viewport)
    {
        // Grows the viewport by its own height above and below. For example, y 100 to 400 becomes
        // -200 to 700.
        viewport = viewport.Inflate(new Thickness(0, viewport.Height));
        return bounds.Right >= viewport.Left && viewport.Right >= bounds.Left
            && bounds.Bottom >= viewport.Top && viewport.Bottom >= bounds.Top;
    }
}
