/*
 * Reports whether a bound folder is the selected one. It returns true only when the current
 * folder, the first value, and the selected folder, the second value, are both non-null and equal
 * under ==. Any null gives false, and ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.documents;

namespace bralaza.Converters
{
    public class CollectionSelectedItemConverter : IMultiValueConverter
    {
        public CollectionSelectedItemConverter()
        {
        
        
        }
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DocumentFolder CurrentItem = (DocumentFolder)values[0];
            DocumentFolder SelectedItem = (DocumentFolder)values[1];

            if (CurrentItem == null)
                return false;
            
            if (SelectedItem != null)
                if (CurrentItem == SelectedItem)
                return true;
            
            return false ;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
 
    }
}
