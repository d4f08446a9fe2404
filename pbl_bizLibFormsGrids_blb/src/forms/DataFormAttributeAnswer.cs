/*
 * A serializable pair of an attribute name and a string value, with nothing beyond plain
 * accessors.
 */
using System;


namespace pbl_bizLibFormsGrids_blb.classes.forms
{
	/// <summary>
	/// Summary description for DataFormAttributeAnswer.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlRoot(ElementName="dataFormAttributeAnswer", Namespace="http://www.w3.org/2001/galdevio.xsd", IsNullable=false)]
	[System.Xml.Serialization.XmlType("DataFormAttributeAnswer", Namespace="http://www.w3.org/2001/galdevio.xsd")]
	public class DataFormAttributeAnswer
	{
		public DataFormAttributeAnswer()
		{
		}

		[System.Xml.Serialization.XmlElement("attributeName")]
		public string AttributeName
		{
			get { return this.myAttributeName; }
			set { this.myAttributeName = value; }
		}

		[System.Xml.Serialization.XmlElement("value")]
		public string Value
		{
			get { return this.myValue; }
			set { this.myValue = value; }
		}

		/// <summary>
		/// Both fields start as "" instead of null, so XmlSerializer writes empty attributeName and
		/// value elements for a new answer rather than leaving them out.
		/// </summary>
		private string myAttributeName = "";
		private string myValue = "";
	}
}
