/*
 * Builds the clickable checkbox for a task-list item: a ToggleButton whose theme reduces it to a
 * transparent ContentPresenter showing the given glyph, with a hand cursor. Each toggle keeps the
 * glyph's IsChecked in step with its own and reports the new state to the caller.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Styling;

namespace MarkView.Avalonia.Rendering.Blocks;

static class TaskListToggle
{
    /// <summary>
    /// A single theme is shared by all toggles; the template binds only Background and Content, so
    /// no button chrome is drawn.
    /// </summary>
    static readonly ControlTheme Theme = new(typeof(ToggleButton))
    {
        Setters =
        {
            new Setter(ToggleButton.BackgroundProperty, Brushes.Transparent),
            new Setter(ToggleButton.CursorProperty, new Cursor(StandardCursorType.Hand)),
            new Setter(ToggleButton.TemplateProperty, new FuncControlTemplate<ToggleButton>(
                (_, scope) => new ContentPresenter
                {
                    [~ContentPresenter.BackgroundProperty] = new TemplateBinding(ToggleButton.BackgroundProperty),
                    [~ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty),
                    Name = "PART_ContentPresenter",
                }.RegisterInNameScope(scope))),
        },
    };

    public static ToggleButton Create(TaskCheckGlyph glyph, bool isChecked,
        Action<bool> toggled)
    {
        var toggle = new ToggleButton
        {
            Theme = Theme,
            Content = glyph,
            IsChecked = isChecked,
        };
        toggle.Classes.Add("markdown-task-toggle");
        // Subscribed after the initial IsChecked is set, so building the toggle does not call
        // toggled; a null IsChecked counts as false.
        toggle.IsCheckedChanged += (_, _) =>
        {
            var value = toggle.IsChecked == true;
            glyph.IsChecked = value;
            toggled(value);
        };
        return toggle;
    }
}
