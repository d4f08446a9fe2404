/// <summary>
/// Hands out the int constants that the code reads by index.
/// </summary>
internal static class ResourceAccessor
{
	/// <summary>
	/// 3: the default settings requirement level (InformationRequirementLevel.Possible);
	/// 13: the reference source kind whose object is kept as text (InformationReferenceSourceKind.XmlString);
	/// 19: the binding flags of a settings property lookup (Public | Instance | IgnoreCase).
	/// </summary>
	internal static int ReadIntAt(int aIndex)
	{
		switch (aIndex)
		{
			case 3:
				return (int)raldelio.data.information.InformationRequirementLevel.Possible;
			case 13:
				return (int)raldelio.data.references.InformationReferenceSourceKind.XmlString;
			case 19:
				return (int)(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
			default:
				throw new System.ArgumentOutOfRangeException("aIndex");
		}
	}
}
