/*
 * Bulk changes go straight into the inner Items list, which raises no event per item, and then
 * announce themselves once through OnReset: a Count change, an indexer change and a Reset.
 */
using System.Collections.Specialized;

// ReSharper disable once CheckNamespace
namespace System.Collections.ObjectModel;

/// <summary>
/// An <see cref="ObservableCollection{T}"/> that adds or replaces many items with one Reset.
/// </summary>
public class RangeObservableCollection<T> : ObservableCollection<T>
{
    public RangeObservableCollection() { }

    public RangeObservableCollection(IEnumerable<T> collection) : base(collection) { }

    public void AddRange(IEnumerable<T> collection)
    {
        foreach (var item in collection) Items.Add(item);
        // An empty sequence still raises the Reset.
        OnReset();
    }

    public void ReplaceCollection(IEnumerable<T> collection)
    {
        // The items are copied before the clear, so passing this collection itself still yields
        // its items rather than an empty enumeration.
        var items = collection.ToList();
        Items.Clear();
        foreach (var item in items) Items.Add(item);
        OnReset();
    }

    private void OnReset()
    {
        OnPropertyChanged(new ComponentModel.PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new ComponentModel.PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}
