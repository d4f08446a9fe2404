/*
 * Links a named business context to a DataContext and registers itself with that context as soon
 * as it is constructed.
 */
using System;
using System.Xml.Serialization;
using raldelio.data.context;

namespace raldelio.business.context
{
	[Serializable()]
	[XmlRoot(ElementName="businessDataContext", Namespace="http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlType(TypeName="BusinessDataContext", Namespace="http://www.w3.org/2001/dkm.xsd")]
	public class BusinessDataContext
	{
		protected DataContext DataContext;
				
		public BusinessDataContext(string aName, DataContext aDataContext = null)
		{
			// Without a supplied context, a new DataContext is created. Registration under aName
			// happens in both cases.
			DataContext = aDataContext == null ? new DataContext(): aDataContext;
			DataContext.AddBusinessDataContext(aName, this);
		}
		
		public DataContext GetDataContext()
		{
			return DataContext;
		}
		
		/// <summary>
		/// Only replaces the reference and does not register this object with the new context.
		/// </summary>
		public void SetDataContext(DataContext aDataContext)
		{
			DataContext = aDataContext;
		}
	}
}
