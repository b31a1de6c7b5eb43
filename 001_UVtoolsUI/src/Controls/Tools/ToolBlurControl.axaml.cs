/*
 * Holds the blur operation that this tool panel displays, as an Avalonia styled property, and
 * replaces it with the tool window's current base operation once a profile has been loaded.
 */
using Avalonia;
using Avalonia.Controls;
using UVtools.Core.Operations;
using UVtools.UI.Windows;

namespace UVtools.UI.Controls.Tools;

public partial class ToolBlurControl : ToolControl
{
    public static readonly StyledProperty<OperationBlur?> OperationProperty = AvaloniaProperty.Register<ToolBlurControl, OperationBlur?>(nameof(Operation));

    public OperationBlur? Operation => GetValue(OperationProperty);

    public ToolBlurControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Every other callback value is ignored, and if the base operation is not an OperationBlur,
    /// the as cast stores null.
    /// </summary>
    public override void Callback(ToolWindow.Callbacks callback)
    {
        // A loaded profile gives the panel a new operation: it shows that one.
        if (callback == ToolWindow.Callbacks.AfterLoadProfile) SetValue(OperationProperty, BaseOperation as OperationBlur);
    }
}
