/*
 * Builds the display label for a MetaObject from four bound values: the object, a language code,
 * and two bounds. It appends the bounds in parentheses after the object's title.
 */
using System;
using System.Text;
using System.Windows.Data;
using pbl_bizLibEcm_blb.classes.schema;

namespace pelviTec.controls.schema
	{
	public class Converter_MetaObjectLabel : IMultiValueConverter
		{
		object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
			MetaObject lvMetaObject = (MetaObject)values[0];
			string lvLanguageCode	= values[1].ToString().Trim();
			string lvNotApplicable  = values[2].ToString().Trim();
			string lvMaxLength		= values[3].ToString().Trim();

			// For example, bounds "1" and "1" give "Title (1)". Bounds "0" and "5" give "Title
			// (0,5)". Bounds "2" and "-1" give "Title (2,∞)", because "-1" is shown as infinity.
			return lvMetaObject.GetTitleLabel(lvLanguageCode, "*") + $" ({lvNotApplicable}" + (lvNotApplicable != lvMaxLength ? "," + (lvMaxLength == "-1" ? "∞" : lvMaxLength) : "") + ")";    
			}

		object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
			{
			return null;
			}
		}
	}
