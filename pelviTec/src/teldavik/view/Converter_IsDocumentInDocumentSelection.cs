/*
 * Returns true when the Document in the second value is in the ObservableCollection of the first
 * value; the order is the reverse of the folder converters. Both values are read with as, so a
 * null or a value of another type gives false instead of an exception.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Collections.ObjectModel;
using pbl_bizLibEcm_blb.classes.documents;

namespace teldavik.view
{
    public class Converter_IsDocumentInDocumentSelection : IMultiValueConverter
    {
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<Document> c = values[0] as ObservableCollection<Document>;
            Document doc = values[1] as Document;
            if (c != null && doc != null && c.Contains(doc))
                return true;
            return false;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
