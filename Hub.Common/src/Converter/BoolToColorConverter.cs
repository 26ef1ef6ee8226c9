namespace Hub.Common.Converter;

using System;
using System.Windows.Data;
using System.Windows.Media;

[ValueConversion(typeof(bool), typeof(SolidColorBrush))]
public class BoolToColorConverter : IValueConverter {
    public Brush TrueValue { get; set; } = Brushes.Green;

    public Brush FalseValue { get; set; } = Brushes.Red;

    public bool DefaultValue { get; set; } = false;

    /// <summary>
    /// Only a target that can hold a SolidColorBrush, such as Brush, is accepted; any other target
    /// type throws instead of returning a brush.
    /// </summary>
    public object Convert(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) {
        if (!targetType.IsAssignableFrom(typeof(SolidColorBrush)))
            throw new InvalidOperationException("The target must be a SolidColorBrush");

        // A null or non-bool value falls back to DefaultValue before the "!" inversion is applied.
        bool boolValue = value is bool b ? b : DefaultValue;

        // invert the value if the parameter is "!"
        if (parameter != null && parameter.ToString() == "!") {
            boolValue = !boolValue;
        }

        return boolValue ? TrueValue : FalseValue;
    }

    public object ConvertBack(object value, Type targetType, object? parameter, System.Globalization.CultureInfo culture) {
        throw new NotSupportedException();
    }
}
