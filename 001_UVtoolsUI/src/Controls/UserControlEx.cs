using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia.Controls;

namespace UVtools.UI.Controls;

/// <summary>
/// A user control that raises PropertyChanged for its CLR properties.
/// </summary>
public class UserControlEx : UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// Hides <see cref="Avalonia.AvaloniaObject"/>'s explicit implementation, so bindings to CLR properties see it.
    /// </summary>
    public new event PropertyChangedEventHandler? PropertyChanged;

    protected bool RaiseAndSetIfChanged<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
