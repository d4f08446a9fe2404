using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace pelviTec.converters
{
    /// <summary>
    /// Shows a path by its file name; with the parameter "true" the extension is kept.
    /// </summary>
    public class ICustomConverter_FileName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string lPath = value as string;
            if (string.IsNullOrEmpty(lPath))
                return "";

            return string.Equals(parameter as string, "true", StringComparison.OrdinalIgnoreCase)
                ? Path.GetFileName(lPath)
                : Path.GetFileNameWithoutExtension(lPath);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
