/*
 * The opposite of Converter_IsMetaObjectInList. It returns false when values[0] is contained in
 * the ObservableCollection in values[1], and true otherwise, including for a null values[0] that
 * is not in the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.schema;

namespace pelviTec.controls.schema
	{
	public class Converter_IsMetaObjectNotInList : IMultiValueConverter
		{
		object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
			MetaObject lvMetaObject		= (MetaObject)values[0];
			var lvList	= (ObservableCollection<MetaObject>)values[1];
			if (lvList.Contains(lvMetaObject))
				{
				return false;    
				}
			return true;
			}

		/// <summary>
		/// There is no reverse conversion, so bindings using this converter must be one-way.
		/// </summary>
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
			return null;
			}
		}
	}
