/*
 * A settings view bound to itself that holds one suggestion.
 */
using UVtools.Core.Suggestions;

namespace UVtools.UI.Controls.Suggestions;

/// <summary>
/// The settings view of a suggestion.
/// </summary>
public class SuggestionControl : UserControlEx
{
    public Suggestion BaseSuggestion
    {
        get;
        set
        {
            // Notifies "Suggestion" as well, but only on a real change; setting the same
            // suggestion raises nothing.
            if (RaiseAndSetIfChanged(ref field, value)) RaisePropertyChanged("Suggestion");
        }
    }

    public SuggestionControl(Suggestion suggestion)
    {
        BaseSuggestion = suggestion;
        DataContext = this;
    }
}
