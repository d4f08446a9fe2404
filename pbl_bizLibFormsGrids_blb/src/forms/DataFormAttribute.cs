/*
 * Holds the settings for one field on a data form as an XML-serializable object: binding, layout,
 * hint, option lists, navigation and visibility rules. It also holds the field's current entered
 * value. Input comes in through SetValue, which turns the configured null text into a marker and
 * can trim the result. It goes out through GetValue as the raw string, or through GetObjectValue,
 * which hands it to a temporary ObjectAttribute for typed conversion. The option-list lookups
 * translate between displayed text and stored values. Visible, enabled and read-only state come
 * from script expressions when they are set and from plain flags otherwise; Clone copies the
 * settings but shares the expression, query and constraint objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using raldelio.data;
using raldelio.data.controls;
using raldelio.data.database.query;
using raldelio.data.global;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.script;


namespace pbl_bizLibFormsGrids_blb.classes.forms
{
	/// <summary>
	/// Summary description for DataFormAttribute.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlRoot(ElementName="dataFormAttribute", Namespace="http://www.w3.org/2001/galdevio.xsd", IsNullable=false)]
	[System.Xml.Serialization.XmlType("DataFormAttribute", Namespace="http://www.w3.org/2001/galdevio.xsd")]
	public class DataFormAttribute
	{
		/// <summary>
		/// The numbers matter because the constructor casts a DataAccess.GetInt result to this
		/// enum, so renumbering members changes the mode a new instance starts with. Default (0)
		/// means "not set" to the DisplayMode getter, which then reports the default display mode
		/// instead.
		/// </summary>
		public enum AttributeDisplayMode
		{
			Default = 0,
			ShowLabelHorizontally = 1,
			ShowLabelVertically = 2,
			HideLabel = 3,
			HideControl = 4
		}

		/// <summary>
		/// The constructor fills this from a cast of DataAccess.GetInt(2), so member numbers must
		/// stay in step with what that call returns.
		/// </summary>
		public enum DataFormAttributeHintPosition
		{
			Label_Left = 0,
			Label_Right = 1
		}
		
		/// <summary>
		/// This class only stores, serializes and clones the fill mode; none of its methods branch
		/// on it.
		/// </summary>
		public enum AttributeFillMode
		{
			Manual = 0,
			Automatic = 1,
			Database = 2
		}

		/// <summary>
		/// Sets empty strings for bindings and navigation, creates empty option lists and a new
		/// constraint statement, so the lookup methods can loop without null checks. Hint text,
		/// text, height, null value, the default and state expressions, the query and the title
		/// stay null. Several numeric and flag defaults come from DataAccess.GetInt, and each flag
		/// is true for any nonzero result.
		/// </summary>
		public DataFormAttribute()
		{
			// The current tick count serves as a provisional distinct name; two instances made
			// within the same tick get the same name, and Clone or deserialization replace it.
			this.myName = DateTime.Now.Ticks.ToString();
			this.myGroupName = "";
			this.mySectionName = "";

            this.myColumnIndex = DataAccess.GetInt(2);
            this.myControlType = (DataControlType)DataAccess.GetInt(2);
            this.myWidth = "";
            // Starts at -1; nothing in this class reads the length.
            this.myMaxLength = -1;

            this.myIsShowBottomSeparator = DataAccess.GetInt(2) != 0;
            this.myDefaultDisplayMode = (AttributeDisplayMode)DataAccess.GetInt(0);
            this.myBoundDataField = "";
            this.myBoundXmlNodeXPath = "";
            this.myBoundXmlNodeNamespace = "";
            this.myHintPosition = (DataFormAttributeHintPosition)DataAccess.GetInt(2);
            this.myHintPadding = "10px";

            this.myComponentToolTip = "";
            this.myUserRight = "X";

            this.myValue = "";
            this.myIsTrimValue = DataAccess.GetInt(2) != 0;

			this.myDataIdField = "";
			this.myDataTextField = "";

			// Both lists begin empty, so the option and control-option lookups work on a fresh
			// instance.
			this.myAttributeOptions = new List<DataFormAttributeOption>();
			this.myControlOptions = new List<KeyValue>();

			this.myValueConstraintStatement = new ObjectAttributeValueConstraintStatement();

			this.myNavigateUrl = "";
			this.myNavigateSelectionObject = "";
			this.myNavigateSelectionId = "";
			this.myNavigatePersistenceLevel = (InformationPersistenceLevel)DataAccess.GetInt(2);

            this.myIsVisible = DataAccess.GetInt(2) != 0;
            this.myIsEnabled = DataAccess.GetInt(2) != 0;
		}

		#region FIELDS

		private string myName;

		private string myGroupName;
		private string mySectionName;

		private string myHintText;
        /// <summary>
        /// The explicit display mode, which the constructor leaves at Default; while it is Default,
        /// the DisplayMode getter reports myDefaultDisplayMode.
        /// </summary>
        private DataFormAttribute.AttributeDisplayMode myDisplayMode;
        private DataFormAttribute.AttributeDisplayMode myDefaultDisplayMode;
		/// <summary>
		/// The ColumnIndex setter keeps this within bounds, but the constructor writes it directly
		/// without that check.
		/// </summary>
		private int myColumnIndex;

		private DataControlType myControlType;
		private string myWidth;
		private string myHeight;
		private int myMaxLength;

		private bool myIsShowBottomSeparator;

		private string myBoundDataField;
		private string myBoundXmlNodeXPath;
		private string myBoundXmlNodeNamespace;

		/// <summary>
		/// The one reference member that Clone copies through its own Clone instead of sharing it.
		/// </summary>
		private GlobalObjectAttribute myTitle;

		private string myText;
        private string myHintNavigateUrl;
        private string myHintImageRelativeUrl;
        private DataFormAttribute.DataFormAttributeHintPosition myHintPosition;
        private string myHintPadding;

		private bool myIsDefaultTextIntro;

		private string myComponentToolTip;

		private string myUserRight;

		private bool myIsValueList;
		/// <summary>
		/// The current entered value as a raw string, set to "" by the constructor and afterwards
		/// only by SetValue. It holds the literal "%Null()" when the input matched myNullValue.
		/// </summary>
		private string myValue;

        /// <summary>
        /// These default expressions are stored, serialized and passed on by Clone, but never
        /// evaluated in this class.
        /// </summary>
        private DataExpression myDefaultValue;
        private DataExpression myDefaultText;

		private ObjectAttributeValueType myValueType;
		private bool myIsTrimValue;
		/// <summary>
		/// Display text that stands for "no value"; while it is null, SetValue never produces the
		/// null marker.
		/// </summary>
		private string myNullValue;

		private DataFormAttribute.AttributeFillMode myFillMode;

		private bool myIsUpdateDisplay;

		private string myDataIdField;
		private string myDataTextField;
		private DbDataQuerySimple myDataQuery;

		/// <summary>
		/// Searched by text or by value; entries may have a null Text, which the text lookups step
		/// over.
		/// </summary>
		private List<DataFormAttributeOption> myAttributeOptions;

		/// <summary>
		/// Key/value control settings, read by GetControlOptionValue with a case-insensitive key
		/// match.
		/// </summary>
		private List<KeyValue> myControlOptions;
		private string myDefaultOptionValue;
		private string myDefaultOptionText;

		private ObjectAttributeValueConstraintStatement myValueConstraintStatement;

		private string myNavigateUrl;
		
		private string myNavigateSelectionObject;
		private string myNavigateSelectionId;

		private InformationPersistenceLevel myNavigatePersistenceLevel;

        private bool myIsFocus;

        private bool myIsSorted;

        private bool myIsVisible;
        private bool myIsEnabled;
        private bool myIsAlwaysEditable;
        private bool myIsReadOnly;

        private string myLeftAdditionalText;
        private string myRightAdditionalText;

        /// <summary>
        /// When set, these expressions take precedence over myIsVisible, myIsEnabled and
        /// myIsReadOnly in GetIsVisible, GetIsEnabled and GetIsReadOnly.
        /// </summary>
        private DataExpression myIsVisibleExpression;
        private DataExpression myIsEnabledExpression;
        private DataExpression myIsReadOnlyExpression;

        private string myCustomControlTemplate;
        private string myCustomControlId;
		#endregion


		#region PROPERTIES

		[System.Xml.Serialization.XmlAttribute("name")]
		public string Name 
		{
			get { return this.myName; }
			set { this.myName = value; }
        }

        [System.Xml.Serialization.XmlElement("title")]
		public GlobalObjectAttribute Title 
		{
			get { return this.myTitle; }
			set { this.myTitle = value; }
        }

        [System.Xml.Serialization.XmlElement("valueConstraintStatement")]
		public ObjectAttributeValueConstraintStatement ValueConstraintStatement
		{
			get { return this.myValueConstraintStatement; }
			set { this.myValueConstraintStatement = value; }
        }

        [System.Xml.Serialization.XmlElement("boundDataField")]
		public string BoundDataField
		{
			get { return this.myBoundDataField; }
			set { this.myBoundDataField = value; }
		}

		[System.Xml.Serialization.XmlElement("boundXmlNodeXPath")]
		public string BoundXmlNodeXPath 
		{
			get { return this.myBoundXmlNodeXPath; }
			set { this.myBoundXmlNodeXPath = value; }
		}

		[System.Xml.Serialization.XmlElement("boundXmlNodeNamespace")]
		public string BoundXmlNodeNamespace 
		{
			get { return this.myBoundXmlNodeNamespace; }
			set { this.myBoundXmlNodeNamespace = value; }
        }

        [System.Xml.Serialization.XmlElement("IsValueList")]
		public bool IsValueList
		{
			get { return this.myIsValueList; }
			set { this.myIsValueList = value; }
        }

        [System.Xml.Serialization.XmlElement("groupName")]
        public string GroupName
        {
            get { return this.myGroupName; }
            set { this.myGroupName = value; }
        }

        [System.Xml.Serialization.XmlElement("sectionName")]
        public string SectionName
        {
            get { return this.mySectionName; }
            set { this.mySectionName = value; }
        }

        [System.Xml.Serialization.XmlElement("hintText")]
        [Localizable(true)]
        public string HintText
        {
            get { return this.myHintText; }
            set { this.myHintText = value; }
        }

        [System.Xml.Serialization.XmlElement("hintPosition")]
        public DataFormAttributeHintPosition HintPosition
        {
            get { return this.myHintPosition; }
            set { this.myHintPosition = value; }
        }

        [System.Xml.Serialization.XmlElement("hintPadding")]
        public string HintPadding
        {
            get { return this.myHintPadding; }
            set { this.myHintPadding = value; }
        }

        [System.Xml.Serialization.XmlElement("hintNavigateUrl")]
        [Localizable(true)]
        public string HintNavigateUrl
        {
            get { return this.myHintNavigateUrl; }
            set { this.myHintNavigateUrl = value; }
        }

        [System.Xml.Serialization.XmlElement("hintImageRelativeUrl")]
        [Localizable(true)]
        public string HintImageRelativeUrl
        {
            get { return this.myHintImageRelativeUrl; }
            set { this.myHintImageRelativeUrl = value; }
        }

        [System.Xml.Serialization.XmlElement("isDefaultTextIntro")]
        [Localizable(true)]
        public bool IsDefaultTextIntro
        {
            get { return this.myIsDefaultTextIntro; }
            set { this.myIsDefaultTextIntro = value; }
        }

        [System.Xml.Serialization.XmlElement("componentToolTip")]
        [Localizable(true)]
        public string ComponentToolTip
        {
            get { return this.myComponentToolTip; }
            set { this.myComponentToolTip = value; }
        }

        [System.Xml.Serialization.XmlElement("columnIndex")]
        public int ColumnIndex
        {
            get 
            { 
                return this.myColumnIndex; 
            }

            // A value above what DataAccess.GetInt(0) returns is replaced by that result, and a
            // value below what DataAccess.GetInt(2) returns is replaced by that one; anything in
            // between is kept. The upper check runs first.
            set 
            {
                if (value > DataAccess.GetInt(0))
                {
                    this.myColumnIndex = DataAccess.GetInt(0);
                }
                else if (value < DataAccess.GetInt(2))
                {
                    this.myColumnIndex = DataAccess.GetInt(2);
                }
                else
                {
                    this.myColumnIndex = value;
                }
            }
        }
        
        [System.Xml.Serialization.XmlElement("width")]
        public string Width
        {
            get { return this.myWidth; }
            set { this.myWidth = value; }
        }

        [System.Xml.Serialization.XmlElement("height")]
        public string Height
        {
            get { return this.myHeight; }
            set { this.myHeight = value; }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.Xml.Serialization.XmlElement("userRight")]
        public string UserRight
        {
            get { return this.myUserRight; }
            set { this.myUserRight = value; }
        }

        [System.Xml.Serialization.XmlElement("text")]
        [Localizable(true)]
        public string Text
        {
            get { return this.myText; }
            set { this.myText = value; }
        }

        [System.Xml.Serialization.XmlElement("controlType")]
        public DataControlType ControlType
        {
            get { return this.myControlType; }
            set { this.myControlType = value; }
        }

        [System.Xml.Serialization.XmlElement("isShowBottomSeparator")]
        public bool IsShowBottomSeparator
        {
            get { return this.myIsShowBottomSeparator; }
            set { this.myIsShowBottomSeparator = value; }
        }

        [System.Xml.Serialization.XmlElement("displayMode")]
        public DataFormAttribute.AttributeDisplayMode DisplayMode
        {
            // Falls back to myDefaultDisplayMode while the explicit mode is Default. For example,
            // with DisplayMode never set and DefaultDisplayMode = HideLabel, this returns
            // HideLabel. XML serialization and Clone both read this resolved value, so an unset
            // explicit mode does not survive either of them.
            get 
            {
                return (this.myDisplayMode != DataFormAttribute.AttributeDisplayMode.Default) ? this.myDisplayMode : this.myDefaultDisplayMode;
            }

            // Assigning Default brings back the fallback to the default display mode.
            set { this.myDisplayMode = value; }
        }

        [System.Xml.Serialization.XmlElement("defaultDisplayMode")]
        public DataFormAttribute.AttributeDisplayMode DefaultDisplayMode
        {
            get { return this.myDefaultDisplayMode; }
            set { this.myDefaultDisplayMode = value; }
        }

        [System.Xml.Serialization.XmlElement("isUpdateDisplay")]
        public bool IsUpdateDisplay
        {
            get { return this.myIsUpdateDisplay; }
            set { this.myIsUpdateDisplay = value; }
        }

        [System.Xml.Serialization.XmlElement("defaultValue")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public DataExpression DefaultValue
        {
            get { return this.myDefaultValue; }
            set { this.myDefaultValue = value; }
        }

        [System.Xml.Serialization.XmlElement("defaultText")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public DataExpression DefaultText
        {
            get { return this.myDefaultText; }
            set { this.myDefaultText = value; }
        }

        [System.Xml.Serialization.XmlElement("fillMode")]
        public DataFormAttribute.AttributeFillMode FillMode
        {
            get { return this.myFillMode; }
            set { this.myFillMode = value; }
        }
        
        [System.Xml.Serialization.XmlElement("maxLength")]
        [Localizable(true)]
        public int MaxLength
        {
            get { return this.myMaxLength; }
            set { this.myMaxLength = value; }
        }

        [System.Xml.Serialization.XmlElement("defaultOptionValue")]
        [Localizable(false)]
        public string DefaultOptionValue
        {
            get { return this.myDefaultOptionValue; }
            set { this.myDefaultOptionValue = value; }
        }

        [System.Xml.Serialization.XmlElement("defaultOptionText")]
        [Localizable(true)]
        public string DefaultOptionText
        {
            get { return this.myDefaultOptionText; }
            set { this.myDefaultOptionText = value; }
        }

        [System.Xml.Serialization.XmlElement("dataIdField")]
		public string DataIdField
		{
			get { return this.myDataIdField; }
			set { this.myDataIdField = value; }
		}

		[System.Xml.Serialization.XmlElement("dataTextField")]
		public string DataTextField
		{
			get { return this.myDataTextField; }
			set { this.myDataTextField = value; }
		}

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.Xml.Serialization.XmlElement("dataQuery")]
        public DbDataQuerySimple DataQuery
		{
			get { return this.myDataQuery; }
			set { this.myDataQuery = value; }
        }

        [System.Xml.Serialization.XmlArray("options")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.Xml.Serialization.XmlArrayItem("option")]
        public List<DataFormAttributeOption> Options
        {
            get
            {
                return this.myAttributeOptions;
            }
            // Copies the incoming list into a new one, so later changes to the caller's list don't
            // reach this attribute; the option items themselves are shared. Passing null throws
            // ArgumentNullException from the List constructor.
            set
            {
                this.myAttributeOptions = new List<DataFormAttributeOption>(value);
            }
        }

        [System.Xml.Serialization.XmlArray("controlOptions")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.Xml.Serialization.XmlArrayItem("controlOption")]
        public List<KeyValue> ControlOptions
        {
            get
            {
                return this.myControlOptions;
            }
            // Same copy rule as Options: the list is new, the KeyValue items are shared, and null
            // throws.
            set
            {
                this.myControlOptions = new List<KeyValue>(value);
            }
        }

        [System.Xml.Serialization.XmlElement("valueType")]
		public ObjectAttributeValueType ValueType
		{
			get { return this.myValueType; }
			set { this.myValueType = value; }
		}

        [System.Xml.Serialization.XmlElement("isTrimValue")]
		public bool IsTrimValue
		{
			get { return this.myIsTrimValue; }
			set { this.myIsTrimValue = value; }
		}

        [System.Xml.Serialization.XmlElement("nullValue")]
		public string NullValue
		{
			get { return this.myNullValue; }
			set { this.myNullValue = value; }
		}

        [System.Xml.Serialization.XmlElement("navigateUrl")]
        public string NavigateUrl
        {
            get { return this.myNavigateUrl; }
            set { this.myNavigateUrl = value; }
        }

        [System.Xml.Serialization.XmlElement("navigateSelectionObject")]
        [Localizable(true)]
        public string NavigateSelectionObject
        {
            get { return this.myNavigateSelectionObject; }
            set { this.myNavigateSelectionObject = value; }
        }

        /// <summary>
        /// Without an XML attribute, XmlSerializer still writes this public read/write property, as
        /// an element named after the property.
        /// </summary>
        [Localizable(false)]
        public string NavigateSelectionId
        {
            get { return this.myNavigateSelectionId; }
            set { this.myNavigateSelectionId = value; }
        }

        [System.Xml.Serialization.XmlElement("navigatePersistenceLevel")]
        public InformationPersistenceLevel NavigatePersistenceLevel
        {
            get { return this.myNavigatePersistenceLevel; }
            set { this.myNavigatePersistenceLevel = value; }
        }

        [System.Xml.Serialization.XmlElement("isVisible")]
        public bool IsVisible
        {
            get { return this.myIsVisible; }
            set { this.myIsVisible = value; }
        }

        [System.Xml.Serialization.XmlElement("isEnabled")]
        public bool IsEnabled
        {
            get { return this.myIsEnabled; }
            set { this.myIsEnabled = value; }
        }

        [System.Xml.Serialization.XmlElement("isAlwaysEditable")]
        public bool IsAlwaysEditable
        {
            get { return this.myIsAlwaysEditable; }
            set { this.myIsAlwaysEditable = value; }
        }

        [System.Xml.Serialization.XmlElement("isReadOnly")]
        public bool IsReadOnly
        {
            get { return this.myIsReadOnly; }
            set { this.myIsReadOnly = value; }
        }

        [System.Xml.Serialization.XmlElement("isVisibleExpression")]
        public DataExpression IsVisibleExpression
        {
            get { return this.myIsVisibleExpression; }
            set { this.myIsVisibleExpression = value; }
        }

        [System.Xml.Serialization.XmlElement("isEnabledExpression")]
        public DataExpression IsEnabledExpression
        {
            get { return this.myIsEnabledExpression; }
            set { this.myIsEnabledExpression = value; }
        }

        [System.Xml.Serialization.XmlElement("isReadOnlyExpression")]
        public DataExpression IsReadOnlyExpression
        {
            get { return this.myIsReadOnlyExpression; }
            set { this.myIsReadOnlyExpression = value; }
        }

		[System.Xml.Serialization.XmlElement("isFocus")]
        public bool IsFocus
		{
			get { return this.myIsFocus; }
			set { this.myIsFocus = value; }
		}

		[System.Xml.Serialization.XmlElement("isSorted")]
        public bool IsSorted
		{
			get { return this.myIsSorted; }
			set { this.myIsSorted = value; }
        }

        [System.Xml.Serialization.XmlElement("rightAdditionalText")]
        public string RightAdditionalText
        {
            get { return this.myRightAdditionalText; }
            set { this.myRightAdditionalText = value; }
        }

        [System.Xml.Serialization.XmlElement("leftAdditionalText")]
        public string LeftAdditionalText
        {
            get { return this.myLeftAdditionalText; }
            set { this.myLeftAdditionalText = value; }
        }

        /// <summary>
        /// CustomControlTemplate and CustomControlId likewise carry no XML attribute, so they are
        /// serialized under their property names.
        /// </summary>
        [System.ComponentModel.Category("ValriLio")]
        public string CustomControlTemplate
        {
            get { return this.myCustomControlTemplate; }
            set { this.myCustomControlTemplate = value; }
        }
        [System.ComponentModel.Category("ValriLio")]
        public string CustomControlId
        {
            get { return this.myCustomControlId; }
            set { this.myCustomControlId = value; }
        }

        #endregion


		#region METHOD

		/// <summary>
		/// Text equal to NullValue (exact, case-sensitive, before any trimming) becomes the marker
		/// "%Null()", null becomes "", and anything else is kept; the result is then trimmed when
		/// IsTrimValue is set. For example, with NullValue "-", input "-" gives "%Null()". Input "
		/// - " with trimming on is stored as "-", because the null check already ran on the
		/// untrimmed text.
		/// </summary>
		public void SetValue(string aText)
		{
			string nullDisplay = this.myNullValue;
			if (nullDisplay != null && aText == nullDisplay)
			{
                this.myValue = "%Null()";
			}
			else
			{
				this.myValue = aText ?? "";
            }

			// The trim also runs on the marker, which has no surrounding blanks and stays
			// unchanged.
			if (this.myIsTrimValue)
			{
				this.myValue = this.myValue.Trim();
			}
		}

        /// <summary>
        /// Gets a typed value by loading the stored string as the single value of a throwaway
        /// ObjectAttribute that carries this attribute's value type and constraint statement. That
        /// ObjectAttribute is then asked for its value with the kind DataAccess.GetInt(1) yields
        /// and no script interpreter or variables.
        /// </summary>
        public object GetObjectValue()
        {
            ObjectAttribute objectAttribute = new ObjectAttribute
            {
                ValueType = this.myValueType
            };

            objectAttribute.ValueConstraintStatement = this.myValueConstraintStatement;

            objectAttribute.Values.Add(this.myValue);

            return objectAttribute.GetValue((DataExpressionKind)DataAccess.GetInt(1), null, null);
        }

		/// <summary>
		/// Returns the raw stored string with no conversion, including the "%Null()" marker when
		/// SetValue mapped the null text.
		/// </summary>
		public string GetValue()
        {
            return this.myValue;
        }

		/// <summary>
		/// Returns the first option whose Text matches aText, compared via ToUpper under the
		/// current culture. Null entries and entries with a null Text are skipped, and null input
		/// or no match gives null.
		/// </summary>
		public DataFormAttributeOption GetAttributeOptionWithText(string aText)
		{
			if (aText == null)
			{
				return null;
			}

			DataFormAttributeOption returnValue = null;
			foreach (DataFormAttributeOption option in this.myAttributeOptions)
			{
				if (option != null && option.Text != null && option.Text.ToUpper() == aText.ToUpper())
				{
					returnValue = option;
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Translates displayed option text into a value of the requested type, falling back to
		/// aDefaultText when no option matches or the type isn't taken from the option. The result
		/// is a string, except for the type whose number equals DataAccess.GetInt(10), which yields
		/// a boxed Int32.
		/// </summary>
		public object GetValueOfAttributeOptionWithText(string aText, ObjectAttributeValueType aValueType, string aDefaultText)
		{
			// Null text returns an empty string for every value type, without consulting
			// aDefaultText.
			if (aText == null)
			{
				return "";
			}
			
			DataFormAttributeOption matchingOption = null;
			// Uses the same case-insensitive first-match rule as GetAttributeOptionWithText,
			// passing over options whose Text is null.
			foreach (DataFormAttributeOption option in this.myAttributeOptions)
			{
				if (option.Text == null)
				{
					continue;
				}
				if (option.Text.ToUpper() == aText.ToUpper())
				{
					matchingOption = option;
					break;
				}
			}

			if (matchingOption != null)
			{
				// Object and Text return the matched option's Value unchanged. Date leaves this
				// switch, so a matched Date option still ends up at aDefaultText below.
				switch(aValueType)
				{
					case ObjectAttributeValueType.Object:
					case ObjectAttributeValueType.Text:
						return matchingOption.Value;
					case ObjectAttributeValueType.Date:
						break;
					default:
						// For the value type numbered like DataAccess.GetInt(10), the option's
						// Value is parsed as an integer, and text that doesn't parse yields 0
						// because TryParse sets its out argument to 0 on failure. For example, an
						// option with Text "Yes" and Value "1", asked with "yes", gives the int 1.
						if ((int)aValueType == DataAccess.GetInt(10))
						{
							Int32 returnValueInteger = -1;
							Int32.TryParse(matchingOption.Value, out returnValueInteger);
							return returnValueInteger;
						}
						break;
				}
			}

			// Reached when nothing matched or the matched type wasn't returned above. For most
			// types aDefaultText comes back unchanged. For the integer-parsed type it is parsed
			// the same way, so a null or non-numeric default becomes 0.
			switch(aValueType)
			{
				case ObjectAttributeValueType.Object:
				case ObjectAttributeValueType.Text:
				case ObjectAttributeValueType.Date:
					return aDefaultText;
				default:
					if ((int)aValueType != DataAccess.GetInt(10))
					{
						return aDefaultText;
					}
					Int32 defaultTextreturnValueInteger = -1;
					Int32.TryParse(aDefaultText, out defaultTextreturnValueInteger);
					return defaultTextreturnValueInteger;
			}
		}

		/// <summary>
		/// Returns the first option whose Value equals aValue by case-sensitive ordinal string
		/// equality. A null aValue matches an option whose Value is null, and no match gives null.
		/// </summary>
		public DataFormAttributeOption GetAttributeOptionWithValue(string aValue)
		{
			DataFormAttributeOption returnValue = null;
			foreach (DataFormAttributeOption option in this.myAttributeOptions)
			{
				if (option.Value == aValue)
				{
					returnValue = option;
                    break;
                }
			}

			return returnValue;
		}

        /// <summary>
        /// Reads a control setting by key, ignoring case through ToUpper, and the first match wins.
        /// A null key or a missing key gives "", while a matched entry with a null Value gives
        /// null.
        /// </summary>
        public string GetControlOptionValue(string aKey)
        {
            if (aKey == null)
            {
                return "";
            }

            string returnValue = "";
            foreach (KeyValue option in this.myControlOptions)
            {
                if (option.Key != null && option.Key.ToUpper() == aKey.ToUpper())
                {
                    returnValue = option.Value;
                    break;
                }
            }

            return returnValue;
        }

		/// <summary>
		/// Maps a value type to the control kind used for it. The kind codes come from
		/// DataAccess.GetInt. Object and Time share one kind, and any
		/// type not listed gets the default kind.
		/// </summary>
		public static DataControlType GetControlType(ObjectAttributeValueType aValueType)
		{			
			switch(aValueType)
			{
				case ObjectAttributeValueType.Date:
                    return (DataControlType)DataAccess.GetInt(3);
				case ObjectAttributeValueType.Text:
                    return (DataControlType)DataAccess.GetInt(7);
				case ObjectAttributeValueType.Object:
				case ObjectAttributeValueType.Time:
                    return (DataControlType)DataAccess.GetInt(0);
				case ObjectAttributeValueType.Boolean:
                    return (DataControlType)DataAccess.GetInt(8);
				default:
                    return (DataControlType)DataAccess.GetInt(1);
			}
		}

        /// <summary>
        /// An expression, when set, decides alone and the IsVisible flag is ignored. Its result
        /// counts as true only if the returned string is exactly "%TRUE()" (case-sensitive), so any
        /// other text, null included, means hidden. Without an expression the stored flag is
        /// returned.
        /// </summary>
        public bool GetIsVisible(ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
        {
            if (this.myIsVisibleExpression != null)
            {
                return this.myIsVisibleExpression.GetValue((DataExpressionKind)DataAccess.GetInt(2), aScriptInterpreter, someInterpretationVariables) == "%TRUE()";
            }
            else
            {
                return this.myIsVisible;
            }
        }

        /// <summary>
        /// Same rule for the enabled state: an expression, when present, takes precedence over
        /// IsEnabled and must return exactly "%TRUE()".
        /// </summary>
        public bool GetIsEnabled(ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
        {
            if (this.myIsEnabledExpression != null)
            {
                return this.myIsEnabledExpression.GetValue((DataExpressionKind)DataAccess.GetInt(2), aScriptInterpreter, someInterpretationVariables) == "%TRUE()";
            }
            else
            {
                return this.myIsEnabled;
            }
        }

        /// <summary>
        /// Same rule for the read-only state; IsAlwaysEditable plays no part here.
        /// </summary>
        public bool GetIsReadOnly(ScriptInterpreter aScriptInterpreter, Hashtable someInterpretationVariables)
        {
            if (this.myIsReadOnlyExpression != null)
            {
                return this.myIsReadOnlyExpression.GetValue((DataExpressionKind)DataAccess.GetInt(2), aScriptInterpreter, someInterpretationVariables) == "%TRUE()";
            }
            else
            {
                return this.myIsReadOnly;
            }
        }

		/// <summary>
		/// The copy is shallow in places. The option and control-option lists are new lists holding
		/// the same items, and Title is cloned when present. DataQuery, the default and state
		/// expressions and the constraint statement are shared with the original, so changing one
		/// of those objects affects both.
		/// </summary>
		public DataFormAttribute Clone()
		{
			// Because the copy goes through the public setters, ColumnIndex is bounded again and
			// DisplayMode receives the resolved mode, so an unset explicit mode becomes the
			// original's default mode. The lists are also copied twice, once here and once in
			// their setters. The value stored by SetValue isn't among the copied members, so the
			// clone starts with an empty value, and Name replaces the clone's tick-based name.
			DataFormAttribute returnValue = new DataFormAttribute
			{
				BoundDataField = this.BoundDataField,
				BoundXmlNodeNamespace = this.BoundXmlNodeNamespace,
				BoundXmlNodeXPath = this.BoundXmlNodeXPath,
				ColumnIndex = this.ColumnIndex,
				ComponentToolTip = this.ComponentToolTip,
				ControlOptions = new List<KeyValue>(this.ControlOptions),
				ControlType = this.ControlType,
                CustomControlId = this.CustomControlId,
                CustomControlTemplate = this.CustomControlTemplate,
				DataIdField = this.DataIdField,
				DataQuery = this.DataQuery,
				DataTextField = this.DataTextField,
				DefaultOptionText = this.DefaultOptionText,
				DefaultOptionValue = this.DefaultOptionValue,
				DefaultText = this.DefaultText,
				DefaultValue = this.DefaultValue,
				DefaultDisplayMode = this.DefaultDisplayMode,
				DisplayMode = this.DisplayMode,
				FillMode = this.FillMode,
				GroupName = this.GroupName,
                Height = this.Height,
                HintText = this.HintText,
                HintImageRelativeUrl = this.HintImageRelativeUrl,
                HintNavigateUrl = this.HintNavigateUrl,
                HintPosition = this.HintPosition,
                HintPadding = this.HintPadding,
				IsAlwaysEditable = this.IsAlwaysEditable,
                IsDefaultTextIntro = this.IsDefaultTextIntro,
				IsEnabled = this.IsEnabled,
				IsEnabledExpression = this.IsEnabledExpression,
				IsFocus = this.IsFocus,
				IsReadOnly = this.IsReadOnly,
				IsReadOnlyExpression = this.IsReadOnlyExpression,
				IsShowBottomSeparator = this.IsShowBottomSeparator,
				IsSorted = this.IsSorted,
				IsTrimValue = this.IsTrimValue,
				IsUpdateDisplay = this.IsUpdateDisplay,
				IsValueList = this.IsValueList,
				IsVisible = this.IsVisible,
				IsVisibleExpression = this.IsVisibleExpression,
				LeftAdditionalText = this.LeftAdditionalText,
				MaxLength = this.MaxLength,
				Name = this.Name,
				NavigateSelectionId = this.NavigateSelectionId,
                NavigatePersistenceLevel = this.NavigatePersistenceLevel,
				NavigateSelectionObject = this.NavigateSelectionObject,
				NavigateUrl = this.NavigateUrl,
				NullValue = this.NullValue,
				Options = new List<DataFormAttributeOption>(this.Options),
            	RightAdditionalText = this.RightAdditionalText,
            	SectionName = this.SectionName,
				Text = this.Text,
				Title = this.Title != null ? this.Title.Clone() : null,
				UserRight = this.UserRight,
				ValueConstraintStatement = this.ValueConstraintStatement,
				ValueType = this.ValueType,
				Width = this.Width
			};

			return returnValue;
        }

        #endregion
    }
}
