using System;
using System.Xml.Serialization;
using raldelio.data.objects;
using raldelio.system.script;

namespace raldelio.data.database
{
  /// <summary>
  /// A field of a database query: a column (or all columns) of a table of a data module, or a
  /// value given as a data expression, with its alias and value type.
  /// </summary>
  [Serializable]
  [XmlType("DbField", Namespace = "http://www.w3.org/2001/dkm.xsd")]
  public class DbField
  {
    [Serializable]
    [XmlType("DbFieldValueTypeKind", Namespace = "http://www.w3.org/2001/dkm.xsd")]
    public enum DbFieldValueTypeKind
    {
      String,
      Integer,
      Float,
      Bool,
      DateTime,
      Object,
      VariableText,
      VariablePrimaryKey
    }

    private string myName;
    private string myAlias;
    private string myDataModule;
    private string myDataTable;
    private string myDataTableAlias;
    private DataExpression myValue;
    private DbFieldValueTypeKind myValueType = DbFieldValueTypeKind.String;
    private bool myIsAll;
    private bool myIsGlobal;
    private bool myIsNameAsScript;
    private bool myIsKey;
    private bool myIsForeignKey;

    public string Name { get { return myName; } set { myName = value; } }
    public string Alias { get { return myAlias; } set { myAlias = value; } }
    public string DataModule { get { return myDataModule; } set { myDataModule = value; } }
    public string DataTable { get { return myDataTable; } set { myDataTable = value; } }
    public string DataTableAlias { get { return myDataTableAlias; } set { myDataTableAlias = value; } }
    public DataExpression Value { get { return myValue; } set { myValue = value; } }
    public DbFieldValueTypeKind ValueType { get { return myValueType; } set { myValueType = value; } }
    /// <summary>All the columns of the table (*).</summary>
    public bool IsAll { get { return myIsAll; } set { myIsAll = value; } }
    /// <summary>A multilingual field, read in the current UI culture.</summary>
    public bool IsGlobal { get { return myIsGlobal; } set { myIsGlobal = value; } }
    /// <summary>The name is a script that gives the column name.</summary>
    public bool IsNameAsScript { get { return myIsNameAsScript; } set { myIsNameAsScript = value; } }
    public bool IsKey { get { return myIsKey; } set { myIsKey = value; } }
    public bool IsForeignKey { get { return myIsForeignKey; } set { myIsForeignKey = value; } }

    public DbField() { }

    public DbField(string aName, ObjectAttributeValueType aValueType)
    {
      myName = aName;
      switch (aValueType)
      {
        case ObjectAttributeValueType.Integer:
          myValueType = DbFieldValueTypeKind.Integer;
          break;
        case ObjectAttributeValueType.Number:
          myValueType = DbFieldValueTypeKind.Float;
          break;
        case ObjectAttributeValueType.Boolean:
          myValueType = DbFieldValueTypeKind.Bool;
          break;
        case ObjectAttributeValueType.Date:
        case ObjectAttributeValueType.DateTime:
        case ObjectAttributeValueType.Time:
          myValueType = DbFieldValueTypeKind.DateTime;
          break;
        default:
          myValueType = DbFieldValueTypeKind.String;
          break;
      }
    }

    /// <summary>The alias when there is one, else the name.</summary>
    public string GetName()
    {
      return String.IsNullOrEmpty(myAlias) ? (myName ?? "") : myAlias;
    }

    /// <summary>Sets the value as a literal (never read as a script).</summary>
    public void SetLiteralValue(object aValue)
    {
      myValue = new DataExpression((aValue == null) ? null : aValue.ToString(), null);
    }

    public DbField Clone()
    {
      DbField vClone = (DbField)this.MemberwiseClone();
      vClone.Value = (myValue == null) ? null : myValue.Clone();
      return vClone;
    }
  }
}
