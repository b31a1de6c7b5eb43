// Stand-in for SukiUI (not served by any registry here): the theme, the window base class and the two
// attached properties that the program's views use, shown through Fluent's own inner content slots.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.VisualTree;
using Avalonia.Metadata;

[assembly: XmlnsDefinition("https://github.com/kikipoulet/SukiUI", "SukiUI.Theme")]

namespace SukiUI
{
    /// <summary>
    /// The program's theme: Fluent.
    /// </summary>
    public class SukiTheme : Avalonia.Themes.Fluent.FluentTheme
    {
    }
}

namespace SukiUI.Controls
{
    /// <summary>
    /// The program's window base class: a plain window.
    /// </summary>
    public class SukiWindow : Window
    {
        protected override Type StyleKeyOverride => typeof(Window);
    }
}

namespace SukiUI.Theme
{
    public static class NumericUpDownExtensions
    {
        /// <summary>
        /// The unit shown at the right of the box (a string, in small print, or any content); the spin buttons
        /// stack to leave the value room.
        /// </summary>
        public static readonly AttachedProperty<object?> UnitProperty =
            AvaloniaProperty.RegisterAttached<NumericUpDown, object?>("Unit", typeof(NumericUpDownExtensions));

        static NumericUpDownExtensions()
        {
            UnitProperty.Changed.AddClassHandler<NumericUpDown>((box, e) =>
            {
                box.InnerRightContent = e.NewValue is string unit
                    ? new TextBlock { Text = unit, FontSize = 10, Opacity = 0.7, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 2, 0) }
                    : e.NewValue;
                if (e.OldValue is not null) return;
                box.Padding = new Thickness(6, 6, 2, 5);
                // The spinner's template sets its buttons' size, so they are stacked once the template is there.
                box.Loaded += (_, _) =>
                {
                    foreach (var panel in box.GetVisualDescendants().OfType<StackPanel>().Where(panel => panel.Name == "PART_SpinnerPanel"))
                        panel.Orientation = Orientation.Vertical;
                    foreach (var button in box.GetVisualDescendants().OfType<RepeatButton>())
                    {
                        button.MinWidth = 24;
                        button.Height = 15;
                    }
                };
            });
        }

        public static object? GetUnit(NumericUpDown box) => box.GetValue(UnitProperty);

        public static void SetUnit(NumericUpDown box, object? value) => box.SetValue(UnitProperty, value);
    }

    public static class TextBoxExtensions
    {
        /// <summary>
        /// The content shown at the left of the text.
        /// </summary>
        public static readonly AttachedProperty<object?> PrefixProperty =
            AvaloniaProperty.RegisterAttached<TextBox, object?>("Prefix", typeof(TextBoxExtensions));

        static TextBoxExtensions()
        {
            PrefixProperty.Changed.AddClassHandler<TextBox>((box, e) => box.InnerLeftContent = e.NewValue);
        }

        public static object? GetPrefix(TextBox box) => box.GetValue(PrefixProperty);

        public static void SetPrefix(TextBox box, object? value) => box.SetValue(PrefixProperty, value);
    }
}
