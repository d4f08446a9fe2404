/*
 * Chooses the icon image for a MetaObject in a multi-binding. values[0] is the object and
 * values[1] is the resource folder. If the object's BusinessEntity names an image file that exists
 * under that folder, the image is loaded from disk. Otherwise a packaged icon is returned: one for
 * MetaObjectGroup, and one for every other case, including a null object.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using raldelio.data.strings;
using pelviTec.main;
using pbl_bizLibEcm_blb.classes.schema;

namespace pelviTec.controls.schema
	{
	public class Converter_MetaObjectIcon : IMultiValueConverter
		{
		public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
			string lvFileName		= null;
			MetaObject lvMetaObject = (MetaObject)values[0];
			if (lvMetaObject != null)
				{
				if (lvMetaObject.BusinessEntity != null && !string.IsNullOrEmpty(lvMetaObject.BusinessEntity.ImageFileName))
				if (!string.IsNullOrEmpty(lvMetaObject.BusinessEntity.ImageFileName)) lvFileName = lvMetaObject.BusinessEntity.ImageFileName;
				}
				
			// This value is used only when values[1] is null. The file check below also needs a
			// file name, so without one the folder never matters.
			string lvProjectResourceFolder = "folder";
			if (values[1] != null)
				lvProjectResourceFolder = values[1].ToString();
					
			string lvFullFileName = lvProjectResourceFolder.GetEndedString("\\") + lvFileName;   
			// An image file name with no matching file on disk falls through to the packaged
			// icons.
			if (lvFileName != null && File.Exists(lvFullFileName))
				{
				return new BitmapImage(new Uri(lvFullFileName));   
				}
			else if (lvMetaObject is pbl_bizLibEcm_blb.classes.schema.MetaObjectGroup )
				{
				// A pack URI into this assembly's resources, so it resolves without the project
				// folder.
				return new BitmapImage(new Uri("/pelviTec;component/app_templates/default/mime_all/icon_metaobjectgroup.png", UriKind.RelativeOrAbsolute));
				}

			return new BitmapImage(new Uri("/pelviTec;component/app_templates/default/mime_all/icon_metaobject.png", UriKind.RelativeOrAbsolute));
			}

		object[] IMultiValueConverter.ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
			return null;
			}
		}
	}
