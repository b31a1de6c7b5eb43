/*
 * Shows a wait-time-after-cure suggestion in a suggestion control; the constructor with no
 * arguments builds it around a new one.
 */
using UVtools.Core.Suggestions;

namespace UVtools.UI.Controls.Suggestions;

public partial class SuggestionWaitTimeAfterCureControl : SuggestionControl
{
    /// <summary>
    /// Null when the base suggestion is of another type.
    /// </summary>
    public SuggestionWaitTimeAfterCure? Suggestion => BaseSuggestion as SuggestionWaitTimeAfterCure;

    public SuggestionWaitTimeAfterCureControl() : this(new SuggestionWaitTimeAfterCure())
    {
    }

    public SuggestionWaitTimeAfterCureControl(Suggestion suggestion) : base(suggestion)
    {
        InitializeComponent();
    }
}
