/*
 * Holds the calculator operation that this tool panel displays, as an Avalonia styled property,
 * and swaps it for the tool window's base operation whenever the AfterLoadProfile callback
 * arrives.
 */
using Avalonia;
using Avalonia.Controls;
using UVtools.Core.Operations;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolCalculatorControl : ToolControl
{
    public static readonly StyledProperty<OperationCalculator?> OperationProperty = AvaloniaProperty.Register<ToolCalculatorControl, OperationCalculator?>(nameof(Operation));

    /// <summary>
    /// Read-only for callers: the value changes through SetValue on OperationProperty.
    /// </summary>
    public OperationCalculator? Operation => GetValue(OperationProperty);

    public ToolCalculatorControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Only AfterLoadProfile is handled, and a base operation of another type yields null.
    /// </summary>
    public override void Callback(ToolWindow.Callbacks callback)
    {
        // A loaded profile gives the panel a new operation: it shows that one.
        if (callback == ToolWindow.Callbacks.AfterLoadProfile) SetValue(OperationProperty, BaseOperation as OperationCalculator);
    }
}
