/*
 * Lets the user pick one of the program's reference suggestions from a list and edit its settings
 * in a matching panel. A list selection sets SelectedSuggestion, which resolves ActiveSuggestion
 * by runtime type. A change to ActiveSuggestion makes the window announce ActiveSuggestionControl
 * again, and that property builds a fresh panel for the suggestion types it knows and returns null
 * for the rest. Any property change on a reference suggestion sets PendingChanges, and SaveChanges
 * writes the user settings and clears it.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using UVtools.Core.Suggestions;
using UVtools.UI.Controls.Suggestions;

namespace UVtools.UI.Windows;

public partial class SuggestionSettingsWindow : GenericWindow
{
    public Suggestion[] Suggestions => Suggestion.SuggestionReference;
    public Suggestion SelectedSuggestion
    {
        get;
        set
        {
            RaiseAndSetIfChanged(ref field, value);
            // Picks the first reference suggestion whose runtime type equals the selection's, or
            // null when nothing is selected.
            ActiveSuggestion = Suggestions.FirstOrDefault(s => s.GetType() == field?.GetType());
            // Raised even when unchanged, so the constructor's handler rebuilds
            // ActiveSuggestionControl on every selection.
            RaisePropertyChanged(nameof(ActiveSuggestion));
        }
    }

    public Suggestion? ActiveSuggestion { get; set => RaiseAndSetIfChanged(ref field, value); }

    public bool PendingChanges { get; set => RaiseAndSetIfChanged(ref field, value); }

    /// <summary>
    /// The settings view of <see cref="ActiveSuggestion"/>.
    /// </summary>
    public SuggestionControl? ActiveSuggestionControl => ActiveSuggestion switch
    {
        SuggestionWaitTimeAfterCure suggestion => new SuggestionWaitTimeAfterCureControl(suggestion),
        _ => null
    };

    public SuggestionSettingsWindow()
    {
        InitializeComponent();
        DataContext = this;
        PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ActiveSuggestion)) RaisePropertyChanged(nameof(ActiveSuggestionControl));
        };
        // An edit to any property of any reference suggestion marks the window as having pending
        // changes.
        foreach (var suggestion in Suggestions) suggestion.PropertyChanged += (_, _) => PendingChanges = true;
    }

    /// <summary>
    /// Keeps the edits with the user's settings.
    /// </summary>
    public void SaveChanges()
    {
        UserSettings.Save();
        PendingChanges = false;
    }

    private void SelectingItemsControl_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if(sender is not ListBox listBox) return;
        if(listBox.SelectedItems is null) return;
        // A change that adds no suggestion, such as a deselection, keeps the current selection.
        SelectedSuggestion = e.AddedItems.OfType<Suggestion>().FirstOrDefault() ?? SelectedSuggestion;
    }
}
