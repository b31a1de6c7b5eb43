/*
 * Holds the overlays drawn by one AdvancedImageBox and keeps each overlay in at most one box. It
 * sets an overlay's Owner when the overlay is added and clears it when the overlay is removed,
 * replaced or cleared. Every change raises CollectionChanged and then asks the owner to render.
 * Single edits report Add, Replace or Remove, while bulk operations write to Items directly and
 * report one Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace UVtools.AvaloniaControls;

public sealed class ImageBoxOverlayCollection : Collection<ImageBoxOverlay>, INotifyCollectionChanged
{
    private readonly AdvancedImageBox _owner;

    internal ImageBoxOverlayCollection(AdvancedImageBox owner)
    {
        _owner = owner;
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    public void AddRange(IEnumerable<ImageBoxOverlay> overlays)
    {
        ArgumentNullException.ThrowIfNull(overlays);
        // Adding to the list while enumerating it would fail, so passing the collection itself is
        // rejected up front.
        if (ReferenceEquals(overlays, this))
        {
            throw new ArgumentException("The collection can't add itself.", nameof(overlays));
        }

        var changed = false;
        try
        {
            // Items.Add skips InsertItem, so no per-item Add events are raised. The finally block
            // reports one Reset even if a later overlay fails to attach, and overlays added before
            // that failure stay in the collection.
            foreach (var overlay in overlays)
            {
                Attach(overlay);
                Items.Add(overlay);
                changed = true;
            }
        }
        finally
        {
            if (changed)
            {
                OnReset();
            }
        }
    }

    public void ReplaceAll(IEnumerable<ImageBoxOverlay> overlays)
    {
        ArgumentNullException.ThrowIfNull(overlays);
        if (ReferenceEquals(overlays, this))
        {
            throw new ArgumentException("The collection can't replace itself.", nameof(overlays));
        }

        var hadItems = Items.Count > 0;
        // The replacement is read before the clear, so a lazy filter over this collection still
        // sees the old overlays.
        var replacement = new List<ImageBoxOverlay>(overlays);
        DetachAll();
        Items.Clear();

        var changed = false;
        try
        {
            foreach (var overlay in replacement)
            {
                Attach(overlay);
                Items.Add(overlay);
                changed = true;
            }
        }
        catch
        {
            // Leave the collection empty if the replacement is invalid.
            DetachAll();
            Items.Clear();
            OnReset();
            throw;
        }

        // Reset is raised when old contents were removed or new ones arrived. Replacing an empty
        // collection with nothing raises none.
        if (hadItems || changed)
        {
            OnReset();
        }
    }

    protected override void InsertItem(int index, ImageBoxOverlay item)
    {
        // Attach runs first, so a null or already-owned overlay leaves the collection and its
        // events untouched.
        Attach(item);
        base.InsertItem(index, item);
        OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    protected override void SetItem(int index, ImageBoxOverlay item)
    {
        var old = Items[index];
        // Storing the same overlay again does nothing. Without this check, Attach would reject it
        // as already present.
        if (ReferenceEquals(old, item))
        {
            return;
        }

        Attach(item);
        base.SetItem(index, item);
        // The old overlay is released only after the new one has been accepted and stored.
        old.Owner = null;
        OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index));
    }

    protected override void RemoveItem(int index)
    {
        var old = Items[index];
        base.RemoveItem(index);
        old.Owner = null;
        OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, old, index));
    }

    protected override void ClearItems()
    {
        var hadItems = Items.Count > 0;
        DetachAll();
        base.ClearItems();
        if (hadItems)
        {
            OnReset();
        }
    }

    private void Attach(ImageBoxOverlay overlay)
    {
        ArgumentNullException.ThrowIfNull(overlay);
        // A second add of the same overlay, including a duplicate within AddRange, fails here
        // because the first add already set Owner.
        if (overlay.Owner is { } owner)
        {
            throw new InvalidOperationException(ReferenceEquals(owner, _owner)
                ? "The overlay is already in the collection."
                : "The overlay is already in the overlays of another AdvancedImageBox.");
        }

        overlay.Owner = _owner;
    }

    private void DetachAll()
    {
        foreach (var overlay in Items)
        {
            overlay.Owner = null;
        }
    }

    private void OnReset()
    {
        OnChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void OnChanged(NotifyCollectionChangedEventArgs e)
    {
        CollectionChanged?.Invoke(this, e);
        // Listeners run first, then one render is requested per change, single or bulk.
        _owner.TriggerRender(false);
    }
}
