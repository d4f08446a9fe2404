/*
 * A multi-binding converter that returns true when values[0], cast to MetaObject, is in values[1],
 * cast to ObservableCollection of MetaObject. Membership uses Contains, so the elements' equality
 * decides.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.schema;

namespace pelviTec.controls.schema
	{
	public class Converter_IsMetaObjectInList : IMultiValueConverter
		{
		object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
			MetaObject lvMetaObject		= (MetaObject)values[0];
			var lvList	= (ObservableCollection<MetaObject>)values[1];
			if (lvList.Contains(lvMetaObject))
				{
				return true;    
				}
			return false;
			}

		/// <summary>
		/// Returns null, so the binding only works in the source-to-target direction.
		/// </summary>
		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
			return null;
			}
		}
	}
