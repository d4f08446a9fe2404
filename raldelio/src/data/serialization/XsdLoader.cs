/*
 * Loads XSD schemas embedded as assembly manifest resources into a schema set, creating a new set
 * when null is passed, and returns that set.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;

namespace raldelio.data.serialization
{
	public class XsdLoader
	{
		public static XmlSchemaSet LoadXmlSchemaSet(XmlSchemaSet aXmlSchemaSet, Assembly aAssembly, List<string> someXsdResources)
		{
			if (aXmlSchemaSet == null)
			{
				aXmlSchemaSet = new XmlSchemaSet();
			}
			foreach (string text in someXsdResources)
			{
				Stream manifestResourceStream = aAssembly.GetManifestResourceStream(text);
				// Every resource is registered under the same fixed target namespace; a resource
				// name that is not found yields a null stream, which StreamReader rejects by
				// throwing.
				aXmlSchemaSet.Add("http://www.w3.org/2001/dkm.xsd", XmlReader.Create(new StreamReader(manifestResourceStream)));
			}
			return aXmlSchemaSet;
		}
	}
}
