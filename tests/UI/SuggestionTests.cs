/*
 * Checks the suggestion that sets each layer's wait time after cure. GetWaitTime derives each wait
 * from the fixed or proportional mode, then applies the transition from bottom to normal layers
 * and the minimum and maximum limits. IsApplied holds only while every layer carries its wait. The
 * last test uses the main window and the suggestion settings window, which both work on the single
 * instance in Suggestion.SuggestionReference and save it through UserSettings.
 */
using Avalonia.Headless.XUnit;
using UVtools.Core.Suggestions;
using UVtools.UI;
using UVtools.UI.Controls.Suggestions;
using UVtools.UI.Windows;

namespace UVtools.Tests.UI;

public class SuggestionTests
{
    /// <summary>
    /// Five layers 0.05 mm apart, the first two below 0.1 mm the bottom: exposures 20, 2, 2, 2, 2 s.
    /// </summary>
    private static SuggestionWaitTimeAfterCure CreateSuggestion() => new()
    {
        SlicerFile = TestFiles.Create(5), WaitTimeBottom = 0.1f, FixedBottomWaitTime = 10, FixedWaitTime = 2, WaitTimeTransitionLayers = 1
    };

    [Fact]
    public void Wait_times_follow_the_mode_the_transition_and_the_limits()
    {
        var suggestion = CreateSuggestion();
        // Both bottom layers now expose for 20 s, which the proportional mode below multiplies.
        suggestion.SlicerFile![1].ExposureTime = 20;
        // One transition layer splits the drop from 10 to 2 into two steps: (10 - 2) / (1 + 1) =
        // 4.
        Assert.Equal(4f, suggestion.WaitTimeTransitionDecrement);
        // Layers 0 and 1 lie within 0.1 mm and wait 10. Layer 2 is the transition at 10 - 4 = 6,
        // then the normal 2.
        Assert.Equal([10f, 10f, 6f, 2f, 2f], Enumerable.Range(0, 5).Select(i => suggestion.GetWaitTime((uint)i)));

        suggestion.WaitTimeType = WaitTimeType.Proportional;
        suggestion.ProportionalBottomWaitTime = 0.5f;
        suggestion.ProportionalWaitTime = 1.15f;
        // Bottom waits are 0.5 * 20 = 10 and normal waits 1.15 * 2 = 2.3, raised to 2.5. Layer 2
        // gets no transition value in this mode.
        Assert.Equal([10f, 10f, 2.5f, 2.5f, 2.5f], Enumerable.Range(0, 5).Select(i => suggestion.GetWaitTime((uint)i))); // 2.3 to the 0.5 step
        suggestion.WaitTimeNormalMaximum = 1;
        suggestion.WaitTimeBottomMinimum = 12;
        // The limits apply last: 10 rises to the bottom minimum of 12, and 2.5 falls to the normal
        // maximum of 1.
        Assert.Equal((12f, 1f), (suggestion.GetWaitTime(0), suggestion.GetWaitTime(4)));
    }

    [Fact]
    public void A_suggestion_is_applied_once_the_layers_have_its_waits()
    {
        var suggestion = CreateSuggestion();
        Assert.False(suggestion.IsApplied);
        Assert.Contains("set the layers' wait to 10 s", suggestion.Message);
        // Execute returns true when it changes layers and false when they already hold the waits.
        Assert.True(suggestion.Execute());
        Assert.True(suggestion.IsApplied);
        Assert.False(suggestion.Execute());
        // One layer off its wait is enough to make the suggestion unapplied again.
        suggestion.SlicerFile![3].WaitTimeAfterCure = 0;
        Assert.False(suggestion.IsApplied);
    }

    [AvaloniaFact]
    public async Task The_main_window_lists_and_applies_the_suggestion()
    {
        // Saving writes into a test folder, which the reload below reads back.
        UserSettings.SettingsFolder = TestFiles.TempPath("settings");
        var reference = (SuggestionWaitTimeAfterCure)Suggestion.SuggestionReference.Single();
        reference.FixedBottomWaitTime = 8;
        // With the bottom at 0.05 mm, only layer 0 of the three gets the bottom wait of 8.
        reference.WaitTimeBottom = 0.05f;
        var main = TestFiles.OpenInMainWindow(TestFiles.Create(3));
        Assert.Same(reference, main.SuggestionsAvailable.Single());
        Assert.Empty(main.SuggestionsApplied);

        await main.ApplySuggestionClickedCommand.ExecuteAsync(reference);
        Assert.Equal([8f, 2f, 2f], App.SlicerFile!.Layers.Select(layer => layer.WaitTimeAfterCure));
        Assert.Empty(main.SuggestionsAvailable);
        Assert.Same(reference, main.SuggestionsApplied.Single());

        // The settings window edits the same instance, and saves it with the user's settings.
        var settings = new SuggestionSettingsWindow { SelectedSuggestion = reference };
        var control = Assert.IsType<SuggestionWaitTimeAfterCureControl>(settings.ActiveSuggestionControl);
        Assert.Same(reference, control.Suggestion);
        control.Suggestion!.FixedWaitTime = 3;
        Assert.True(settings.PendingChanges);
        settings.SaveChanges();
        // Load undoes this change, which proves that the 3 came back from the settings file.
        reference.FixedWaitTime = 2;
        UserSettings.Load();
        Assert.Equal(3f, ((SuggestionWaitTimeAfterCure)Suggestion.SuggestionReference.Single()).FixedWaitTime);
        // The layers still wait 2 s, but the reloaded suggestion wants 3, so it is listed as
        // available again.
        main.RefreshSuggestions();
        Assert.Single(main.SuggestionsAvailable);
    }
}
