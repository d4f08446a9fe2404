using System;
using System.Globalization;
using System.Windows.Data;

using raldelio.data.objects;

namespace pelviTec.converters
{
    /// <summary>
    /// Shows a BaseObject by its title label in the culture given as parameter ("*" without one).
    /// </summary>
    public class ICustomConverter_BaseObjectLabel : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            BaseObject lBaseObject = value as BaseObject;
            if (lBaseObject == null)
                return value == null ? "" : value.ToString();

            return lBaseObject.GetTitleLabel(parameter as string ?? "*", "*");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
