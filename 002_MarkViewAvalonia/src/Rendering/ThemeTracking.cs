using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// So an element reapplies whatever it resolved from its theme when the theme
/// varies, deferring until its next layout while it is hidden to spare the
/// cost of a layout per document which nobody is looking at.
/// </summary>
public static class ThemeTracking
{
    public static void ReapplyOnThemeChange(StyledElement element, Action apply)
    {
        // The variant is taken from the application as a whole, not from the element, so repeated
        // change notifications for a variant already applied do nothing.
        var appliedTheme = Application.Current?.ActualThemeVariant;
        var waitingToBeShown = false;

        element.ActualThemeVariantChanged += (_, _) => Respond();

        void Respond()
        {
            var variant = Application.Current?.ActualThemeVariant;
            if (variant == appliedTheme)
            {
                return;
            }

            if (element is Layoutable { IsEffectivelyVisible: false } layoutable)
            {
                if (!waitingToBeShown)
                {
                    // The flag makes sure the layout handler is subscribed only once, however many
                    // changes happen while the element is hidden.
                    waitingToBeShown = true;
                    layoutable.LayoutUpdated += OnLayoutUpdated;
                }

                return;
            }

            // The variant is recorded only once it has really been applied, so a change that
            // arrives while hidden is still applied when the element is next laid out and visible.
            appliedTheme = variant;
            apply();
        }

        void OnLayoutUpdated(object? sender, EventArgs e)
        {
            var layoutable = (Layoutable)element;
            if (!layoutable.IsEffectivelyVisible)
            {
                return;
            }

            // The handler unsubscribes as soon as the element is visible, so each hidden stretch
            // costs at most one deferred apply.
            layoutable.LayoutUpdated -= OnLayoutUpdated;
            waitingToBeShown = false;
            Respond();
        }
    }
}
