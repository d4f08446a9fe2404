/*
 * Returns true when the first bound DocumentFolder is not in the ObservableCollection given as the
 * second value, and false when Contains finds it. This is the inverse of
 * Converter_IsDocumentFolderInList, with the values in the same order.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.documents;
using System.Collections.ObjectModel;

namespace pelviTec.controls.documents
{
    public class Converter_IsDocumentFolderNotInList : IMultiValueConverter
    {
        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DocumentFolder doc = (DocumentFolder)values[0];
            ObservableCollection<DocumentFolder> c = (ObservableCollection<DocumentFolder>)values[1];
            if (c.Contains(doc) == true)
                return false;
            return true;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
