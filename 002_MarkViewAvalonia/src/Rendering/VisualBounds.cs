/*
 * Maps a visual's size into target coordinates as an axis-aligned box, or returns null without a
 * transform.
 */
namespace MarkView.Avalonia.Rendering;

internal static class VisualBounds
{
    public static Rect? BoundsIn(this Visual visual, Visual target) => visual.TransformToVisual(target) is { } transform
        ? new Rect(visual.Bounds.Size).TransformToAABB(transform)
        : null;
}
