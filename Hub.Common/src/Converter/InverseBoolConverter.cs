/*
 * Negates a bool for one-way WPF bindings; converting back always throws NotSupportedException.
 */
namespace Hub.Common.Converter;

using System;
using System.Windows.Data;

[ValueConversion(typeof(bool), typeof(Boolean))]
public class InverseBoolConverter : IValueConverter {
    public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) {
        // The target type must be exactly Boolean, so a nullable bool target throws here.
        if (targetType != typeof(Boolean))
            throw new InvalidOperationException("The target must be a boolean");
        return !(Boolean)value;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) {
        throw new NotSupportedException();
    }
}
