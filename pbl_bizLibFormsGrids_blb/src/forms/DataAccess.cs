/// <summary>
/// Hands out the int constants that the forms code reads by index.
/// </summary>
internal static class DataAccess
{
	/// <summary>
	/// 0: the highest column index of a form attribute (2), also its default display mode
	/// (ShowLabelVertically) and the control kind of object and time values (TextBox);
	/// 1: the expression kind of a value conversion without interpreter (Literal), also the default
	/// control kind (None);
	/// 2: the lowest column index (1), also "true" for the flags set by the constructor, the default
	/// control kind of a new attribute (Auto), hint position (Label_Right), navigation persistence
	/// level (SessionPersistent) and the expression kind of the visibility rules (Script);
	/// 3: the control kind of dates (Calendar); 7: of texts (TextBox); 8: of booleans (CheckBox);
	/// 10: the value type whose option values are integers (Integer).
	/// </summary>
	internal static int GetInt(int aIndex)
	{
		switch (aIndex)
		{
			case 0:
				return 2;
			case 1:
				return 0;
			case 2:
				return 1;
			case 3:
				return (int)raldelio.data.controls.DataControlType.Calendar;
			case 7:
				return (int)raldelio.data.controls.DataControlType.TextBox;
			case 8:
				return (int)raldelio.data.controls.DataControlType.CheckBox;
			case 10:
				return (int)raldelio.data.objects.ObjectAttributeValueType.Integer;
			default:
				throw new System.ArgumentOutOfRangeException("aIndex");
		}
	}
}
