namespace raldelio.data.global
{
    using raldelio.data.serialization;
    using raldelio.system.tracking;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    [Serializable()]
    [XmlRoot(ElementName = "globalObjectAttribute", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("GlobalObjectAttribute", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class GlobalObjectAttribute
    {
        /// <summary>
        /// Column or property names read by the DataRow and object constructors; keys are stored in
        /// lower case, as "de".
        /// </summary>
        private string[] UICultureNames = new string[] { "DE", "DU", "EN", "ES", "FR", "IT", "PO" };

        private List<GlobalObjectAttributeValue> myValues;

        [XmlArray("values")]
        [XmlArrayItem("add.value")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public virtual List<GlobalObjectAttributeValue>
        Values
        {
            get { return myValues; }
            // The setter copies the incoming list, so later changes to the caller's list are not
            // seen. A null value throws.
            set { myValues = new List<GlobalObjectAttributeValue>(value); }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public GlobalObjectAttribute()
        {
            myValues = new List<GlobalObjectAttributeValue>();
        }

        /// <summary>
        /// Constructor. Sets the value with '*' as key, and value.
        /// </summary>
        public GlobalObjectAttribute(string aValue)
        {
            myValues = new List<GlobalObjectAttributeValue>();
            // "*" is the default key, read by GetLabel() without arguments and by SetValue and
            // AppendValue.
            AddValue(new GlobalObjectAttributeValue("*", aValue));
        }

        /// <summary>
        /// Constructor. Sets the value with the variant name as key, and value.
        /// </summary>
        public GlobalObjectAttribute(string aVariantName, string aValue)
        {
            myValues = new List<GlobalObjectAttributeValue>();
            AddValue(new GlobalObjectAttributeValue(aVariantName, aValue));
        }

        /// <summary>
        /// Constructor. Sets the value depending on the cultures. So the culture is the key, the cell value the value.
        /// </summary>
        public GlobalObjectAttribute(DataRow aDataRow)
        {
            myValues = new List<GlobalObjectAttributeValue>();

            if (aDataRow != null)
            {
                foreach (string lCultureName in UICultureNames)
                {
                
                        // The test is true when the column holds a value. Every name in
                        // UICultureNames must exist as a column, or the indexer throws.
                        if (aDataRow.IsNull(lCultureName) == false
                            || aDataRow[lCultureName] != DBNull.Value) // DB return dbnull value and not null ...
                            AddValue(new GlobalObjectAttributeValue(lCultureName.ToLower(), aDataRow[lCultureName.ToUpper()].ToString()));

                }
            }
        }

        /// <summary>
        /// Constructor from a simple pattern class object (containing aCode, aDefaultDescription, aDe ...).
        /// </summary>
        public GlobalObjectAttribute(Object aObject)
        {
            myValues = new List<GlobalObjectAttributeValue>();
            if (aObject != null)
            {
                foreach (string lCultureName in UICultureNames)
                {

                    // The cast throws for a non-string property; the empty catch skips that
                    // culture and goes on with the rest.
                    try
                    {
                        PropertyInfo lPropertyInfo = aObject.GetType().GetProperty(lCultureName);
                        if (lPropertyInfo != null)
                        {
                            string lObjectValue = (string)lPropertyInfo.GetValue(aObject, null);
                            AddValue(new GlobalObjectAttributeValue(lCultureName.ToLower(), lObjectValue));
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Add a value
        /// </summary>
        public void AddValue(GlobalObjectAttributeValue aGlobalObjectAttributeValue)
        {
            // Keys compare case-insensitively, so "EN" replaces an existing "en"; the new value
            // always goes to the end of the list.
            if (aGlobalObjectAttributeValue != null)
            {
                if (HasKey(aGlobalObjectAttributeValue.Key))
                    RemoveValue(aGlobalObjectAttributeValue.Key);

                myValues.Add(aGlobalObjectAttributeValue);
            }
        }

        /// <summary>
        /// Adds a value, enabling to set a label and a key.
        /// </summary>
        public void AddValue(string aKey, string aLabel)
        {
            if (HasKey(aKey))
                RemoveValue(aKey);

            myValues.Add(new GlobalObjectAttributeValue(aKey, aLabel));
        }

        /// <summary>
        /// Sets a value. The key will be '*' default key. This method will set value for all keys.
        /// </summary>
        public void SetValue(string aLabel)
        {
            if (HasKey("*"))
                RemoveValue("*");

            myValues.Add(new GlobalObjectAttributeValue("*", aLabel));
        }

        /// <summary>
        /// Adds the specified label in front of the '*' attribute value.
        /// And in the other cases, add a new attribute with key as '*'.
        /// </summary>
        public void AppendValue(string aLabel)
        {
            if (HasKey("*"))
            {
                // The new text goes before the current default label: "A" then AppendValue("B")
                // gives "BA".
                SetValue(aLabel + GetLabel());
                return;
            }

            myValues.Add(new GlobalObjectAttributeValue("*", aLabel));
        }

        /// <summary>
        /// Removes a value from the global object attribute.
        /// </summary>
        public void RemoveValue(GlobalObjectAttributeValue aGlobalObjectAttributeValue)
        {
            myValues.Remove(aGlobalObjectAttributeValue);
        }

        /// <summary>
        /// Removes the attribute value of key aKey.
        /// </summary>
        public void RemoveValue(string aKey)
        {
            GlobalObjectAttributeValue lGlobalObjectAttributeValue = null;
            // Repeats until no match is left, so duplicate keys added through the Values setter
            // are all removed.
            while ((lGlobalObjectAttributeValue = GetGlobalObjectAttributeKey(aKey)) != null)
                myValues.Remove(lGlobalObjectAttributeValue);
        }

        /// <summary>
        /// Updates the key aOldKey.
        /// </summary>
        public void UpdateKey(string aOldKey, string aNewKey)
        {
            if (myValues != null && aOldKey != null)
                foreach (GlobalObjectAttributeValue lValue in myValues)
                    if (lValue.Key != null && lValue.Key.ToLower() == aOldKey.ToLower())
                        lValue.Key = aNewKey;
        }

        /// <summary>
        /// Clears the values whose key is not in the specified list of keys.
        /// </summary>
        public void ClearValues(List<string> someKeys)
        {

            if (someKeys == null)
                return;

            // i is stepped back after RemoveAt so the item shifted into the freed slot is still
            // checked. Unlike the lookups, this compares keys case-sensitively.
            for (int i = 0; i < Values.Count; i++)
            {
                if (!someKeys.Contains(Values[i].Key))
                {
                    Values.RemoveAt(i);
                    i--;
                }
            }

        }

        /// <summary>
        /// Gets all the culture names.
        /// </summary>
        public static CultureInfo[] GetAllUICultureInformation()
        {
            return CultureInfo.GetCultures(CultureTypes.AllCultures);
        }

        /// <summary>
        /// Gets the existing keys.
        /// </summary>
        public List<string> GetExistingKeys()
        {
            List<string> lExistingKeys = new List<string>();

            foreach (GlobalObjectAttributeValue lGlobalObjectAttributeValue in Values)
            {
                // Keys are lowered, so "EN" and "en" are listed once. A null key throws here.
                if (lExistingKeys.Contains(lGlobalObjectAttributeValue.Key.ToLower()) == false)
                    lExistingKeys.Add(lGlobalObjectAttributeValue.Key.ToLower());
            }

            return lExistingKeys;
        }



        /// <summary>
        /// Gets the label corresponding to the key aKey. If the key is not found, checks alternate key aAlternateKey.
        /// </summary>
        public string GetLabel(string aKey, string aAlternateKey = null)
        {

            GlobalObjectAttributeValue lGlobalObjecttAttributeValue = GetGlobalObjectAttributeKey(aKey);

            if (lGlobalObjecttAttributeValue != null)
                return lGlobalObjecttAttributeValue.Label;

            // Only one level of fallback; the alternate key takes no further alternate, and "" is
            // returned when neither is found.
            if (aAlternateKey != null)
                return this.GetLabel(aAlternateKey);

            return "";

        }

        /// <summary>
        /// Gets the label corresponding to the '*' key.
        /// </summary>
        public string GetLabel()
        {

            GlobalObjectAttributeValue lGlobalObjecttAttributeValue = GetGlobalObjectAttributeKey("*");

            if (lGlobalObjecttAttributeValue != null)
                return lGlobalObjecttAttributeValue.Label;

            return "";

        }

        /// <summary>
        /// Gets the GlobalObjectAttributeValue corresponding to the key aKey
        /// </summary>
        private GlobalObjectAttributeValue GetGlobalObjectAttributeKey(string aKey)
        {
            if (aKey != null)
                foreach (GlobalObjectAttributeValue lGlobalObjectAttributeValue in Values)
                    if (lGlobalObjectAttributeValue.Key != null && lGlobalObjectAttributeValue.Key.ToUpper().Equals(aKey.ToUpper()))
                        return lGlobalObjectAttributeValue;


            return null;

        }

        /// <summary>
        /// Indicates if the key aKey is present in the list.
        /// </summary>
        public bool HasKey(string aKey)
        {
            if (aKey != null)
                foreach (GlobalObjectAttributeValue lGlobalObjectAttributeValue in Values)
                    if (lGlobalObjectAttributeValue.Key != null && lGlobalObjectAttributeValue.Key.ToUpper().Equals(aKey.ToUpper()))
                        return true;


            return false;
        }

        /// <summary>
        /// Gets a the string of aNodeName nodes (values, including add.value).
        /// </summary>
        public string GetTextNode(string aNodeName, string aIndent)
        {
            string lResultText = "";

            lResultText += aIndent + aNodeName + "\n";
            lResultText += "\t" + aIndent + aNodeName + ":values\n";

            foreach (GlobalObjectAttributeValue lGlobalObjectAttributeValue in Values)
                lResultText += lGlobalObjectAttributeValue.GetTextNode(aNodeName + ":values", "\t\t" + aIndent);

            return lResultText;
        }

        /// <summary>
        /// Gets the string XML representation of this instance.
        /// </summary>
        public string ToXml()
        {
            string lResult = "";
            StringWriter lStringWriter = null;

            try
            {
                XmlSerializer lXmlSerializer = new XmlSerializer(this.GetType());
                lStringWriter = new StringWriter();
                lXmlSerializer.Serialize(lStringWriter, this);
                lResult = lStringWriter.ToString();

            }
            catch { }
            finally
            {
                if (lStringWriter != null)
                    lStringWriter.Close();
            }

            return lResult;
        }

        /// <summary>
        /// Loads a GlobalObjectAttribute from a file, and the corresponding xsd file. The results of this operation are stored in the TaskLog.
        /// </summary>
        public static GlobalObjectAttribute Load(string aFilePath, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            GlobalObjectAttribute lGlobalObjectAttribute = null;
            string lPath = aFilePath;

            try
            {
                if (aIsCheckXml)
                {
                    XDocument lXDocument = XDocument.Load(XmlReader.Create(lPath, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                    // Given null, the loader creates the set and returns it.
                    XmlSchemaSet lXmlSchemaSet = null;
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, System.Reflection.Assembly.Load(new AssemblyName("raldelio")),
                        new List<string>() {"raldelio.data.xsd.TaskLog.xsd","raldelio.data.xsd.TaskResult.xsd","raldelio.data.xsd.Task.xsd",
                                            "raldelio.data.xsd.GlobalObjectAttribute.xsd","raldelio.data.xsd.GlobalObjectAttributeValue.xsd",
                                            "raldelio.data.xsd.ObjectDetail.xsd","raldelio.data.xsd.ObjectAttribute.xsd","raldelio.data.xsd.ObjectAttributeValueType.xsd"});

                    lXDocument.Validate(lXmlSchemaSet, delegate(object sender, ValidationEventArgs e)
                    {
                        // Each validation message is logged as fatal, which then stops
                        // deserialization below.
                        aLoadTaskLog.AddTaskError("File '" + lPath + "' not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", e.Message);
                    });
                }

                // The check covers the whole log passed in, so errors already in it before this
                // call also stop loading.
                if (!aLoadTaskLog.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer lXmlSerializer = new XmlSerializer(typeof(GlobalObjectAttribute));
                    StreamReader lStreamReader = new StreamReader(lPath);
                    lGlobalObjectAttribute = (GlobalObjectAttribute)lXmlSerializer.Deserialize(XmlReader.Create(lStreamReader));
                }

            }
            catch (Exception lException)
            {
                aLoadTaskLog.AddTaskException(lException, TaskResult.TaskResultCriticality.VeryHigh, "");
            }

            return lGlobalObjectAttribute;

        }

        /// <summary>
        /// Loads a GlobalObjectAttribute from an xml string, and the corresponding xsd file
        /// </summary>
        public static GlobalObjectAttribute LoadFromXmlString(string aXmlString, bool aIsCheckXml, TaskLog aLoadTaskLog)
        {
            GlobalObjectAttribute lGlobalObjectAttribute = null;

            // A separate log collects this call's results, so earlier entries in aLoadTaskLog do
            // not stop loading; it is merged afterwards only when aLoadTaskLog is not null.
            TaskLog lTaskLogResult = new TaskLog(TaskLog.LogMode.Manual);
            try
            {
                if (aIsCheckXml)
                {
                    XDocument lXDocument = XDocument.Load(XmlReader.Create(new StringReader(aXmlString), new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                    XmlSchemaSet lXmlSchemaSet = null;
                    lXmlSchemaSet = XsdLoader.LoadXmlSchemaSet(lXmlSchemaSet, System.Reflection.Assembly.Load(new AssemblyName("raldelio")),
                        new List<string>() {"raldelio.data.xsd.TaskLog.xsd","raldelio.data.xsd.TaskResult.xsd","raldelio.data.xsd.Task.xsd",
                                            "raldelio.data.xsd.GlobalObjectAttribute.xsd","raldelio.data.xsd.GlobalObjectAttributeValue.xsd",
                                            "raldelio.data.xsd.ObjectDetail.xsd","raldelio.data.xsd.ObjectAttribute.xsd","raldelio.data.xsd.ObjectAttributeValueType.xsd"});
                    lXDocument.Validate(lXmlSchemaSet, delegate(object sender, ValidationEventArgs e)
                    {
                        lTaskLogResult.AddTaskError("Xml String not valid.", TaskResult.TaskResultCriticality.VeryHigh, "", e.Message);
                    });
                }

                if (!lTaskLogResult.HasTaskErrorsOrExceptionsOrWarnings())
                {
                    XmlSerializer lXmlSerializer = new XmlSerializer(typeof(GlobalObjectAttribute));
                    StringReader lStringReader = new StringReader(aXmlString);

                    lGlobalObjectAttribute = (GlobalObjectAttribute)lXmlSerializer.Deserialize(XmlReader.Create(lStringReader));

                }

            }
            catch (Exception lException)
            {
                lTaskLogResult.AddTaskException(lException, TaskResult.TaskResultCriticality.VeryHigh, "");
            }

            if (aLoadTaskLog != null)
                aLoadTaskLog.AddTaskResults(lTaskLogResult);

            return lGlobalObjectAttribute;

        }

        /// <summary>
        /// Clones the current GlobalObjectAttribute.
        /// </summary>
        public GlobalObjectAttribute Clone()
        {
            GlobalObjectAttribute lClonedGlobalObjectAttribute = new GlobalObjectAttribute();

            // Each value is cloned, so changes to the copy's values do not reach this instance.
            foreach (GlobalObjectAttributeValue lGlobalObjectAttributeValue in this.myValues)
                lClonedGlobalObjectAttribute.AddValue(lGlobalObjectAttributeValue.Clone());

            return lClonedGlobalObjectAttribute;
        }

    }

}
