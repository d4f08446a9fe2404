/*
 * Reads, formats and increments dot-separated version strings. GetVersionElement reads one part,
 * the string GetVersion joins parts up to a level, and IsVersionMajor compares two versions.
 * GetIncrementedVersion combines these to compute the next version from a format whose '*' marks
 * the part to bump. The numeric GetVersion overloads format number lists instead.
 */
using System;
using System.Linq;

namespace raldelio.system.versioning
{
	public static class VersioningHelper
	{
		public static int GetVersionElement(
			string aVersion, 
			int aLevel)
		{
			// Returns -1 for empty input or a non-integer part, but 0 past the last part. For
			// '2.5.x', level 1 gives 5, level 2 gives -1 and level 3 gives 0.
			if (string.IsNullOrEmpty(aVersion))
			{
				return -1;
			}

			int _level = 0;

			int[] _VersionDigits = aVersion.Split(new char[] { '.' }).Select(item => { int _result = -1; if (int.TryParse(item, out _result)) {return _result; } return -1; }).ToArray<int>();

			if (aLevel < _VersionDigits.Length)
			{
				_level = _VersionDigits[aLevel];
			}
			else
			{
				return 0;
			}

			return _level;
		}

		public static string GetVersion(
			string aVersion, 
			int aLevel)
		{
			// Missing parts read as 0, so '2.5' at level 2 gives '2.5.0'.
			string _result = null;

			switch (aLevel)
			{
				// Each level yields the parts up to it; other levels return null.
				case 0:
					_result = GetVersionElement(aVersion, 0).ToString();
					break;
				case 1:
					_result = GetVersionElement(aVersion, 0) + "." + GetVersionElement(aVersion, 1);
					break;
				case 2:
					_result = GetVersionElement(aVersion, 0) + "." + GetVersionElement(aVersion, 1) + "." +  GetVersionElement(aVersion, 2);
					break;
				case 3:
					_result = GetVersionElement(aVersion, 0) + "." + GetVersionElement(aVersion, 1) + "." +  GetVersionElement(aVersion, 2) + "." + GetVersionElement(aVersion, 3);
					break;
			}

			return _result;
		}

		public static string GetVersion(params int[] someNumbers)
		{
			string _result = "";

			// Trailing zeros are dropped and a negative part ends the output with Beta. (1,2,0,0)
			// gives 1.2, (3) gives 3.0, (1,-1,7) gives '1 Beta' and (-1) gives 'Beta'.
			for (int index = 0; index < someNumbers.Length; index++)
			{
				if (someNumbers[index] < 0)
				{
					_result = _result + (index == 0 ? "" : " ") + "Beta";
					break;
				}

				_result = _result + (_result == "" ? "" : ".") + someNumbers[index].ToString();

				bool _AllZero = true;
				for (int indexInternal = index + 1; indexInternal < someNumbers.Length; indexInternal++)
				{
					_AllZero &= (someNumbers[indexInternal] == 0);
				}

				if (_AllZero)
				{
					if (index == 0)
					{
						_result = _result + (_result == "" ? "" : ".") + "0";
					}
					break;
				}
			}

			return _result;
		}

		public static string GetVersion(params string[] someNumbers)
		{
			// Unparsable parts become 0, so they never produce Beta.
			return VersioningHelper.GetVersion(someNumbers.Select(item => { int _result = 0; int.TryParse(item, out _result);return _result; }).ToArray<int>());
		}

		public static bool? IsVersionMajor(string aNewVersion, string aCurrentVersion, int aMajorUpdateLevel)
		{
			// Compares indices below the clamped level and below each version's last index. The
			// first differing part decides the result, and null means every compared part matched
			// or none was compared. For example, 2.0.0 against 1.9.5 at level 2 returns true.
			aMajorUpdateLevel = aMajorUpdateLevel < 0 ? 0 : (aMajorUpdateLevel > 3 ? 3 : aMajorUpdateLevel);

			int[] _NewVersion = aNewVersion.Split(new char[] { '.' }).Select(item => { int _result = 0; if (int.TryParse(item, out _result)) {return _result; } return 0; }).ToArray<int>();
			int[] _CurrentVersion = aCurrentVersion.Split(new char[] { '.' }).Select(item => { int _result = 0; if (int.TryParse(item, out _result)) {return _result; } return 0; }).ToArray<int>();

			bool? _result = null;

			for (int index = 0; index < Math.Min(Math.Min(aMajorUpdateLevel, _NewVersion.Length - 1), _CurrentVersion.Length - 1) && _result == null; index++)
			{
				if (_NewVersion[index] == _CurrentVersion[index])
				{
					_result = null;
				}
				else
				{
					_result = _NewVersion[index] > _CurrentVersion[index];
				}
			}

			return _result;
		}

		public static void GetIncrementedVersion(string aCurrentVersion, string aVersioningFormat, out string aNewVersion, string aHistoricVersion = null)
		{
			aNewVersion = "";

			// Without a historic version, current is compared with itself, which takes the normal
			// increment path.
			if (string.IsNullOrEmpty(aHistoricVersion))
			{
				aHistoricVersion = aCurrentVersion;
			}

			int _incrementingLevel = -1;
			string[] _VersionElements = aVersioningFormat.Split(new char[] { '.' });
			for (int index = 0; index < _VersionElements.Length; index++)
			{
				if (_VersionElements[index] == "*")
				{
					_incrementingLevel = index;
					break;
				}
			}

			// A '*' at index 0, or no '*' at all, leaves aNewVersion empty.
			if (_incrementingLevel > 0)
			{
				// With format 1.0.*, current 1.1.0 against historic 1.0.7 gives 1.1.0. Current
				// 1.0.3, which matches in the first two parts, gives 1.0.8. A lower current, such
				// as 0.9.0, is returned unchanged.
				var _IsVersionMajor = IsVersionMajor(aCurrentVersion, aHistoricVersion, _incrementingLevel);

				if (_IsVersionMajor != null && _IsVersionMajor.Value == true)
				{
					// major version increment
					aNewVersion = GetVersion(aCurrentVersion, _incrementingLevel - 1);
					for (int zeroIndex = _incrementingLevel; zeroIndex < _VersionElements.Length; zeroIndex++)
					{
						aNewVersion = aNewVersion + ".0";
					}
				}
				else if (_IsVersionMajor == null)
				{
					// normal increment
					aNewVersion = GetVersion(aHistoricVersion, _incrementingLevel - 1);
					aNewVersion = aNewVersion + "." + (GetVersionElement(aHistoricVersion, _incrementingLevel) + 1).ToString();
					for (int zeroIndex = _incrementingLevel + 1; zeroIndex < _VersionElements.Length; zeroIndex++)
					{
						// The parts after the "*" restart at zero.
						aNewVersion = aNewVersion + ".0";
					}
				}
				else
				{
					aNewVersion = aCurrentVersion;
				}
			}
		}
	}
}
