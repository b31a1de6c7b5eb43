using System.ComponentModel;
using System.Globalization;
using Avalonia.Data.Converters;

namespace UVtools.UI.Converters;

/// <summary>
/// An enum value and its display text.
/// </summary>
public sealed record ValueDescription(Enum Value, string Description)
{
    public override string ToString() => Description;

    public static ValueDescription From(Enum value) => new(value,
        value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false) is [DescriptionAttribute attribute, ..]
            ? attribute.Description
            : value.ToString());
}

/// <summary>
/// An enum value to the list of its type's values with their descriptions.
/// </summary>
public class EnumToCollectionConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Enum e ? Enum.GetValues(e.GetType()).Cast<Enum>().Select(ValueDescription.From).ToList() : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}

/// <summary>
/// An enum value to its <see cref="ValueDescription"/> and back.
/// </summary>
public class FromValueDescriptionToEnumConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is Enum e ? ValueDescription.From(e) : null;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        (value as ValueDescription)?.Value;
}

/// <summary>
/// True when the enum value is the one named by the parameter; checking it selects that value.
/// </summary>
public class EnumToBooleanConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value?.ToString() == parameter?.ToString();

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is true && parameter is not null ? Enum.Parse(Nullable.GetUnderlyingType(targetType) ?? targetType, parameter.ToString()!) : Avalonia.Data.BindingOperations.DoNothing;
}
