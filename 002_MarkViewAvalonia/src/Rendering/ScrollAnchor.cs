using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.VisualTree;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Keeps the reading position anchored while part of the document's height changes.
/// When a virtualized heading or Mermaid image measures itself, the bits above the
/// anchor get taller or shorter and everything after them slides; left alone, the
/// image lands on top of whatever is on screen — exactly while the user scrolls.
/// The anchor corrects that by whatever the anchor element moved by, so it stays put.
/// When the whole anchor leaves the viewport it's repinned to whatever crossed the
/// top edge — that's just normal scrolling catching up to the user.
/// </summary>
internal sealed class ScrollAnchor
{
    /// <summary>The top-level element pinned to the top of the viewport; null → unpinned.</summary>
    private Control? _anchor;
    /// <summary>Where that element sat on the last applied layout.</summary>
    private double _anchorTop;
    /// <summary>
    /// The element was pinned and the view hasn't been moved by the user since.
    /// Cleared when the scroll offset changes or the anchor can no longer be located.
    /// </summary>
    private bool _pinned;
    /// <summary>Scroll value recorded the last time a change was attributed; null → warming up.</summary>
    private double? _offset;

    /// <summary>Pins the given top-level element as the anchor at its current position.</summary>
    public void Pin(Control target, Panel root, ScrollViewer scrollViewer)
    {
        // An element that cannot be translated into root leaves the current anchor unchanged.
        if (TopOf(target, root) is not { } top) return;
        _anchor = target;
        _anchorTop = top;
        _pinned = true;
        _offset = scrollViewer.Offset.Y;
    }

    /// <summary>Forgets the anchor, so the next layout repicks by the actual view.</summary>
    public void Reset()
    {
        _anchor = null;
        _pinned = false;
        // A null offset means the next Update cannot count as a user move.
        _offset = null;
    }

    /// <summary>
    /// Call synchronously after layout: keeps the anchored element put while it stays on
    /// screen, and otherwise repins by position.
    /// </summary>
    public void Update(Panel root, ScrollViewer scrollViewer)
    {
        // The viewport = the ScrollViewer's visible area.
        if (root.FindAncestorOfType<ScrollContentPresenter>() is not { } presenter
            || root.TranslatePoint(default, presenter) is not { } top)
        {
            Reset(); // Not inside a scroller → no anchoring needed.
            return;
        }

        // The root's origin sits above the presenter by the scrolled distance, so its negated Y is
        // the first visible root coordinate; root at -300 with a 600-high presenter shows 300 to
        // 900.
        var visibleTop = -top.Y;
        var visibleBottom = visibleTop + presenter.Bounds.Height;
        // Only real changes, in either direction. Epsilon guards against float noise.
        var moved = _offset is { } previous && Math.Abs(scrollViewer.Offset.Y - previous) > 0.5;
        if (moved)
        {
            // The user moved the view since the last layout → the anchor is decided again.
            _pinned = false;
        }

        var anchorTop = _anchor is { } anchor ? TopOf(anchor, root) : null;
        if (anchorTop is null)
        {
            _pinned = false;
        }

        if (anchorTop is { } here && here != _anchorTop)
        {
            // After a user scroll, the anchor is corrected only while it still lies inside the
            // viewport; otherwise the view is repinned below.
            if (!moved || (here >= visibleTop && here <= visibleBottom))
            {
                // The anchor element moved under us → compensate by exactly that.
                var drift = here - _anchorTop;
                // Example: anchor was at 400 and now sits at 520, so the drift is 120 and the
                // offset grows by 120.
                _anchorTop = here;
                scrollViewer.Offset = scrollViewer.Offset.WithY(scrollViewer.Offset.Y + drift);
                // Records the corrected offset so the next Update does not count this programmatic
                // scroll as a user move.
                _offset = scrollViewer.Offset.Y;
                return;
            }
        }

        if (!_pinned)
        {
            // The anchor element is gone or the user scrolled it away → repin to whatever
            // sits at the reader's own position.
            Choose(root, visibleTop, visibleBottom);
        }
        // This becomes the baseline for detecting the next user scroll.
        _offset = scrollViewer.Offset.Y;
    }

    private void Choose(Panel root, double visibleTop, double visibleBottom)
    {
        // Top-level elements are contiguous and in document order → binary search for the
        // first one at or below the top edge of the viewport.
        var children = root.Children;
        var lo = 0; var hi = children.Count;
        while (lo < hi)
        {
            var mid = (lo + hi) / 2;
            // The binary search relies on children being ordered by ascending Bounds.Y.
            if (children[mid].Bounds.Y < visibleTop) lo = mid + 1;
            else hi = mid;
        }
        // The first child at or below the top edge is taken only if it starts before the bottom
        // edge.
        if (lo < children.Count && children[lo].Bounds.Y <= visibleBottom)
        {
            _anchor = children[lo]; // At or below the top edge, yet on screen.
        }
        else
        {
            // Nothing starts on screen, so the previous child, which spans the top edge or lies
            // above it, becomes the anchor. An empty panel leaves it null.
            _anchor = lo > 0 ? children[lo - 1] : null; // The last element above the viewport.
        }
        // Bounds.Y is relative to root, which is the same frame that TopOf measures in.
        if (_anchor is not null) _anchorTop = _anchor.Bounds.Y;
    }

    private static double? TopOf(Control element, Panel root) =>
        element.TranslatePoint(default, root) is { } point ? point.Y : null;
}
