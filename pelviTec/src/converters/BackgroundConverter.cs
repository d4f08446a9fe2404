using System;
using System.Collections;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace pelviTec.converters
{
    /// <summary>
    /// Background of a cell of the fast list view: values are the cell's TextBox (its Tag holds
    /// the row number), the error table (keys "row-column", brushes as values) and the list view;
    /// the parameter is the column number. Cells without an entry keep a white background.
    /// </summary>
    public class BackgroundConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            TextBox lTextBox = values[0] as TextBox;
            Hashtable lHashTableError = values[1] as Hashtable;

            if (lTextBox != null && lTextBox.Tag != null && lHashTableError != null)
            {
                object lBrush = lHashTableError[lTextBox.Tag + "-" + parameter];
                if (lBrush is Brush)
                    return lBrush;
            }

            return Brushes.White;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
