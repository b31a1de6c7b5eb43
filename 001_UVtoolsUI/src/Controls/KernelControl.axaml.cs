using Avalonia;
using Avalonia.Controls;
using UVtools.Core.Objects;

namespace UVtools.UI.Controls;

/// <summary>
/// Edits a <see cref="KernelConfiguration"/>: the shape and size of the element that erodes.
/// </summary>
public partial class KernelControl : UserControl
{
    public static readonly StyledProperty<KernelConfiguration?> KernelProperty =
        AvaloniaProperty.Register<KernelControl, KernelConfiguration?>(nameof(Kernel));

    public KernelConfiguration? Kernel
    {
        get => GetValue(KernelProperty);
        set => SetValue(KernelProperty, value);
    }

    public KernelControl()
    {
        InitializeComponent();
        DataContext = this;
    }
}
