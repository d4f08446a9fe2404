/*
 * Describes one grid column: its binding to a database field or an XML XPath, its display text and
 * format, its value limits, its navigation target, and its sort, filter and group-by flags. It is
 * a plain settings holder. The only rule its own code enforces is the clamp on Index.
 */
using raldelio.data;
using raldelio.data.controls;
using raldelio.data.information;
using raldelio.system.script;
using System.ComponentModel;
using System.Xml.Serialization;

namespace pbl_bizLibFormsGrids_blb.classes.grids
{
 public class CustomDataColumn
 {
 /// <summary>
 /// Name stays null until set, and CustomDataGrid's name lookup expects it to be set.
 /// </summary>
 private string myName = null;
 /// <summary>
 /// Starts at 1, the lower end of the range that the Index setter allows.
 /// </summary>
 private int myIndex = 1;
 private string myWidth = null;
 /// <summary>
 /// Null means unbound; the grid's bound-field lookup skips such columns. The XPath and namespace
 /// below default to empty strings instead.
 /// </summary>
 private string myBoundDataField = null;
 private string myBoundXmlNodeXPath = "";
 private string myBoundXmlNodeNamespace = "";
 /// <summary>
 /// Defaults to "X" until configured.
 /// </summary>
 private string myUserRight = "X";
 private string myText = null;
 private string myDescription = null;
 private DataControlType myControlType;
 /// <summary>
 /// Stays null unless configured; it is stored as an expression rather than a fixed string.
 /// </summary>
 private DataExpression myDefaultText = null;
 private string myFormat = null;
 private int myMaxDecimalNumber = 0;
 private string myMinValue = null;
 private string myMaxValue = null;
 private string myNavigateUrl = "";
 private string myNavigateSelectionObject = "";
 /// <summary>
 /// Navigation persists its selection at the Temporary level unless told otherwise.
 /// </summary>
 private InformationPersistenceLevel myNavigatePersistenceLevel = InformationPersistenceLevel.Temporary;
 private string myNavigateSelectionId = "";
 private string myNavigateSelectionBoundIdField = "";
 private bool isVisible = true;
 private bool isDisabled = false;
 private bool isReadOnly = false;
 /// <summary>
 /// Left at the enum's default value until set.
 /// </summary>
 private DataSortingOrder mySortingOrder;
 private bool isAllowFilter = false;
 private bool isAllowGroupBy = false;
 
 public string Name { get { return myName; } set { myName = value; } }
 [Localizable(true)]
 public string Description { get { return myDescription; } set { myDescription = value; } }
 /// <summary>
 /// Clamps to the range 1 to 2: setting 5 stores 2, setting 0 or -3 stores 1, and setting 2 stores
 /// 2.
 /// </summary>
 public int Index { get { return myIndex; } set { myIndex = (value > 2) ? 2 : (value < 1) ? 1 : value; } }
 public string Width { get { return myWidth; } set { myWidth = value; } }
 
 [Category("Configuration")]
 [Localizable(false)]
 [Bindable(false)]
 public string UserRight { get { return myUserRight; } set { myUserRight = value; } }
 
 [Localizable(true)]
 public string Text { get { return myText; } set { myText = value; } }
 public DataControlType ControlType { get { return myControlType; } set { myControlType = value; } }
 [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
 public DataExpression DefaultText { get { return myDefaultText; } set { myDefaultText = value; } }
 public string Format { get { return myFormat; } set { myFormat = value; } }
 public int MaxDecimalNumber { get { return myMaxDecimalNumber; } set { myMaxDecimalNumber = value; } }
 public string MinValue { get { return myMinValue; } set { myMinValue = value; } }
 public string MaxValue { get { return myMaxValue; } set { myMaxValue = value; } }
 
 /// <summary>
 /// Only the three binding properties carry explicit XML element names; the other public properties
 /// serialize under their property names.
 /// </summary>
 [XmlElement("boundDataField")]
 public string BoundDataField { get { return myBoundDataField; } set { myBoundDataField = value; } }

 [XmlElement("boundXmlNodeXPath")]
 public string BoundXmlNodeXPath { get { return myBoundXmlNodeXPath; } set { myBoundXmlNodeXPath = value; } }
 
 [XmlElement("boundXmlNodeNamespace")]
 public string BoundXmlNodeNamespace { get { return myBoundXmlNodeNamespace; } set { myBoundXmlNodeNamespace = value; } }
 
 public string NavigateUrl { get { return myNavigateUrl; } set { myNavigateUrl = value; } }
 
 [Localizable(false)]
 public string NavigateSelectionObject { get { return myNavigateSelectionObject; } set { myNavigateSelectionObject = value; } }
 public InformationPersistenceLevel NavigatePersistenceLevel { get { return myNavigatePersistenceLevel; } set { myNavigatePersistenceLevel = value; } }
 
 [Localizable(false)]
 public string NavigateSelectionId { get { return myNavigateSelectionId; } set { myNavigateSelectionId = value; } }
 
 [Localizable(true)]
 public string NavigateSelectionBoundIdField { get { return myNavigateSelectionBoundIdField; } set { myNavigateSelectionBoundIdField = value; } }

 public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
 public bool IsDisabled { get { return isDisabled; } set { isDisabled = value; } }
 public bool IsReadOnly { get { return isReadOnly; } set { isReadOnly = value; } }
 public DataSortingOrder SortingOrder { get { return mySortingOrder; } set { mySortingOrder = value; } }

 public bool IsAllowFilter { get { return isAllowFilter; } set { isAllowFilter = value; } }
 public bool IsAllowGroupBy { get { return isAllowGroupBy; } set { isAllowGroupBy = value; } }
 }
}
