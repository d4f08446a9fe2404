using System;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using raldelio.system.tracking;

namespace raldelio.data.settings
{
	[XmlRoot(ElementName = "formatSettings", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlType("FormatSettings", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	[Serializable]
	public class FormatSettings : MarshalByRefObject
	{
		/// <summary>
		/// Returning null from this remoting hook gives the object no lease, so a remote reference
		/// to it does not expire while the application domain lives.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public FormatSettings() { }

		/// <summary>
		/// Finds a property by name through reflection, with binding flags read from
		/// ResourceAccessor, and returns String.Empty when the property is absent or its value is
		/// null.
		/// </summary>
		public string GetSettingStringValue(string aName)
		{
			string _propValue = String.Empty;

			PropertyInfo _pinfo = this.GetType().GetProperty(aName, (BindingFlags)ResourceAccessor.ReadIntAt(19));
			if (_pinfo != null)
			{
				object _value = _pinfo.GetValue(this, null);
				if (_value != null)
					_propValue = (_value).ToString();
			}

			return _propValue;
		}

		/// <summary>
		/// Unlike the string variant, an absent property yields String.Empty, while a present
		/// property holding null yields null.
		/// </summary>
		public object GetSettingObjectValue(string aName)
		{
			object _retval = String.Empty;

			PropertyInfo _pinfo = this.GetType().GetProperty(aName, (BindingFlags)ResourceAccessor.ReadIntAt(19));
			if (_pinfo != null)
				_retval = _pinfo.GetValue(this, null);

			return _retval;
		}

		/// <summary>
		/// Subclasses override this; the base returns a new TaskLog.
		/// </summary>
		public virtual TaskLog CheckValidity()
		{
			return new TaskLog();
		}

		#region save and load

		/// <summary>
		/// Any parse or deserialization exception is swallowed, so callers get null for bad input.
		/// </summary>
		public static FormatSettings LoadFromXmlString(string aXmlString)
        {
            FormatSettings _psettings = null;
            
            try
            {
                XDocument _xdoc = XDocument.Parse(aXmlString);


                XmlSerializer _xs = new XmlSerializer(typeof(FormatSettings));
                StringReader _stringReader = new StringReader(aXmlString);
                _psettings = (FormatSettings)_xs.Deserialize(XmlReader.Create(_stringReader)); 

            }
            catch
            {
            }

            return _psettings;
        }
		public string ToXml()
		{
			string _xml = String.Empty;

			StringWriter _textWriter = null;
			try
			{
				// Uses the runtime type, so a subclass serializes its own properties; on failure
				// the result stays String.Empty.
				XmlSerializer _xs = new XmlSerializer(this.GetType());
				_textWriter = new StringWriter();
				_xs.Serialize(_textWriter, this);
				_xml = _textWriter.ToString();
			}
			catch
			{
			}
			finally
			{
				if (_textWriter != null)
					_textWriter.Close();
			}

			return _xml;
		}

		#endregion
	}
}
