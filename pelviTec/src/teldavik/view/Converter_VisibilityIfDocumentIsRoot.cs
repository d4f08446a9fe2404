/*
 * Shows a folder's element only when the folder has a Parent. The result is Visibility.Visible for
 * non-root folders and Collapsed for root folders or a null value. The declared ValueConversion
 * target is bool, but the returned value is a Visibility.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;
using pbl_bizLibEcm_blb.classes.documents;

namespace teldavik.view
{
    [ValueConversion(typeof(DocumentFolder), typeof(bool))]
    public class Converter_VisibilityIfDocumentIsRoot : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DocumentFolder o = (DocumentFolder)value;
            if (o != null && o.Parent != null)
                return Visibility.Visible;
            else
                return Visibility.Collapsed;
        }

        /// <summary>
        /// Throws NotSupportedException, so the converter can only be used in one-way bindings.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
