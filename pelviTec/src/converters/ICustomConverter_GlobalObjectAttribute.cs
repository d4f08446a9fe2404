/*
 * Turns a bound value into display text: a GlobalObjectAttribute gives its label, null gives an
 * empty string, and anything else gives its ToString.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using raldelio.data.@global;

namespace pelviTec.converters
{
    /// <summary>
    /// Shows a GlobalObjectAttribute by its label for the key given as parameter, else "*".
    /// </summary>
    public class ICustomConverter_GlobalObjectAttribute : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            GlobalObjectAttribute lGlobalObjectAttribute = value as GlobalObjectAttribute;
            if (lGlobalObjectAttribute == null)
                return value == null ? "" : value.ToString();

            // A missing or non-string parameter falls back to "*".
            return lGlobalObjectAttribute.GetLabel(parameter as string ?? "*", "*");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back throws, so two-way bindings cannot use it.
            throw new NotSupportedException();
        }
    }
}
