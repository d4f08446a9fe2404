/*
 * Describes how one piece of information is configured for a target: target and group ids and
 * titles, format and kind names, a requirement level, two lists of specification levels, and
 * references to a schema and a settings object. It serializes to XML, and as a MarshalByRefObject
 * whose lease never expires it can be used across application domains. The schema and settings are
 * held inside InformationReference objects. The Set methods create that reference on first use and
 * may also store the object's XML, while the Get methods cast the stored object back. Clone and
 * Repair copy fields between statements, creating new lists but sharing title and reference
 * objects.
 */
#pragma warning disable 1591 // Disables missing documentation warning

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using raldelio.data.@global;
using raldelio.data.information;
using raldelio.data.references;
using raldelio.data.schema;
using raldelio.data.settings;
using raldelio.system.tracking;

namespace raldelio.data.configuration
{
	/// <summary>
	/// Represents the information configuration statement.
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "informationConfigurationStatement", Namespace = "http://www.w3.org/2001/dkm.xsd", IsNullable = false)]
	[XmlTypeAttribute("InformationConfigurationStatement", Namespace = "http://www.w3.org/2001/dkm.xsd")]
	public class InformationConfigurationStatement : System.MarshalByRefObject
	{

		#region Properties

		[XmlElement("targetGroupId")]
		public string TargetGroupId {

			get {
				return myTargetGroupId;
			}

			set {
				myTargetGroupId = value;
			}
		}

		[XmlElement("targetGroupTitle")]
		public GlobalObjectAttribute TargetGroupTitle {

			get {
				return myTargetGroupTitle;
			}

			set {
				myTargetGroupTitle = value;
			}
		}

		[XmlElement("targetId")]
		public string TargetId {

			get {
				return myTargetId;
			}

			set {
				myTargetId = value;
			}
		}

		[XmlElement("targetKind")]
		public string TargetKind {

			get {
				return myTargetKind;
			}

			set {
				myTargetKind = value;
			}
		}

		[XmlElement("targetTitle")]
		public GlobalObjectAttribute TargetTitle {

			get {
				return myTargetTitle;
			}

			set {
				myTargetTitle = value;
			}
		}

		[XmlElement("schemaVariantId")]
		public string SchemaVariantId {

			get {
				return mySchemaVariantId;
			}

			set {
				mySchemaVariantId = value;
			}
		}

		[XmlElement("informationFormatUniqueName")]
		public string InformationFormatUniqueName {

			get {
				return myInformationFormatUniqueName;
			}

			set {
				myInformationFormatUniqueName = value;
			}
		}

		[XmlElement("settingsRequirementLevel")]
		public InformationRequirementLevel SettingsRequirementLevel {

			get {
				return mySettingsRequirementLevel;
			}

			set {
				mySettingsRequirementLevel = value;
			}
		}

		[XmlElement("schemaReference")]
		public InformationReference SchemaDefinitionReference {

			get {
				return mySchemaDefinitionReference;
			}

			set {
				mySchemaDefinitionReference = value;
			}
		}

		[XmlElement("settingsDefinitionReference")]
		public InformationReference SettingsDefinitionReference {

			get {
				return mySettingsDefinitionReference;
			}

			set {
				mySettingsDefinitionReference = value;
			}
		}

		[XmlElement("informationKindUniqueName")]
		public string InformationKindUniqueName {

			get {
				return myInformationKindUniqueName;
			}

			set {
				myInformationKindUniqueName = value;
			}
		}

		[XmlArray("settingsSpecificationLevels")]
		[XmlArrayItem("add.level")]
		public List<InformationSpecificationLevel> SettingsSpecificationLevels {

			get {
				return mySettingsSpecificationLevels;
			}

			set {
				mySettingsSpecificationLevels = value;
			}
		}

		[XmlArray("schemaSpecificationLevels")]
		[XmlArrayItem("add.level")]
		public List<InformationSpecificationLevel> SchemaSpecificationLevels {

			get {
				return mySchemaSpecificationLevels;
			}

			set {
				mySchemaSpecificationLevels = value;
			}
		}
		#endregion Properties

		#region Member Variables

		/// <summary>
		/// These four fields have no initializer, so they are null until set; the schema and
		/// settings getters check for that.
		/// </summary>
		private string myTargetKind;
		private InformationReference mySchemaDefinitionReference;
		private InformationReference mySettingsDefinitionReference;
		private string mySchemaVariantId;
		private string myTargetGroupId = "";
		private GlobalObjectAttribute myTargetGroupTitle = new GlobalObjectAttribute();
		private string myTargetId = "";
		private GlobalObjectAttribute myTargetTitle = new GlobalObjectAttribute();
		private string myInformationFormatUniqueName = "";
		private string myInformationKindUniqueName = "";
		/// <summary>
		/// Evaluated for every new instance, including those made by XmlSerializer through the
		/// parameterless constructor. The integer read at index 3 is cast straight to the enum.
		/// </summary>
		private InformationRequirementLevel mySettingsRequirementLevel = (InformationRequirementLevel)ResourceAccessor.ReadIntAt(3);
		private List<InformationSpecificationLevel> mySettingsSpecificationLevels = new List<InformationSpecificationLevel>();
		private List<InformationSpecificationLevel> mySchemaSpecificationLevels = new List<InformationSpecificationLevel>();
		#endregion Member Variables

		#region Constructors

		public InformationConfigurationStatement()
		{
		}

		/// <summary>
		/// Stores the given lists themselves, not copies, so later changes by the caller show here.
		/// Clone and Repair pass these lists to the List constructor, so they must not be null.
		/// </summary>
		public InformationConfigurationStatement(List<InformationSpecificationLevel> someSettingsSpecificationLevels, List<InformationSpecificationLevel> someSchemaSpecificationLevels)
		{
			SettingsSpecificationLevels = someSettingsSpecificationLevels;
			SchemaSpecificationLevels = someSchemaSpecificationLevels;
		}
		#endregion Constructors

		#region Methods

		/// <summary>
		/// A null lease means the remoting runtime never times out a proxy to this object.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		public virtual InformationConfigurationStatement Clone()
		{
			// Both lists are copied into new List instances, so adding to the clone's lists leaves
			// the original alone. The titles and the two references are the same objects in both
			// statements.
			InformationConfigurationStatement lClone = new InformationConfigurationStatement();

			lClone.InformationFormatUniqueName = InformationFormatUniqueName;
			lClone.InformationKindUniqueName = InformationKindUniqueName;
			lClone.SettingsRequirementLevel = SettingsRequirementLevel;
			lClone.SettingsDefinitionReference = SettingsDefinitionReference;
			lClone.SettingsSpecificationLevels = new List<InformationSpecificationLevel>(SettingsSpecificationLevels);
			lClone.TargetGroupId = TargetGroupId;
			lClone.TargetGroupTitle = TargetGroupTitle;
			lClone.TargetId = TargetId;
			lClone.TargetKind = TargetKind;
			lClone.TargetTitle = TargetTitle;
			lClone.SchemaDefinitionReference = SchemaDefinitionReference;
			lClone.SchemaSpecificationLevels = new List<InformationSpecificationLevel>(SchemaSpecificationLevels);

			return lClone;
		}

		/// <summary>
		/// Overwrites only the target fields, the requirement level and the two specification lists
		/// (as new lists) from the given statement. This instance keeps its own names and
		/// references. A null argument changes nothing, and the returned TaskLog is always a fresh,
		/// empty one.
		/// </summary>
		public TaskLog Repair(InformationConfigurationStatement aInformationConfigurationStatement)
		{
			TaskLog lTaskLog = new TaskLog();

			if (aInformationConfigurationStatement != null)
			{
				mySchemaSpecificationLevels = new List<InformationSpecificationLevel>(aInformationConfigurationStatement.SchemaSpecificationLevels);
				mySettingsRequirementLevel = aInformationConfigurationStatement.SettingsRequirementLevel;
				mySettingsSpecificationLevels = new List<InformationSpecificationLevel>(aInformationConfigurationStatement.SettingsSpecificationLevels);
				myTargetGroupId = aInformationConfigurationStatement.TargetGroupId;
				myTargetGroupTitle = aInformationConfigurationStatement.TargetGroupTitle;
				myTargetId = aInformationConfigurationStatement.TargetId;
				myTargetKind = aInformationConfigurationStatement.TargetKind;
				myTargetTitle = aInformationConfigurationStatement.TargetTitle;
			}

			return lTaskLog;
		}

		public BaseDataSchema GetSchemaObject()
		{
			if (SchemaDefinitionReference == null)
			{
				return null;
			}

			// The as cast yields null when the referenced object is not a BaseDataSchema, as well
			// as when there is no reference.
			return SchemaDefinitionReference.Object as BaseDataSchema;
		}

		public void SetSchemaObject(BaseDataSchema aBaseDataSchema, InformationReferenceSourceKind aDataSourceKind = InformationReferenceSourceKind.XmlString)
		{
			// The source kind is taken from the argument only when the reference is created. For
			// example, a first call with XmlString fixes that kind, and later calls passing
			// another kind keep XmlString.
			if (mySchemaDefinitionReference == null)
			{
				mySchemaDefinitionReference = new InformationReference(aDataSourceKind);
			}

			mySchemaDefinitionReference.Object = aBaseDataSchema;

			// Only when the reference's kind number equals the value read at index 13 is
			// DataString refreshed, with the schema's XML, or "" for a null schema.
			if ((int)mySchemaDefinitionReference.SourceKind == ResourceAccessor.ReadIntAt(13))
			{
				mySchemaDefinitionReference.DataString = aBaseDataSchema == null ? "" : aBaseDataSchema.ToXml();
			}
		}

		public System.Type GetSchemaObjectType()
		{
			object lSchemaObject = GetSchemaObject();

			// Null when there is no reference or the object is not a schema.
			if (lSchemaObject == null)
			{
				return null;
			}

			return lSchemaObject.GetType();
		}

		public FormatSettings GetSettingsObject()
		{
			if (SettingsDefinitionReference == null)
			{
				return null;
			}

			return SettingsDefinitionReference.Object as FormatSettings;
		}

		public void SetSettingsObject(FormatSettings aFormatSettings, InformationReferenceSourceKind aDataSourceKind = InformationReferenceSourceKind.XmlString)
		{
			// Same first-use rule as SetSchemaObject: a later aDataSourceKind does not change an
			// existing reference.
			if (mySettingsDefinitionReference == null)
			{
				mySettingsDefinitionReference = new InformationReference(aDataSourceKind);
			}

			mySettingsDefinitionReference.Object = aFormatSettings;

			// Keeps DataString in step with the new settings only for the kind number read at
			// index 13.
			if ((int)mySettingsDefinitionReference.SourceKind == ResourceAccessor.ReadIntAt(13))
			{
				mySettingsDefinitionReference.DataString = aFormatSettings == null ? "" : aFormatSettings.ToXml();
			}
		}

		public string GetSettingsObjectStringValue(string aName)
		{
			if (mySettingsDefinitionReference == null || mySettingsDefinitionReference.Object == null)
			{
				return "";
			}

			// The referenced object must be a FormatSettings here; any other type leaves
			// lFormatSettings null before the lookup.
			FormatSettings lFormatSettings = mySettingsDefinitionReference.Object as FormatSettings;

			return lFormatSettings.GetSettingStringValue(aName);
		}

		public object GetSettingsObjectValue(string aName)
		{
			if (mySettingsDefinitionReference == null || mySettingsDefinitionReference.Object == null)
			{
				// Returns an empty string, not null, when no settings object is held, so callers
				// always receive an object.
				return "";
			}

			FormatSettings lFormatSettings = mySettingsDefinitionReference.Object as FormatSettings;

			return lFormatSettings.GetSettingObjectValue(aName);
		}

		public System.Type GetSettingsObjectType()
		{
			object lSettingsObject = GetSettingsObject();

			// Null when there is no reference or the object is not a FormatSettings.
			if (lSettingsObject == null)
			{
				return null;
			}

			return lSettingsObject.GetType();
		}
		#endregion Methods
	}
}
