/*
 * Produces a folder's display title by calling GetTitleLabel with "en" and "*" on the first bound
 * value. It returns an empty string when that value is null, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.documents;

namespace pelviTec.controls.documents
{
    public class Converter_DocumentFolderLabel : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DocumentFolder o = (DocumentFolder)values[0];

            if (o != null)
                return o.GetTitleLabel("en", "*");
            else
                return "";
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
