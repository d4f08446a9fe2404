namespace pelviTec.controls.attributes
{
	/// <summary>
	/// The attribute editor opened by MainController.ShowEditor_Attribute (a panel of the hosting
	/// program): the sections and kinds it can be asked to show.
	/// </summary>
	public static class AttributeEditor
	{
		public enum Option
		{
			Field,
			General,
			EditSection,
			LanguageElement,
			DocumentAttributes_TextTable
		}
	}
}
