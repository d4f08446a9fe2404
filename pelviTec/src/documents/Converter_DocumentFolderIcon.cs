/*
 * Turns a DocumentFolder, the first value, and a base directory, the second value, into an icon
 * BitmapImage. The image file name comes from the folder's MetaObject, falling back to
 * MetaObject.BusinessEntity when the first name is empty. When the second value is null the base
 * directory is "folder". The packaged collection icon is returned when no name was found or the
 * combined file does not exist.
 */
using System;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.documents;
using raldelio.data.strings;
using System.IO;
using pbl_bizLibEcm_blb.classes.schema;


namespace pelviTec.controls.documents
{
    public class Converter_DocumentFolderIcon : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string s = null;
            DocumentFolder EntityObject = (DocumentFolder)values[0];

            // A null MetaObject, or empty names on both MetaObject and BusinessEntity, leaves s
            // null, which always leads to the default icon below.
            if (EntityObject.MetaObject != null)
            {
                if (string.IsNullOrEmpty(EntityObject.MetaObject.ImageFileName) == false)
                    s = EntityObject.MetaObject.ImageFileName;
                else if (EntityObject.MetaObject.BusinessEntity != null && string.IsNullOrEmpty(EntityObject.MetaObject.BusinessEntity.ImageFileName) == false)
                    if (string.IsNullOrEmpty(EntityObject.MetaObject.BusinessEntity.ImageFileName) == false)
                        s = EntityObject.MetaObject.BusinessEntity.ImageFileName;
            }

            string BaseUri = "folder";
            if (values[1] != null)
                BaseUri = values[1].ToString();

            string sPath = StringHelper.GetEndedString(BaseUri, @"\") + s;

            // The non-short-circuit | evaluates both sides, so File.Exists runs even when s is
            // null; either side being true selects the default icon.
            if (s == null | File.Exists(sPath) == false)
            {
                return new System.Windows.Media.Imaging.BitmapImage(new Uri("/pelviTec;component/app_templates/default/mime_all/icon_collection.png", UriKind.RelativeOrAbsolute)); 
            }

            // sPath is resolved to a full path so that a relative base directory also forms an absolute Uri.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetFullPath(sPath)));
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
