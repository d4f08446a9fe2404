using System;

namespace raldelio.system.script
{
	public static class StringParser
	{
		public static string GetValueFromText(string aText)
		{
			// Checked before the replace, which would turn this into a single quote that the
			// stripping below leaves in place.
			if (aText == "\"\"")
			{
				return "";
			}
			// Doubled quotes collapse before the outer quotes are stripped: "say ""hi""" becomes
			// say "hi".
			aText = aText.Replace("\"\"", "\"");
			if (aText.Length > 1 && aText.Substring(0, 1) == "\"" && aText.Substring(aText.Length - 1, 1) == "\"")
			{
				aText = aText.Substring(1, aText.Length - 2);
			}
			return aText;
		}

		public static string GetParameterValue(string aStringValue, string aParameterName, bool aIsMatchCase = false)
		{
			int valueStart;
			if (aIsMatchCase)
			{
				valueStart = aStringValue.IndexOf(aParameterName + "=\"") + (aParameterName + "=\"").Length;
			}
			else
			{
				valueStart = aStringValue.ToUpper().IndexOf(aParameterName.ToUpper() + "=\"") + (aParameterName + "=\"").Length;
			}
			int valueEnd = StringParser.GetIndexOfNextString(aStringValue, "\"", valueStart);
			return aStringValue.Substring(valueStart, valueEnd - valueStart);
		}

		/// <summary>
		/// Returns the index of the next stv at or after aIndexDeb, skipping quoted text and
		/// bracketed groups (a bracket in quoted text opens none), or st.Length if none is found.
		/// For f(a,b),c with stv "," it returns 6, because the comma inside the brackets is skipped.
		/// </summary>
		public static int GetIndexOfNextString(string st, string stv, int aIndexDeb)
		{
			int index = aIndexDeb;
			while (index < st.Length)
			{
				if (st.Substring(index, 1) == "\"" && stv != "\"")
				{
					index = StringParser.GetIndexOfNextString(st, "\"", index + 1) + 1;
				}
				else if (st.Substring(index, 1) == "(" && stv != "(" && stv != "\"")
				{
					index = StringParser.GetIndexOfNextString(st, ")", index + 1) + 1;
				}
				else
				{
					if (st.Substring(index, 1) == stv)
					{
						break;
					}
					// When looking for a comma, a closing bracket also ends the search, so the
					// last argument of a list stops there.
					if (st.Substring(index, 1) == ")" && stv == ",")
					{
						break;
					}
					index++;
				}
			}
			return index;
		}
	}
}
