/*
 * ObjectAttribute keeps a named, typed attribute whose values live as a list of storage strings.
 * ConvertObjectToStorageString turns objects into that text on the way in, and
 * ConvertStorageStringToObject parses it back on the way out, both steered by
 * InformationCarrierKind and ValueType. Every setter passes each string through the value
 * constraint statement and stores the default value in place of a rejected one. Readers either
 * return literal values, with the default filling gaps, or evaluate the first stored string or the
 * Script as DataExpression script text. Update, Repair and Clone copy groups of members chosen by
 * ObjectAttributeArea; Repair also prunes values and settles the configuration, and Check gathers
 * value, configuration and metadata results into a TaskLog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Xml.Serialization;

using raldelio.business.entities;
using raldelio.business.universe;
using raldelio.data.configuration;
using raldelio.data.controls;
using raldelio.data.database;
using raldelio.data.emails;
using raldelio.data.information;
using raldelio.data.references;
using raldelio.data.repository;
using raldelio.data.schema;
using raldelio.data.settings;
using raldelio.system.script;
using raldelio.system.tracking;

namespace raldelio.data.objects
{
    /// <summary>
    /// XmlSerializer writes and reads the class under the root element "attribute", and only public
    /// properties shape the document. ObjectValues and ObjectValue are ignored there, so after
    /// loading only Values carries the data.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "attribute", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
    [XmlType("ObjectAttribute", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public class ObjectAttribute : BaseObject {

        #region Constructors & Destructor

        /// <summary>
        /// Every other constructor ends here through the parameterless one, which hands its prefix
        /// and business entity to BaseObject.
        /// </summary>
        public ObjectAttribute(string aNamePreffix, BasicBusinessEntity aBasicBusinessEntity) : base(aNamePreffix, aBasicBusinessEntity) { }
        /// <summary>
        /// With BasicBusinessEntity.None, BusinessEntityUniqueName falls back to its stored string
        /// instead of an entity name.
        /// </summary>
        public ObjectAttribute() : this("Attribute_", BasicBusinessEntity.None) { }
        /// <summary>
        /// The value type is set before any value is stored, because storage conversion and
        /// validation both depend on it.
        /// </summary>
        public ObjectAttribute(ObjectAttributeValueType aValueType) : this() {
            myValueType = aValueType;
        }
        public ObjectAttribute(string aName, ObjectAttributeValueType aValueType) : this(aValueType) {
            Name = aName;
        }
        /// <summary>
        /// Order matters here. When the object is an InformationCarrier, its Kind is copied before
        /// ObjectValue is assigned, so a repository file, database table or email takes the XML
        /// branch of the conversion rather than ToString. Assigning ObjectValue replaces Values
        /// with one constraint-checked entry, or with the default when that entry is rejected.
        /// </summary>
        public ObjectAttribute(string aName, object aObject, ObjectAttributeValueType aValueType = ObjectAttributeValueType.Text) : this(aValueType) {
            Name = aName;

            if (aObject is InformationCarrier) {
                myInformationCarrierKind = ((InformationCarrier)aObject).Kind;
            }

            ObjectValue = aObject;

            myValueType = aValueType;
        }

        #endregion

        #region methods
        /// <summary>
        /// Resets both the stored values and the default but leaves Script, constraints and carrier
        /// kind untouched, so GetStringValue can still return a script result afterwards.
        /// </summary>
        public void Clear() {
            myValues = new List<String>();
            myDefaultValue = "";
        }
        /// <summary>
        /// Unlike Clear, the default value survives, so readers keep returning it while Values is
        /// empty.
        /// </summary>
        public void ClearValues() {
            myValues = new List<String>();
        }
        /// <summary>
        /// For the three carrier kinds the list ends with one entry: the XML of a freshly built
        /// empty object, added through AddValue and so through the constraint check. For Data, and
        /// any other kind, the list is left empty.
        /// </summary>
        public void InitializeValue() {
            ClearValues();
            switch (InformationCarrierKind) {
                case InformationCarrier.InformationCarrierKind.RepositoryFile:
                    AddValue(new RepositoryFile());
                    break;
                case InformationCarrier.InformationCarrierKind.DatabaseTable:
                    AddValue(new DatabaseTable());
                    break;
                case InformationCarrier.InformationCarrierKind.Email:
                    AddValue(new Email());
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Replaces the whole list with exactly one entry. The object is first turned into storage
        /// text, then the constraint statement decides; a rejected value is replaced by the
        /// default, which is not checked again. For example, with a constraint that rejects "abc"
        /// and a default of "0", SetValue((object)"abc") leaves Values as ["0"]. The constraint
        /// statement must not be null here; Repair recreates one when it is missing.
        /// </summary>
        public void SetValue(Object aValue) {
            String tString = ConvertObjectToStorageString(aValue);

            myValues = new List<String>();
            if (myValueConstraintStatement.IsValueAllowed(tString)) {
                myValues.Add(tString);
            } else {
                // The default is already text, so the conversion hands it back unchanged: a string
                // matches none of the carrier, DateTime or Boolean tests and reaches ToString or
                // Convert.ToString.
                myValues.Add(ConvertObjectToStorageString(myDefaultValue));
            }
        }
        /// <summary>
        /// Conversion is skipped, so the caller must pass text already in storage form, such as
        /// "%true()" for a Boolean; "True" is stored exactly as given.
        /// </summary>
        public void SetValue(String aValue) {
            myValues = new List<String>();
            if (myValueConstraintStatement.IsValueAllowed(aValue)) {
                myValues.Add(aValue);
            } else {
                myValues.Add(ConvertObjectToStorageString(myDefaultValue));
            }
        }
        /// <summary>
        /// Each element is converted and checked on its own, and a rejected one is replaced by the
        /// default at the same position, so the result has as many entries as the input. A null
        /// element becomes "" before the check. Example: [1.5, "x"] on a Number attribute whose
        /// constraint rejects "x" and whose default is "0" gives ["1.5", "0"].
        /// </summary>
        public void SetValues(List<Object> someValues) {
            String tString;

            myValues = new List<String>();
            foreach (Object tValue in someValues) {
                tString = ConvertObjectToStorageString(tValue);
                if (myValueConstraintStatement.IsValueAllowed(tString)) {
                    myValues.Add(tString);
                } else {
                    myValues.Add(ConvertObjectToStorageString(myDefaultValue));
                }
            }
        }
        /// <summary>
        /// Filters position for position like the object overload, but keeps each string as it is,
        /// without conversion to storage form.
        /// </summary>
        public void SetValues(List<String> someValues) {
            myValues = new List<String>();
            foreach (String tValue in someValues) {
                if (myValueConstraintStatement.IsValueAllowed(tValue)) {
                    myValues.Add(tValue);
                } else {
                    myValues.Add(ConvertObjectToStorageString(myDefaultValue));
                }
            }
        }
        /// <summary>
        /// Appends without clearing, so earlier values stay. The count is not limited by
        /// MaxValueNumber here; that value only caps reading in GetStringValues and pruning in
        /// Repair.
        /// </summary>
        public void AddValue(Object aValue) {
            String tString = ConvertObjectToStorageString(aValue);
            if (myValueConstraintStatement.IsValueAllowed(tString)) {
                myValues.Add(tString);
            } else {
                myValues.Add(ConvertObjectToStorageString(myDefaultValue));
            }
        }
        /// <summary>
        /// The default must pass the same constraint as the values; a rejected default becomes "",
        /// which readers then treat as no default. The DefaultValue property setter stores its text
        /// without this check.
        /// </summary>
        public void SetDefaultValue(Object aValue) {
            String tString = ConvertObjectToStorageString(aValue);
            if (myValueConstraintStatement.IsValueAllowed(tString)) {
                myDefaultValue = tString;
            } else {
                myDefaultValue = "";
            }
        }
        /// <summary>
        /// Both values are located by their first occurrence in storage form, and nothing changes
        /// unless both are found. Example: Values ["a","b","c"] with "a" and "c" becomes
        /// ["c","b","a"]. Equal inputs find the same index and leave the list as it was.
        /// </summary>
        public void SwitchValues(Object aValue1, Object aValue2) {
            String aString1 = ConvertObjectToStorageString(aValue1);
            String aString2 = ConvertObjectToStorageString(aValue2);
            String tString;
            int tIndex1 = myValues.IndexOf(aString1);
            int tIndex2 = myValues.IndexOf(aString2);
            if ((tIndex1 > -1) & (tIndex2 > -1)) {
                tString = aString1;
                myValues[tIndex1] = aString2;
                myValues[tIndex2] = tString;
            }
        }
        /// <summary>
        /// Only the first matching entry is replaced, and the new text goes in without a constraint
        /// check.
        /// </summary>
        public void UpdateValue(Object aValue1, Object aValue2) {
            String aString1 = ConvertObjectToStorageString(aValue1);
            String aString2 = ConvertObjectToStorageString(aValue2);
            if (myValues.IndexOf(aString1) > -1) {
                myValues[myValues.IndexOf(aString1)] = aString2;
            }
        }
        /// <summary>
        /// List.Remove drops the first match only, so removing "x" from ["x","x"] leaves ["x"]; an
        /// absent value changes nothing.
        /// </summary>
        public void RemoveValue(Object aValue) {
            String tString = ConvertObjectToStorageString(aValue);
            if (myValues.Contains(tString)) {
                myValues.Remove(tString);
            }
        }
        /// <summary>
        /// A null search value, or a case-sensitive request, compares with ==, so null matches only
        /// null entries. Otherwise both sides are lowered with the current culture and null entries
        /// are skipped. For example, Values ["Yes"] matches "yes" by default but not with
        /// aIsCaseSensitive set.
        /// </summary>
        public bool HasValue(String aValue, bool aIsCaseSensitive = false) {
            if (null == aValue || aIsCaseSensitive) {
                return myValues.Any(s => s == aValue);
            } else {
                return myValues.Any(s => s != null && s.ToLower() == aValue.ToLower());
            }
        }
        /// <summary>
        /// Configuration starts as a new statement, so a fresh attribute counts as configured. This
        /// turns false only after Configuration is set to null, as Repair does for the Possible and
        /// NotPossible levels.
        /// </summary>
        public Boolean IsConfigured() {
            return Configuration != null;
        }
        /// <summary>
        /// Any level other than Possible and NotPossible, such as Required, counts as configurable.
        /// </summary>
        public Boolean IsConfigurable() {
            return (ConfigurationRequirementLevel != InformationRequirementLevel.Possible) & (ConfigurationRequirementLevel != InformationRequirementLevel.NotPossible);
        }
        /// <summary>
        /// Returns true only when ValueSpecificationLevels contains Runtime; when the levels list
        /// is null, its getter yields just Application, so the result is false.
        /// </summary>
        public bool IsValueSpecificableOutOfDesign() {
            return ValueSpecificationLevels.Contains(InformationSpecificationLevel.Runtime) | ValueSpecificationLevels.Contains(InformationSpecificationLevel.Runtime) ;
        }
        /// <summary>
        /// Chooses a kind from the requested default and the stored state. With Literal requested,
        /// the answer is Literal only while Values is empty and Script otherwise. With any other
        /// kind, an empty Script gives Script and a non-empty one gives Literal. For example,
        /// Literal with Values ["x"] returns Script.
        /// </summary>
        public DataExpressionKind GetExpressionKind(DataExpressionKind aDataExpressionDefaultKind) {
            switch (aDataExpressionDefaultKind) {
                case DataExpressionKind.Literal:
                    if (Values.Count == 0) {
                        return DataExpressionKind.Literal;
                    } else {
                        return DataExpressionKind.Script;
                    }
                default:
                    if (myScript == "") {
                        return DataExpressionKind.Script;
                    } else {
                        return DataExpressionKind.Literal;
                    }
            }
        }
        /// <summary>
        /// Literal mode converts stored strings back to objects: a value-list attribute returns a
        /// List&lt;object&gt; of every value, and any other attribute returns the first value
        /// alone. Other modes evaluate the first stored string as script text through
        /// DataExpression, using the given interpreter when there is one. Example: an Integer
        /// attribute holding "abc" yields -1 rather than the default, since the failed parse gives
        /// -1 and that is not null.
        /// </summary>
        public object GetValue(DataExpressionKind aDataExpressionDefaultKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null) {
            object tReturned = null;
            switch (aDataExpressionDefaultKind) {
                case DataExpressionKind.Literal:
                    // The list branch returns directly and never reaches the shared fallback at
                    // the end of the method.
                    if (myIsValueList) {
                        List<object> tReturnedList;
                        object tElement;
                        tReturnedList = new List<object>();
                        foreach (String tString in Values) {
                            tElement = ConvertStorageStringToObject(tString);
                            // Each null element, or empty element of a Text attribute, is swapped
                            // for the converted default, so list positions are kept.
                            if ((tElement == null) || (((myValueType == ObjectAttributeValueType.Text) && ((tElement.ToString()) == "")))) {
                                tElement = ConvertStorageStringToObject(myDefaultValue);
                            }

                            tReturnedList.Add(tElement);
                        }

                        // An empty list still yields one element, the converted default, which may
                        // itself be null.
                        if (tReturnedList.Count == 0) {
                            tReturnedList.Add(ConvertStorageStringToObject(myDefaultValue));
                        }

                        return tReturnedList;
                    } else {
                        if (myValues.Count > 0) {
                            tReturned = ConvertStorageStringToObject(myValues[0]);
                        }
                    }
                    break;
                default:
                    if (myValues.Count > 0) {
                        if (aScriptInterpreter == null) {
                            // Only the first stored string is treated as script text; further
                            // values are ignored in this mode.
                            tReturned = new DataExpression("", myValues[0]).GetValue(DataExpressionKind.Script, someInterpretationVariables);
                        } else {
                            tReturned = new DataExpression("", myValues[0]).GetValue(DataExpressionKind.Script, aScriptInterpreter, someInterpretationVariables);
                        }
                    }
                    break;
            }
            // Guards both the literal and the script result. For example, a Text attribute whose
            // first value is "" returns its default, while a Number attribute holding "" returns 0
            // from the failed parse and keeps it.
            if ((tReturned == null) || (((myValueType == ObjectAttributeValueType.Text) && ((tReturned.ToString()) == "")))) {
                tReturned = ConvertStorageStringToObject(myDefaultValue);
            }

            return tReturned;
        }
        public List<object> GetValues(DataExpressionKind aDataExpressionDefaultKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null) {
            List<object> tValues = new List<object>();
            List<String> tStringValues = GetStringValues(aDataExpressionDefaultKind, aScriptInterpreter, someInterpretationVariables);
            foreach (String tString in tStringValues)
            {
                tValues.Add(ConvertStorageStringToObject(tString));
            }


            return tValues;
        }
        /// <summary>
        /// Unlike GetValue, a non-empty Script wins over every mode and every stored value. Without
        /// a script, Literal mode returns the first value, or the default when there is no value or
        /// it is empty; other modes evaluate the first value as script text. Example: Values [""]
        /// with default "n/a" returns "n/a", and with Script set, Values are not read at all.
        /// </summary>
        public string GetStringValue(DataExpressionKind aDataExpressionDefaultKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null) {
            string tReturned = null;

            if (!string.IsNullOrEmpty(myScript)) {
                // The interpreter argument is passed even when null, unlike the value branch
                // below, which switches to the overload without one.
                tReturned = new DataExpression("", myScript).GetValue(DataExpressionKind.Script, aScriptInterpreter, someInterpretationVariables);
            } else {
                switch (aDataExpressionDefaultKind) {
                    case DataExpressionKind.Literal:
                        if (myValues.Count > 0) {
                            tReturned = myValues[0];
                        }
                        if (!string.IsNullOrEmpty(tReturned)) {
                            break;
                        }
                        tReturned = myDefaultValue;
                        break;
                    default:
                        if (myValues.Count > 0) {
                            if (aScriptInterpreter == null) {
                                tReturned = new DataExpression("", myValues[0]).GetValue(DataExpressionKind.Script, someInterpretationVariables);
                            } else {
                                tReturned = new DataExpression("", myValues[0]).GetValue(DataExpressionKind.Script, aScriptInterpreter, someInterpretationVariables);
                            }
                        }
                        break;
                }
            }
            // A null or empty outcome, including an empty script result, is replaced by the
            // default whenever a constraint statement exists.
            if (string.IsNullOrEmpty(tReturned))
            {
                if (myValueConstraintStatement != null)
                {
                    tReturned = myDefaultValue;
                }
            }

            return tReturned;
        }
        /// <summary>
        /// Literal mode reads at most MaxValueNumber values, or all of them when it is -1, and
        /// swaps each empty one for the default. If nothing was collected, it returns the default
        /// alone when that is non-empty. Example: Values ["a","","c"] with maximum 2 and default
        /// "d" give ["a","d"], and maximum 0 gives ["d"]. Other modes return a single entry, the
        /// result of GetStringValue.
        /// </summary>
        public List<string> GetStringValues(DataExpressionKind aDataExpressionDefaultKind = DataExpressionKind.Literal, ScriptInterpreter aScriptInterpreter = null, Hashtable someInterpretationVariables = null) {
            List<string> tStringValues = new List<string>();

            switch (aDataExpressionDefaultKind) {
                case DataExpressionKind.Literal:

                    int tNumberOfValues;
                    // A negative maximum other than -1 makes Math.Min negative, so the loop reads
                    // nothing.
                    if (myMaxValueNumber != -1) {
                        tNumberOfValues = Math.Min(Values.Count, myMaxValueNumber);
                    } else {
                        tNumberOfValues = Values.Count;
                    }

                    for (int i = 0; i < tNumberOfValues; i++) {
                        String tValue = Values[i];
                        if (tValue == "") {
                            tValue = myDefaultValue;
                        }

                        tStringValues.Add(tValue);
                    }
                    if ((tStringValues.Count == 0) & (!string.IsNullOrEmpty(myDefaultValue))) {
                        tStringValues.Add(myDefaultValue);
                    }
                    break;
                default:
                    tStringValues.Add(GetStringValue(aDataExpressionDefaultKind, aScriptInterpreter, someInterpretationVariables));
                    break;
            }

            return tStringValues;
        }
        /// <summary>
        /// This turns a value into the text kept in Values. Null becomes "". A repository file,
        /// database table or email becomes its XML, but only when the carrier kind matches the
        /// object's type. A DateTime uses "yyyy-MM-dd HH:mm:ss" and a Boolean becomes "%true()"
        /// or "%false()". A floating number is written in the invariant culture, such as "1.5".
        /// Anything else goes through ToString, so a bool stored on a Text attribute becomes "True".
        /// </summary>
        private String ConvertObjectToStorageString(Object aObject) {
            String tValue = "";
            if (aObject != null) {
                // Carrier kinds are tested before value types, and each test needs both the kind
                // and the matching object type; a RepositoryFile passed to a Data attribute
                // therefore falls through to ToString.
                if ((InformationCarrierKind == InformationCarrier.InformationCarrierKind.RepositoryFile) & (aObject is RepositoryFile)) {
                    tValue += ((RepositoryFile)aObject).ToXml();
                } else {
                    if ((InformationCarrierKind == InformationCarrier.InformationCarrierKind.DatabaseTable) & (aObject is DatabaseTable)) {
                        tValue += ((DatabaseTable)aObject).ToXml();
                    } else {
                        if ((InformationCarrierKind == InformationCarrier.InformationCarrierKind.Email) & (aObject is Email)) {
                            tValue += ((Email)aObject).ToXml();
                        } else {
                            // The value-type branches also need a matching runtime type, so a
                            // string given to a Date or Boolean attribute is stored unchanged, not
                            // reformatted.
                            if ((myValueType == ObjectAttributeValueType.Date) & (aObject is DateTime)) {
                                tValue += ((DateTime)aObject).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                            } else {
                                if ((myValueType == ObjectAttributeValueType.Boolean) & (aObject is Boolean)) {
                                    tValue += (((Boolean)aObject) ? "%true()" : "%false()");
                                } else {
                                    // Only Number goes through the invariant culture; Integer,
                                    // Text and any unmatched type use plain ToString.
                                    tValue += (myValueType == ObjectAttributeValueType.Number) ? Convert.ToString(aObject, CultureInfo.InvariantCulture) : aObject.ToString();
                                }
                            }
                        }
                    }
                }
            }

            return tValue;
        }
        /// <summary>
        /// Carrier kinds parse the text as XML into a new object, while Data parses by value type.
        /// Failed Number, Integer and Date parses do not throw: Number gives 0, Integer gives -1,
        /// and Date leaves the result null, which lets GetValue fall back to the default. Any
        /// carrier kind not listed returns null.
        /// </summary>
        private Object ConvertStorageStringToObject(String aString, BusinessUniverse aBusinessUniverse = null) {
            object tValue = null;

            switch (InformationCarrierKind) {
                case InformationCarrier.InformationCarrierKind.RepositoryFile:
                    tValue = RepositoryFile.LoadFromXmlString(aString);
                    break;
                case InformationCarrier.InformationCarrierKind.DatabaseTable:
                    tValue = DatabaseTable.LoadFromXmlString(aString);
                    break;
                case InformationCarrier.InformationCarrierKind.Email:
                    tValue = Email.LoadFromXmlString(aString);
                    break;
                case InformationCarrier.InformationCarrierKind.Data:
                    // The read format comes from the constraint statement's "Format" attribute,
                    // else "yyyy-MM-dd HH:mm:ss", the pattern ConvertObjectToStorageString writes.
                    // Parsing is exact and culture-invariant, so stored text with a different
                    // layout, or a custom Format that differs from the written one, does not
                    // parse.
                    if (myValueType == ObjectAttributeValueType.Date) {
                        DateTime tDateTime = default(DateTime);
                        String tFormat = null;
                        if (ValueConstraintStatement != null)
                        {
                            tFormat = ValueConstraintStatement.GetAttributeStringValue("Format", DataExpressionKind.Literal);
                        }

                        if (string.IsNullOrEmpty(tFormat))
                        {
                            tFormat = "yyyy-MM-dd HH:mm:ss";
                        }

                        if (DateTime.TryParseExact(aString, tFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out tDateTime))
                        {
                            tValue = tDateTime;
                        }
                        else
                        {
                            tDateTime = DateTime.MinValue;
                        }
                    } else {
                        // The comparison ignores case: "%true()" and "true" give true, and any
                        // other text, such as "1" or "yes", gives false.
                        if (myValueType == ObjectAttributeValueType.Boolean) {
                            tValue = aString.ToUpper().Equals("%TRUE()") | aString.ToUpper().Equals("TRUE");
                        } else {
                            if (myValueType == ObjectAttributeValueType.Number) {
                                Double tValue2 = 0;
                                // NumberStyles.Float allows a sign, a decimal point and an
                                // exponent but no thousands separator, so "1e3" reads as 1000
                                // while "1,5" fails and becomes 0.
                                if (!Double.TryParse(aString, NumberStyles.Float, CultureInfo.InvariantCulture, out tValue2)) {
                                    tValue2 = 0;
                                }

                                tValue = tValue2;
                            } else {
                                if (myValueType == ObjectAttributeValueType.Integer) {
                                    int tValue2 = -1;
                                    // int.TryParse here follows the current culture, and
                                    // out-of-range text such as "3000000000" fails and gives -1.
                                    if (!int.TryParse(aString, out tValue2)) {
                                        tValue2 = -1;
                                    }

                                    tValue = tValue2;
                                } else {
                                    tValue = aString;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            return tValue;
        }
        /// <summary>
        /// Builds a type-based fallback object. Carrier kinds get an empty carrier object; Data
        /// gets default(DateTime), false, -1 for both Number and Integer (an int even for Number)
        /// or "" for Text; unknown carrier kinds get null.
        /// </summary>
        private Object GetDefaultValue() {
            object tValue = null;

            switch (InformationCarrierKind) {
                case InformationCarrier.InformationCarrierKind.RepositoryFile:
                    tValue = new RepositoryFile();
                    break;
                case InformationCarrier.InformationCarrierKind.DatabaseTable:
                    tValue = new DatabaseTable();
                    break;
                case InformationCarrier.InformationCarrierKind.Email:
                    tValue = new Email();
                    break;
                case InformationCarrier.InformationCarrierKind.Data:
                    if (myValueType == ObjectAttributeValueType.Date) {
                        tValue = default(DateTime);
                    } else {
                        if (myValueType == ObjectAttributeValueType.Boolean) {
                            tValue = false;
                        } else {
                            if (myValueType == ObjectAttributeValueType.Number) {
                                tValue = -1;
                            } else {
                                if (myValueType == ObjectAttributeValueType.Integer) {
                                    tValue = -1;
                                } else {
                                    tValue = "";
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            return tValue;
        }

        
        /// <summary>
        /// Copies the selected groups from another attribute, treating a null list as All. The
        /// format-name and value lists are copied into new lists and the constraint statement is
        /// cloned. Configuration and ValueSpecificationLevels are shared by reference, so later
        /// changes through one attribute show in the other. Unlike Repair, it does not copy
        /// IsReferenceable, Criticity, the value counts or the default, and it normalizes nothing;
        /// the returned log is always empty.
        /// </summary>
        public TaskLog Update(ObjectAttribute aObjectAttribute, List<ObjectAttributeArea> someAttributeAreas)
        {
            TaskLog tReturnedLog = new TaskLog();

            if (someAttributeAreas == null)
            {
                someAttributeAreas = new List<ObjectAttributeArea>() { ObjectAttributeArea.All };
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Identification))
            {
                Name = aObjectAttribute.Name;
                Title = aObjectAttribute.Title;
                Description = aObjectAttribute.Description;
                Id = aObjectAttribute.Id;
            }
            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Indexation))
            {
                GroupId = aObjectAttribute.GroupId;
                Index = aObjectAttribute.Index;
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Information))
            {
                Configuration = aObjectAttribute.Configuration;
                ConfigurationRequirementLevel = aObjectAttribute.ConfigurationRequirementLevel;

                InheritanceLevel = aObjectAttribute.InheritanceLevel;

                AvailableInformationFormatUniqueNames = new List<string>(aObjectAttribute.AvailableInformationFormatUniqueNames);

                InformationKindUniqueName = aObjectAttribute.InformationKindUniqueName;
                InformationCarrierKind = aObjectAttribute.InformationCarrierKind;

                ValueSpecificationLevels = aObjectAttribute.ValueSpecificationLevels;

                IsAllocatable = aObjectAttribute.IsAllocatable;
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.ValueContraints))
            {
                ValueType = aObjectAttribute.ValueType;
                // The source's constraint statement must be non-null, since Clone is called on it
                // directly.
                ValueConstraintStatement = aObjectAttribute.ValueConstraintStatement.Clone();
            }
            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Values))
            {
                // A copy of the list, so later AddValue calls on either attribute do not affect
                // the other.
                Values = new List<String>(aObjectAttribute.Values);
                Script = aObjectAttribute.Script;
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.View))
            {
                ControlType = aObjectAttribute.ControlType;
                ControlWidth = aObjectAttribute.ControlWidth;
            }

            return tReturnedLog;
        }
        /// <summary>
        /// Brings the attribute into a consistent state, optionally copying groups from a template
        /// first. Compared with Update, it also copies IsReferenceable, Criticity, the value counts
        /// and the default, and repairs the existing Configuration from the template instead of
        /// replacing it. It then aligns the configuration's information kind name and prunes Data
        /// values or collapses carrier values to one repaired object. Finally it drops a disallowed
        /// value reference, adds or removes Configuration by requirement level, and copies design
        /// options from the template.
        /// </summary>
        public TaskLog Repair(ObjectAttribute aObjectAttribute = null, List<ObjectAttributeArea> someAttributeAreas = null)
        {
            TaskLog tReturnedLog = new TaskLog();
            // Done first because SetValue, called further down, dereferences the constraint
            // statement without a null test.
            if (myValueConstraintStatement == null)
            {
                myValueConstraintStatement = new ObjectAttributeValueConstraintStatement();
            }
            if (someAttributeAreas == null)
            {
                someAttributeAreas = new List<ObjectAttributeArea>() { ObjectAttributeArea.All };
            }
            if (aObjectAttribute != null)
            {
                if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Identification))
                {
                    Name = aObjectAttribute.Name;
                    Title = aObjectAttribute.Title;
                    Description = aObjectAttribute.Description;
                    Id = aObjectAttribute.Id;
                }
                if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Indexation))
                {
                    GroupId = aObjectAttribute.GroupId;
                    Index = aObjectAttribute.Index;
                }

                if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Information))
                {
                    // When this attribute has no configuration, nothing is copied here; the
                    // requirement-level step further down may then clone the template's
                    // configuration.
                    if (Configuration != null)
                    {
                        Configuration.Repair(aObjectAttribute.Configuration);
                    }

                    ConfigurationRequirementLevel = aObjectAttribute.ConfigurationRequirementLevel;

                    InheritanceLevel = aObjectAttribute.InheritanceLevel;

                    AvailableInformationFormatUniqueNames = new List<string>(aObjectAttribute.AvailableInformationFormatUniqueNames);

                    InformationKindUniqueName = aObjectAttribute.InformationKindUniqueName;
                    InformationCarrierKind = aObjectAttribute.InformationCarrierKind;

                    ValueSpecificationLevels = aObjectAttribute.ValueSpecificationLevels;

                    IsAllocatable = aObjectAttribute.IsAllocatable;

                    IsReferenceable = aObjectAttribute.IsReferenceable;

                    Criticity = aObjectAttribute.Criticity;
                }

                if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.ValueContraints))
                {
                    ValueType = aObjectAttribute.ValueType;
                    ValueConstraintStatement = aObjectAttribute.ValueConstraintStatement.Clone();
                }
                if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Values))
                {
                    Values = new List<String>(aObjectAttribute.Values);
                    Script = aObjectAttribute.Script;

                    MinValueNumber = aObjectAttribute.MinValueNumber;
                    MaxValueNumber = aObjectAttribute.MaxValueNumber;

                    DefaultValue = aObjectAttribute.DefaultValue;
                }

                if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.View))
                {
                    ControlType = aObjectAttribute.ControlType;
                    ControlWidth = aObjectAttribute.ControlWidth;
                }
            }

            // Names are compared ignoring case, so "Doc" and "doc" leave the configuration alone,
            // while a real difference makes the configuration take the attribute's kind name.
            // Nothing happens when either name is null.
            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Information))
            {
                if (Configuration != null)
                {
                    if (Configuration.InformationKindUniqueName != null)
                    {
                        if (InformationKindUniqueName != null)
                        {
                            if (Configuration.InformationKindUniqueName.ToLower() != InformationKindUniqueName.ToLower())
                            {
                                Configuration.InformationKindUniqueName = InformationKindUniqueName;
                            }
                        }
                    }
                }
            }

            int i = 0;
            object tValueObject;
            // Data values are pruned in place, and after RemoveAt the index steps back so the
            // element that slid into place is examined too. An entry goes when its text fails
            // CheckStringValueType or, with a maximum above 1, when its index is greater than the
            // maximum. Example: maximum 2 and five valid values keep indices 0 to 2, so three
            // remain. With a maximum of 1 or -1 only type failures go; an Integer attribute with
            // ["7","x"] keeps ["7"].
            if (myInformationCarrierKind == InformationCarrier.InformationCarrierKind.Data)
            {
                int tMaxValueNumber = -1;
                if (myValueConstraintStatement != null)
                {
                    tMaxValueNumber = myMaxValueNumber;
                }
                for (i = 0; i < myValues.Count; i++)
                {
                    if (
                        ((tMaxValueNumber > 1) & (i > tMaxValueNumber)) ||
                        (!CheckStringValueType(myValues[i]))
                        )
                    {
                        myValues.RemoveAt(i);
                        i -= 1;
                    }
                }
            }
            else
            {
                // i is still 0, so index 0 is removed until one entry is left, which keeps the
                // last value: ["a","b","c"] becomes ["c"].
                while (myValues.Count > 1)
                {
                    myValues.RemoveAt(i);
                }
                // The remaining entry is parsed back into its carrier object; a missing one is
                // replaced by a new empty object, and an existing one is repaired in place.
                tValueObject = GetValue(DataExpressionKind.Literal, null, null);
                switch (myInformationCarrierKind)
                {
                    case InformationCarrier.InformationCarrierKind.RepositoryFile:
                        if (tValueObject == null)
                        {
                            tValueObject = new RepositoryFile();
                        }
                        else
                        {
                            ((RepositoryFile)tValueObject).Repair();
                        }
                        // A set value reference marks repository files and database tables as
                        // Referenced; emails get no such marking.
                        if (myValueReference != null)
                        {
                            ((RepositoryFile)tValueObject).ObjectKind = InformationCarrier.InformationCarrierObjectKind.Referenced;
                        }

                        break;
                    case InformationCarrier.InformationCarrierKind.DatabaseTable:
                        if (tValueObject == null)
                        {
                            tValueObject = new DatabaseTable();
                        }
                        else
                        {
                            ((DatabaseTable)tValueObject).Repair();
                        }
                        if (myValueReference != null)
                        {
                            ((DatabaseTable)tValueObject).ObjectKind =
                                InformationCarrier.InformationCarrierObjectKind.Referenced;
                        }

                        break;
                    case InformationCarrier.InformationCarrierKind.Email:
                        if (tValueObject == null)
                        {
                            tValueObject = new Email();
                        }
                        else
                        {
                            ((Email)tValueObject).Repair();
                        }

                        break;
                    default:
                        break;
                }

                // Stores the repaired object back as XML through SetValue, so it passes the
                // constraint check and is replaced by the default text if rejected.
                SetValue(tValueObject);
            }

            // A non-referenceable attribute may not keep a value reference.
            if ((IsReferenceable == false) & (myValueReference != null))
            {
                myValueReference = null;
            }

            // Possible and NotPossible levels discard any configuration. The Required
            // level gets one when it is missing: a clone of the template's configuration when
            // there is one, otherwise a new empty statement.
            if (((myConfigurationRequirementLevel == InformationRequirementLevel.Possible) | (myConfigurationRequirementLevel == InformationRequirementLevel.NotPossible)) & (myConfiguration != null))
            {
                myConfiguration = null;
            }
            else
            {
                if ((myConfigurationRequirementLevel == InformationRequirementLevel.Required) & (myConfiguration == null))
                {
                    if (aObjectAttribute != null)
                    {
                        if (aObjectAttribute.Configuration != null)
                        {
                            myConfiguration = aObjectAttribute.Configuration.Clone();
                        } else {
                            myConfiguration = new InformationConfigurationStatement();
                        }
                    } else {
                        myConfiguration = new InformationConfigurationStatement();
                    }
                }
            }

            // Design options belong to no area and are replaced with a copy of the template's list
            // only when a template is given.
            if (aObjectAttribute != null) {
                myDesignOptions = new List<string>(aObjectAttribute.DesignOptions);
            }

            // The log comes back empty; Repair adds no results to it.
            return tReturnedLog;
        }
        /// <summary>
        /// Runs the selected check groups, with null meaning All, and gathers every result into one
        /// log. The business universe is used only by the configuration check, whose kind and class
        /// checks are skipped without one. aIsFileExistenceChecked and aResultCodeSuffix affect
        /// only the value checks.
        /// </summary>
        public TaskLog Check(List<ObjectAttributeCheckArea> someObjectAttributeCheckAreas = null, BusinessUniverse aBusinessUniverse = null, bool aIsFileExistenceChecked = false, string aResultCodeSuffix = null) {
            TaskLog tReturnedLog = new TaskLog();

            if (someObjectAttributeCheckAreas == null) {
                someObjectAttributeCheckAreas = new List<ObjectAttributeCheckArea>() { ObjectAttributeCheckArea.All };
            }

            if (someObjectAttributeCheckAreas.Contains(ObjectAttributeCheckArea.All) | someObjectAttributeCheckAreas.Contains(ObjectAttributeCheckArea.Values)) {
                // The value reference is checked before the values themselves, so its results come
                // first in the log.
                if (myValueReference != null) {
                    tReturnedLog.AddTaskResults(myValueReference.Check());
                }

                CheckValues(tReturnedLog, aIsFileExistenceChecked, aResultCodeSuffix);
            }
            
            if (someObjectAttributeCheckAreas.Contains(ObjectAttributeCheckArea.All) | someObjectAttributeCheckAreas.Contains(ObjectAttributeCheckArea.Configuration)) {
                CheckConfiguration(tReturnedLog, aBusinessUniverse);
            }

            if (someObjectAttributeCheckAreas.Contains(ObjectAttributeCheckArea.All) | someObjectAttributeCheckAreas.Contains(ObjectAttributeCheckArea.MetaData)) {
                CheckMetaData(tReturnedLog);
            }

            return tReturnedLog;
        }
        /// <summary>
        /// For Data attributes, the constraint statement checks each stored string with en-US
        /// formatting. Carrier attributes read their first value back through GetValue and check
        /// that object. If the value does not load, a medium-criticality Event is logged with code
        /// "__BADINFORMATIONCARRIERKIND", followed by ":" and the suffix when one is given, as in
        /// "__BADINFORMATIONCARRIERKIND:A1" for suffix "A1". Other carrier kinds are not checked.
        /// </summary>
        private void CheckValues(TaskLog aTaskLog, bool aIsFileExistenceChecked = false, string aResultCodeSuffix = null, BasicObjectDetail aObjectDetail = null) {
            switch (myInformationCarrierKind)
            {
                case InformationCarrier.InformationCarrierKind.Data:
                    foreach (String tValue in myValues)
                    {
                        aTaskLog.AddTaskResults(myValueConstraintStatement.CheckValue(tValue, myValueType, new CultureInfo("en-US"), aResultCodeSuffix, null));
                    }
                    break;
                case InformationCarrier.InformationCarrierKind.RepositoryFile:
                    RepositoryFile tRepositoryFile = (RepositoryFile)GetValue(DataExpressionKind.Literal, null, null);
                    if (tRepositoryFile != null)
                    {
                        aTaskLog.AddTaskResults(tRepositoryFile.Check(aIsFileExistenceChecked));
                    } else {
                        aTaskLog.AddTaskError("Bad information carrier kind.", TaskResult.TaskResultCriticality.Medium, "", "Bad information carrier kind: value is not a repository file.", "__BADINFORMATIONCARRIERKIND" + (aResultCodeSuffix == null ? "" : ":" + aResultCodeSuffix)).Kind = TaskResult.TaskResultKind.Event;
                    }
                    break;
                case InformationCarrier.InformationCarrierKind.DatabaseTable:
                    DatabaseTable tDatabaseTable = (DatabaseTable)GetValue(DataExpressionKind.Literal);
                    if (tDatabaseTable != null)
                    {
                        aTaskLog.AddTaskResults(tDatabaseTable.Check(aIsFileExistenceChecked));
                    }
                    else
                    {
                        aTaskLog.AddTaskError("Bad information carrier kind.", TaskResult.TaskResultCriticality.Medium, "", "Bad information carrier kind: value is not a data base.", "__BADINFORMATIONCARRIERKIND" + (aResultCodeSuffix == null ? "" : ":" + aResultCodeSuffix)).Kind = TaskResult.TaskResultKind.Event;
                    }
                    break;
                case InformationCarrier.InformationCarrierKind.Email:
                    Email tEmail = (Email)GetValue();
                    if (tEmail != null) {
                        aTaskLog.AddTaskResults(tEmail.Check());
                    } else {
                        aTaskLog.AddTaskError("Bad information carrier kind.", TaskResult.TaskResultCriticality.Medium, "", "Bad information carrier kind: value is not a data base.", "__BADINFORMATIONCARRIERKIND" + (aResultCodeSuffix == null ? "" : ":" + aResultCodeSuffix)).Kind = TaskResult.TaskResultKind.Event;
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The branches form one else-if chain, so at most one missing or not-allowed result is
        /// logged, and the business-universe checks run only when none applies. The order is:
        /// required configuration missing, required schema missing, required settings missing, then
        /// a schema or settings present although configuration is NotPossible.
        /// </summary>
        private void CheckConfiguration(TaskLog aTaskLog, BusinessUniverse aBusinessUniverse) {
            if ((ConfigurationRequirementLevel == InformationRequirementLevel.Required) && (Configuration == null))
            {
                aTaskLog.AddTaskError("Configuration missing.",TaskResult.TaskResultCriticality.Medium, "", "Configuration missing.", "CONFIGURATIONMISSING");
            }
            else
            {
                // The && stops before GetSchemaObject unless the level is Required, and for that
                // level the previous branch has already ruled out a null Configuration.
                if ((ConfigurationRequirementLevel == InformationRequirementLevel.Required) && (Configuration.GetSchemaObject() == null))
                {
                    aTaskLog.AddTaskError("Configuration schema missing.",TaskResult.TaskResultCriticality.Medium, "", "Configuration schema missing.", "CONFIGURATIONMISSING");
                }
                else
                {
                    if ((Configuration != null) && (Configuration.SettingsRequirementLevel == InformationRequirementLevel.Required) && (Configuration.GetSettingsObject() == null))
                    {
                        aTaskLog.AddTaskError("Configuration settings missing.", TaskResult.TaskResultCriticality.Medium, "", "Configuration settings missing.", "CONFIGURATIONMISSING");
                    }
                    else
                    {
                        if ((ConfigurationRequirementLevel == InformationRequirementLevel.NotPossible) && (Configuration != null) && (Configuration.GetSchemaObject() != null))
                        {
                            aTaskLog.AddTaskWarning("Attribute configured while configuration is not possible.", TaskResult.TaskResultCriticality.Medium, "", "Configuration is not allowed.");
                        }
                        else
                        {
                            if ((ConfigurationRequirementLevel == InformationRequirementLevel.NotPossible) && (Configuration != null) && (Configuration.GetSettingsObject() != null))
                            {
                                aTaskLog.AddTaskWarning("Attribute settings configured while settings configuration is not possible.", TaskResult.TaskResultCriticality.Medium, "", "Configuration is not allowed.");
                            }
                            else
                            {
                                // With a business universe and a named information kind, that kind
                                // must exist. The schema and settings objects must then have the
                                // same Type.GUID as the classes the universe registers for that
                                // kind and for the chosen format, and matching objects run their
                                // own CheckValidity. The schema and settings checks are
                                // independent, so both can report.
                                if ((aBusinessUniverse != null) && (Configuration != null) && (!string.IsNullOrEmpty(Configuration.InformationKindUniqueName)))
                                {
                                    InformationKind tInformationKind;
                                    tInformationKind = aBusinessUniverse.GetInformationKindWithUniqueName(Configuration.InformationKindUniqueName);
                                    if (tInformationKind == null)
                                    {
                                        aTaskLog.AddTaskWarning("The configuration information kind is unknown.", TaskResult.TaskResultCriticality.Medium, "", "The information kind '" + Configuration.InformationKindUniqueName + "' definied is unknown.");
                                    }
                                    else
                                    {
                                        Type tBusinessObjectType;
                                        if ((Configuration.SchemaDefinitionReference != null) && (Configuration.SchemaDefinitionReference.Object != null))
                                        {
                                            tBusinessObjectType = aBusinessUniverse.GetBusinessObjectType(BasicBusinessEntity.DataSchema, tInformationKind.UniqueName);
                                            if ((tBusinessObjectType == null) || (tBusinessObjectType.GUID != Configuration.GetSchemaObjectType().GUID))
                                            {
                                                aTaskLog.AddTaskError("The configuration schema class is not the expected.", TaskResult.TaskResultCriticality.Medium, "", "The schema class '" + Configuration.InformationKindUniqueName + "' definied is not the proper one.");
                                            }
                                            else
                                            {
                                                aTaskLog.AddTaskResults(((BaseDataSchema)Configuration.SchemaDefinitionReference.Object).CheckValidity());
                                            }
                                        }
                                        if ((Configuration.SettingsDefinitionReference != null) && (Configuration.SettingsDefinitionReference.Object != null))
                                        {
                                            InformationFormat tInformationFormat = tInformationKind.GetFormatWithUniqueName(Configuration.InformationFormatUniqueName);
                                            if (tInformationFormat == null)
                                            {
                                                aTaskLog.AddTaskWarning("The configuration information kind format is unknown.", TaskResult.TaskResultCriticality.Medium, "", "The format '" + Configuration.InformationFormatUniqueName + "' of the information kind '" + Configuration.InformationKindUniqueName + "' definied for the attribute '" + Name + "' is unknown.");
                                            }
                                            else
                                            {
                                                tBusinessObjectType = aBusinessUniverse.GetBusinessObjectType(BasicBusinessEntity.DocumentFormatSettings, tInformationFormat.UniqueName);
                                                if ((tBusinessObjectType == null) || (tBusinessObjectType.GUID != Configuration.GetSettingsObjectType().GUID))
                                                {
                                                    aTaskLog.AddTaskError("The configuration settings class is not the expected.", TaskResult.TaskResultCriticality.Medium, "", "The settings class '" + Configuration.InformationKindUniqueName + "' definied is not the proper one.");
                                                }
                                                else
                                                {
                                                    aTaskLog.AddTaskResults(((FormatSettings)Configuration.SettingsDefinitionReference.Object).CheckValidity());
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PropertyStatement starts as a new ObjectDetail, so this error appears only when it has
        /// been set to null while metadata is Required.
        /// </summary>
        private void CheckMetaData(TaskLog aTaskLog)
        {
            if ((PropertyStatementRequirementLevel == InformationRequirementLevel.Required) & PropertyStatement == null)
            {
                aTaskLog.AddTaskError("Meta data missing.",TaskResult.TaskResultCriticality.Medium, "", "Meta data missing.", "METADATAMISSING");
            }
        }

        /// <summary>
        /// Valide le type de chaque valeur stocké
        /// </summary>
        /// <returns>Si la valeur est valide<br/>False sinon</returns>
        public bool CheckStringValueType() {
            // An empty Values list counts as valid. Carrier attributes test that GetValue loads an
            // object, once per stored string, though GetValue only reads the first. Data
            // attributes test each string against the value type. The & keeps evaluating after a
            // failure, so every value is checked.
            bool tValid = true;

            foreach (string tStringValue in myValues) {
                if (myInformationCarrierKind != InformationCarrier.InformationCarrierKind.Data) {
                    Object tValue = GetValue();
                    tValid = tValid & tValue != null;
                } else {
                    tValid = tValid & CheckStringValueType(tStringValue);
                }
            }

            return tValid;
        }

        /// <summary>
        /// Valide la chaine en fonction du type de valeur de l'attribut
        /// </summary>
        /// <param name="aString">Chaine à valider</param>
        /// <returns>Si la valeur est valide<br/>False sinon</returns>
        public bool CheckStringValueType(string aString) {
            // Each type has its own accepted text form. A Boolean must parse with bool.TryParse,
            // so "True" and "false" pass, or be the stored "%true()" or "%false()". Floating
            // numbers are read with en-US rules, such as "1.5". Real numbers must fit an int. Dates
            // use the current culture. Text, and all non-Generic carriers, always pass.
            CultureInfo tCultureInfo = new CultureInfo("en-US");
            if (myInformationCarrierKind == InformationCarrier.InformationCarrierKind.Data) {
                switch (myValueType) {
                    case ObjectAttributeValueType.Boolean: {
                        Boolean tValue2;
                        // All three tests run because of &, and the text fails only when it is
                        // neither a bool.TryParse form nor one of the two stored markers.
                        if (!bool.TryParse(aString, out tValue2) & !aString.ToUpper().Equals("%TRUE()") & !aString.ToUpper().Equals("%FALSE()")) {
                            return false;
                        }
                    }
                        break;
                    // DateTime.TryParse accepts many layouts, so text that passes here may still
                    // fail the exact-format read in ConvertStorageStringToObject and read back as
                    // the default.
                    case ObjectAttributeValueType.Date: {
                        DateTime tValue1;
                        if (!DateTime.TryParse(aString, out tValue1)) {
                            return false;
                        }
                    }
                        break;
                    case ObjectAttributeValueType.Number: {
                            Double tValue2;
                            // NumberStyles.Float with en-US allows "1.5" and "-2e3" but not
                            // "1,000".
                            if (!double.TryParse(aString, NumberStyles.Float, tCultureInfo.NumberFormat, out tValue2)) {
                                return false;
                            }
                        }
                        break;
                    case ObjectAttributeValueType.Integer: {
                            int tValue2;
                            // int.TryParse follows the current culture, so "12.0" fails.
                            if (!int.TryParse(aString, out tValue2)) {
                                return false;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            return true;
        }
        /// <summary>
        /// Two attributes are compatible when they carry the same kind of information with the same
        /// value type; an empty information kind on either side matches any.
        /// </summary>
        public bool IsCompatibleWith(ObjectAttribute aObjectAttribute) {
            if (aObjectAttribute == null) {
                return false;
            }
            // Kind names compare after ToLower in the current culture, so "Doc" and "doc" are
            // compatible.
            return (InformationCarrierKind == aObjectAttribute.InformationCarrierKind) && (ValueType == aObjectAttribute.ValueType)
                && (String.IsNullOrEmpty(InformationKindUniqueName) || String.IsNullOrEmpty(aObjectAttribute.InformationKindUniqueName)
                    || InformationKindUniqueName.ToLower() == aObjectAttribute.InformationKindUniqueName.ToLower());
        }
        /// <summary>
        /// Overload resolution picks this parameterless version for a plain Clone() call, which
        /// copies every group.
        /// </summary>
        public ObjectAttribute Clone() {
            return Clone(null);
        }
        /// <summary>
        /// Builds a new attribute through the parameterless constructor and copies the selected
        /// groups, with null meaning All. Lists are copied and the constraint statement is cloned,
        /// while Configuration, ValueSpecificationLevels and ValueReference are shared with the
        /// source. UniqueName, IsGlobal, IsReferenceable, IsValueList, PropertyStatement and its
        /// requirement level are not copied and keep the new instance's initial values, as do
        /// groups left out, for example with an empty Values list.
        /// </summary>
        public ObjectAttribute Clone(List<ObjectAttributeArea> someAttributeAreas = null) {
            if (someAttributeAreas == null)
            {
                someAttributeAreas = new List<ObjectAttributeArea>() { ObjectAttributeArea.All };
            }

            ObjectAttribute tReturned = new ObjectAttribute();

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Identification))
            {
                tReturned.Name = Name;
                tReturned.Title = Title;
                tReturned.Description = Description;
                tReturned.Id = Id;
            }
            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Indexation))
            {
                tReturned.GroupId = GroupId;
                tReturned.Index = Index;
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Information))
            {
                tReturned.Configuration = Configuration;
                tReturned.ConfigurationRequirementLevel = ConfigurationRequirementLevel;

                tReturned.InheritanceLevel = InheritanceLevel;

                tReturned.AvailableInformationFormatUniqueNames = new List<string>(AvailableInformationFormatUniqueNames);

                tReturned.InformationKindUniqueName = InformationKindUniqueName;
                tReturned.InformationCarrierKind = InformationCarrierKind;

                tReturned.ValueSpecificationLevels = ValueSpecificationLevels;

                tReturned.IsAllocatable = IsAllocatable;

                tReturned.DesignOptions = new List<string>(DesignOptions);

                tReturned.Criticity = myCriticity;
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.ValueContraints))
            {
                tReturned.ValueType = ValueType;
                tReturned.ValueConstraintStatement = ValueConstraintStatement.Clone();
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.Values))
            {
                tReturned.Values = new List<String>(Values);
                tReturned.Script = Script;

                tReturned.ValueReference = ValueReference;
                tReturned.DefaultValue = myDefaultValue;
                tReturned.MinValueNumber = myMinValueNumber;
                tReturned.MaxValueNumber = myMaxValueNumber;
            }

            if (someAttributeAreas.Contains(ObjectAttributeArea.All) | someAttributeAreas.Contains(ObjectAttributeArea.View))
            {
                tReturned.ControlType = ControlType;
                tReturned.ControlWidth = ControlWidth;
            }

            return tReturned;
        }

        /// <summary>
        /// Renvoi le arbre de code sous forme textuelle.
        /// </summary>
        public String GetTextNode(String aNodeName, String aIndent) {
            // Emits a plain-text tree with one line per item, all after aIndent. The node name
            // comes first, then its name and value type one tab deeper, then "values", and then
            // each value two tabs deeper. The name and values are inserted without escaping, so a
            // quote inside them appears as is. Example: node "a" with Name "x" and value "1"
            // yields lines a, a:name="x", a:valueType=…, a:values and a:values:value="1".
            String tText = "";
            tText += aIndent + aNodeName + "\n";
            tText +=
                "\t" + aIndent + aNodeName + ":name=\"" + Name + "\"\n" +
                "\t" + aIndent + aNodeName + ":valueType=\"" + myValueType.ToString() + "\"\n" +
                "\t" + aIndent + aNodeName + ":values\n";
            foreach (String tValue in Values) {
                tText +=
                    "\t\t" + aIndent + aNodeName + ":values:value=\"" + tValue + "\"\n";
            }

            return tText;
        }

        /// <summary>
        /// Renvoi une valeur de paramétrage
        /// </summary>
        public String GetSettingStringValue(String aName) {
            // Configuration must not be null here; without a settings object the result is "".
            if (Configuration.GetSettingsObject() == null) {
                return "";
            } else {
                return Configuration.GetSettingsObjectStringValue(aName);
            }
        }

        /// <summary>
        /// Renvoi une valeur objet de paramétrage
        /// </summary>
        public Object GetSettingObjectValue(String aName) {
            // Returns the empty string rather than null when no settings object exists, so callers
            // get a String in that case.
            if (Configuration.GetSettingsObject() == null) {
                return "";
            } else {
                return Configuration.GetSettingsObjectValue(aName);
            }
        }

        #endregion
        #region properties

        /// <summary>
        /// Starts at -1 until set, and is written as the XML attribute "index".
        /// </summary>
        private int myIndex = -1;
        [XmlAttribute("index")]
        public int Index {
            get { return myIndex; }
            set { myIndex = value; }
        }

        private String myGroupId = "";
        [XmlElement("groupId")]
        public String GroupId {
            get { return myGroupId; }
            set { myGroupId = value; }
        }

        /// <summary>
        /// An empty stored name makes UniqueName follow Name. XmlSerializer writes the getter's
        /// result, so a saved attribute reloads with that name stored and no longer follows later
        /// Name changes.
        /// </summary>
        private String myUniqueName = "";
        [XmlAttribute("uniqueName")]
        public String UniqueName { get { if ((!String.IsNullOrEmpty(myUniqueName))) { return myUniqueName; } else { return Name; } } set { myUniqueName = value; } }

        /// <summary>
        /// Data is the default carrier, so a new attribute stores plain text values parsed
        /// according to ValueType.
        /// </summary>
        private InformationCarrier.InformationCarrierKind myInformationCarrierKind = InformationCarrier.InformationCarrierKind.Data;

        private String myInformationKindUniqueName = "";
        private List<string> myAvailableInformationFormatUniqueNames = new List<string>();

        private List<InformationSpecificationLevel> myValueSpecificationLevels = new List<InformationSpecificationLevel>();

        private String myBusinessEntityUniqueName = "";
        /// <summary>
        /// Criticity starts at High, and here only Repair and Clone copy it.
        /// </summary>
        private ObjectAttributeValueConstraintStatement.InformationCriticity myCriticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High;

        /// <summary>
        /// MinValueNumber starts at 1; here it is only copied by Repair and Clone.
        /// </summary>
        [XmlElement("minimumValueNumber")]
        public int MinValueNumber { get { return myMinValueNumber; } set { myMinValueNumber = value; } }
        /// <summary>
        /// A maximum of -1 means no cap in GetStringValues, and Repair prunes by the maximum only
        /// when it is above 1.
        /// </summary>
        [XmlElement("maximumValueNumber")]
        public int MaxValueNumber { get { return myMaxValueNumber; } set { myMaxValueNumber = value; } }

        /// <summary>
        /// Starts non-null, so IsConfigured is true and CheckConfiguration sees a configuration
        /// until Repair or the setter removes it.
        /// </summary>
        private InformationConfigurationStatement myConfiguration = new InformationConfigurationStatement();

        /// <summary>
        /// Starts non-null. The value setters dereference it without a null test, so it must stay
        /// non-null; Repair recreates it when missing.
        /// </summary>
        private ObjectAttributeValueConstraintStatement myValueConstraintStatement = new ObjectAttributeValueConstraintStatement();
        [XmlElement("valueConstraintStatement")]
        public ObjectAttributeValueConstraintStatement ValueConstraintStatement { get { return myValueConstraintStatement; } set { myValueConstraintStatement = value; } }

        private ObjectDetail myPropertyStatement = new ObjectDetail();

        private int myMinValueNumber = 1;
        private int myMaxValueNumber = -1;

        /// <summary>
        /// The Values getter recreates the list when it is null, but members that use the field
        /// directly, such as AddValue and HasValue, need it non-null.
        /// </summary>
        private List<String> myValues = new List<String>();

        private String myDefaultValue = "";
        /// <summary>
        /// A non-empty Script takes over GetStringValue in every mode, while GetValue and the
        /// literal mode of GetStringValues ignore it.
        /// </summary>
        private String myScript = "";

        /// <summary>
        /// Starts as an empty list, so ObjectValues returns this list as stored and rebuilds from
        /// Values only when the field is null.
        /// </summary>
        private List<Object> myObjectValues = new List<Object>();

        private DataControlType myControlType = DataControlType.TextBox;

        private List<string> myDesignOptions = new List<string>();


        private String myControlWidth = "";

        [XmlElement("controlWidth")]
        public String ControlWidth { get { return myControlWidth; } set { myControlWidth = value; } }
        [XmlElement("controlType")]
        public DataControlType ControlType { get { return myControlType; } set { myControlType = value; } }

        private bool myIsGlobal;
        [XmlElement("isGlobal")]
        public bool IsGlobal { get { return myIsGlobal; } set { myIsGlobal = value; } }

        private bool myIsAllocatable = false;
        [XmlElement("isAllocatable")]
        public bool IsAllocatable { get { return myIsAllocatable; } set { myIsAllocatable = value; } }

        private InformationRequirementLevel myPropertyStatementRequirementLevel;
        [XmlElement("propertyStatementRequirementLevel")]
        public InformationRequirementLevel PropertyStatementRequirementLevel {
            get { return myPropertyStatementRequirementLevel; }
            set { myPropertyStatementRequirementLevel = value; }
        }

        private InformationRequirementLevel myConfigurationRequirementLevel;
        [XmlElement("configurationRequirementLevel")]
        public InformationRequirementLevel ConfigurationRequirementLevel {
            get { return myConfigurationRequirementLevel; }
            set { myConfigurationRequirementLevel = value; }
        }

        /// <summary>
        /// When false, Repair clears ValueReference.
        /// </summary>
        private bool myIsReferenceable;
        [XmlElement("isReferenceable")]
        public bool IsReferenceable {
            get { return myIsReferenceable; }
            set { myIsReferenceable = value; }
        }

        private InformationInheritanceLevel myInheritanceLevel;
        [XmlElement("inheritanceLevel")]
        public InformationInheritanceLevel InheritanceLevel {
            get { return myInheritanceLevel; }
            set { myInheritanceLevel = value; }
        }

        /// <summary>
        /// Decides storage format, parsing and validation; changing it does not rewrite strings
        /// already stored.
        /// </summary>
        private ObjectAttributeValueType myValueType;
        [XmlElement("valueType")]
        public ObjectAttributeValueType ValueType {
            get { return myValueType; }
            set { myValueType = value; }
        }

        /// <summary>
        /// When true, GetValue in Literal mode returns a List&lt;object&gt; instead of a single
        /// object.
        /// </summary>
        private bool myIsValueList = false;
        [XmlElement("IsValueList")]
        public bool IsValueList {
            get { return myIsValueList; }
            set { myIsValueList = value; }
        }

        /// <summary>
        /// Check validates a set reference first, and a set reference makes Repair mark repository
        /// files and database tables as Referenced.
        /// </summary>
        private InformationReference myValueReference;
        [XmlElement("valueReference")]
        public InformationReference ValueReference {
            get { return myValueReference; }
            set { myValueReference = value; }
        }

        /// <summary>
        /// Stored as given, without the constraint check that SetDefaultValue applies.
        /// </summary>
        [XmlElement("defaultValue")]
        public String DefaultValue {
            get { return myDefaultValue; }
            set { myDefaultValue = value; }
        }

        [XmlElement("script")]
        public String Script {
            get { return myScript; }
            set { myScript = value; }
        }

        [XmlElement("criticity")]
        public ObjectAttributeValueConstraintStatement.InformationCriticity Criticity {
            get { return myCriticity; }
            set { myCriticity = value; }
        }

        [XmlElement("informationKindUniqueName")]
        public String InformationKindUniqueName {
            get { return myInformationKindUniqueName; }
            set { myInformationKindUniqueName = value; }
        }

        /// <summary>
        /// When the inherited BasicBusinessEntity is anything but None, its enum name is returned
        /// and the stored string is ignored.
        /// </summary>
        [XmlElement("businessEntityUniqueName")]
        public String BusinessEntityUniqueName { get { if (BasicBusinessEntity != BasicBusinessEntity.None) { return BasicBusinessEntity.ToString(); } else { return myBusinessEntityUniqueName; } } set { myBusinessEntityUniqueName = value; } }

        /// <summary>
        /// Changing it does not convert stored strings; the next read parses them by the new kind.
        /// </summary>
        [XmlElement("informationCarrierKind")]
        public InformationCarrier.InformationCarrierKind InformationCarrierKind {
            get { return myInformationCarrierKind; }
            set { myInformationCarrierKind = value; }
        }

        [XmlArray("availableInformationFormatUniqueNames")]
        [XmlArrayItem("availableInformationFormatUniqueName")]
        public List<string> AvailableInformationFormatUniqueNames {
            get { return myAvailableInformationFormatUniqueNames; }
            set { myAvailableInformationFormatUniqueNames = value; }
        }

        [XmlIgnore]
        public List<Object> ObjectValues {
            // The getter returns the stored object list when it is non-null, else the converted
            // Values, or an empty list when Values is null. The setter keeps the given list and
            // also rewrites Values from it through SetValues, so each element is converted and
            // constraint-checked.
            get { if (myObjectValues == null) { if (myValues == null) { return new List<Object>(); } else { return GetValues(DataExpressionKind.Literal); } } return myObjectValues; } set { myObjectValues = value; SetValues(value); }
        }
        [XmlIgnore]
        public Object ObjectValue {
            // Reads the first element of ObjectValues, or null. Assigning wraps the value in a
            // one-element list and so replaces all stored values; for example, setting 1.5 on a
            // Number attribute stores ["1.5"].
            get { List<Object> tList = ObjectValues; if (tList != null && tList.Count > 0) { return tList[0]; } else { return null; } } set {
                ObjectValues = new List<Object>() { value };
            }
        }

        [XmlArray("valueSpecificationLevels")]
        [XmlArrayItem("add.level")]
        public List<InformationSpecificationLevel> ValueSpecificationLevels {
            // The fallback list holding Application is built anew on every call and not kept, so
            // items added to it are lost.
            get {
                if (myValueSpecificationLevels == null) {
                    return new List<InformationSpecificationLevel>() { InformationSpecificationLevel.Application };
                } else {
                    return myValueSpecificationLevels;
                }
            }
            set { myValueSpecificationLevels = value; }
        }

        [XmlArray("values")]
        [XmlArrayItem("add.value")]
        public List<String> Values {
            // Replaces a null list, such as one left by the setter, with an empty list that is
            // kept.
            get {
                if (myValues == null) {
                    myValues = new List<String>();
                }
                return myValues;
            }
            set { myValues = value; }
        }

        [XmlArray("designOptions")]
        [XmlArrayItem("add.option")]
        public List<string> DesignOptions {
            get { return myDesignOptions; }
            set { myDesignOptions = value; }
        }

        [XmlElement("configuration")]
        public InformationConfigurationStatement Configuration {
            get { return myConfiguration; }
            set { myConfiguration = value; }
        }

        [XmlElement("propertyStatement")]
        public ObjectDetail PropertyStatement {
            get { return myPropertyStatement; }
            set {
                myPropertyStatement = value;
            }
        }


        #endregion
        #region enums

        /// <summary>
        /// Selects member groups for Update, Repair and Clone; All selects every group, and several
        /// groups may be combined in one list.
        /// </summary>
        public enum ObjectAttributeArea {
            All = 0,
            Identification = 1,
            Indexation = 2,
            Information = 3,
            ValueContraints = 4,
            Values = 5,
            View = 6,
        }

        /// <summary>
        /// Selects the check groups that Check runs; All runs the value, configuration and metadata
        /// checks.
        /// </summary>
        public enum ObjectAttributeCheckArea {
            All = 0,
            Values = 1,
            Configuration = 2,
            MetaData = 3,
        }

        #endregion
    }
}
