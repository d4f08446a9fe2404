using System;
using System.Data;
using System.Globalization;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.repository;
using raldelio.system.script;
using raldelio.system.tracking;
using ExcelDataReader;
using garbeRen.informationKinds.schemas;
using garbeRen.informationKinds.settings;

namespace garbeRen.classes.documents.handlers
{
  /// <summary>
  /// Klasse für das Lesen eines Excel Dokumente.
  /// </summary>
  public class DocumentReader_Excel : DocumentReader
  {
    #region private properties

    /// <summary>
    /// Input-Fileingabe Excel
    /// </summary>
    private System.IO.FileStream myFile;

    /// <summary>
    /// Input-reader Excel.
    /// </summary>
    private IExcelDataReader myReader;

    /// <summary>
    /// Schema der Text-Tabelle.
    /// </summary>
    private DocumentSchema_TextTable mySchemaTextTable = new DocumentSchema_TextTable();

    /// <summary>
    /// URI in Dateisystem.
    /// </summary>
    private string myDataPath = "";

    /// <summary>
    /// Data-Schema-Variante-Identifikation.
    /// </summary>
    private string myDataSchemaVariantId = "*";

    /// <summary>
    /// Version des Formates
    /// </summary>
    private string myFormatVersion = "";

    /// <summary>
    /// Name des Blattes im Excel
    /// </summary>
    private string myFormatSheetName = "";

    /// <summary>
    /// Erste Zeile ist Spaltenüberschrift.
    /// </summary>
    private bool myFormatHasHeader = false;

    /// <summary>
    /// Aktueller Zeilen-Index im Excel.
    /// </summary>
    private int myRowIndex = 0;

    /// <summary>
    /// Anzahl von Zeilen.
    /// </summary>
    private int myRowCount = -1;

    #endregion



    #region public properties

    /// <summary>
    /// Get the depth of nesting for the current row. Always returns zero.
    /// </summary>
    public override int Depth
    {
      get
      {
        return 0;
      }
    }



    /// <summary>
    /// Get the number of fields in the current record. This implementation returns a value of zero if there is no schema,
    /// and returns the number of columns of the schema otherwise.
    /// </summary>
    public override int FieldCount
    {
      get
      {
        if (mySchemaTextTable != null)
        {
          return mySchemaTextTable.Detail.Attributes.Count;
        }
        return 0;
      }
    }



    /// <summary>
    /// Gets a value indicating whether the data reader contains any rows.
    /// </summary>
    /// <returns>
    /// True if the data reader contains one or more rows; otherwise false.
    /// </returns>
    public override bool HasRows
    {
      get
      {
        // -1 marks "not yet counted", so the expensive RecordsAffected is evaluated only on first
        // access. A result of -1 from an unreadable file is stored and counted again on the next
        // access.
        if (myRowCount == -1)
        {
          myRowCount = RecordsAffected;
        }
        return myRowCount > 0;
      }
    }



    /// <summary>
    /// Is the data reader closed.
    /// </summary>
    public override bool IsClosed
    {
      get
      {
        if (myReader != null)
        {
          return myReader.IsClosed;
        }
        return true;
      }
    }



    /// <summary>
    /// Gibt die Anzahl der Datenzeilen im Excel zurück (ohne Spaltenüberschrift), -1 falls nicht lesbar.
    /// </summary>
    public override int RecordsAffected
    {
      get
      {
        if (myReader == null)
        {
          return -1;
        }
        // The count is taken from the current sheet, the one named by myFormatSheetName. With a
        // header, one row is subtracted. Example: 1 header plus 20 data rows gives 20.
        return myReader.RowCount - (myFormatHasHeader ? 1 : 0);
      }
    }

    #endregion


    #region public constructor

    /// <summary>
    /// Konstruktor der Klasse.
    /// </summary>
    /// <param name="aRepositoryFile">RepositoryFile-Objekt, das behandelt werden soll.</param>
    /// <param name="aTaskLog">TaskLog-Objekt mit Log der Ausführung, wird ersetzt/angelegt, falls null.</param>
    public DocumentReader_Excel(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog, int aRowIndexMax = -1)
      : base(aRepositoryFile, ref aTaskLog, aRowIndexMax)
    {
      if (aTaskLog == null) aTaskLog = new TaskLog();
      if (aRepositoryFile == null) return;
      if (aRepositoryFile.Configuration == null) return;
      // The reader stays empty, with no file opened, unless the configuration names this exact
      // format. The comparison ignores case.
      if (aRepositoryFile.Configuration.InformationFormatUniqueName.ToLower() != "ecm_generic$texttable$file_excel") return;
      if (aRepositoryFile.Configuration.SettingsDefinitionReference != null && aRepositoryFile.Configuration.SettingsDefinitionReference.Object is FormatSettings_File_Excel)
      {
        myFormatVersion = aRepositoryFile.Configuration.GetSettingsObjectStringValue("version");
        myFormatSheetName = aRepositoryFile.Configuration.GetSettingsObjectStringValue("sheetName");
        // Only the text "true", in any case, turns the header flag on. Any other value means the
        // sheet has no header row.
        myFormatHasHeader = aRepositoryFile.Configuration.GetSettingsObjectStringValue("hasHeader").ToLower().Equals("true");
        myDataSchemaVariantId = aRepositoryFile.Configuration.GetSettingsObjectStringValue("schemaVariantId");
        // The Excel settings name no variant, so the schema's "*" variant is kept.
        if (myDataSchemaVariantId == "") myDataSchemaVariantId = "*";
      }
      // The schema is built after the settings have been read, because the column naming depends
      // on myFormatHasHeader and myDataSchemaVariantId.
      mySchemaTextTable = DocumentReader_Excel_GetSchemaFromRepositoryFile(aRepositoryFile, ref aTaskLog);
      myFile = null;
      try
      {
        #region prepare
        // init - without file
        myDataPath = aRepositoryFile.GetPath();
        myFile = new System.IO.FileStream(myDataPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
        // select type of reader by version
        switch (myFormatVersion)
        {
          case "2003":
            myReader = ExcelReaderFactory.CreateBinaryReader(myFile);
            break;
          case "2007":
          case "2010":
            myReader = ExcelReaderFactory.CreateOpenXmlReader(myFile);
            break;
        }
        // is able to identify?
        if (myReader != null)
        {
          // The reader starts on the first sheet: it moves on to the configured one (ignoring
          // case), whose rows are then counted. The header row is subtracted inside
          // RecordsAffected and skipped by Read. A lower row limit given by the caller stays.
          while (string.Compare(myReader.Name, myFormatSheetName, true) != 0 && myReader.NextResult())
          {
          }
          myRowIndexMax = myRowIndexMax > -1 ? Math.Min(myRowIndexMax, RecordsAffected) : RecordsAffected;
        }
        #endregion
      }
      catch (Exception e)
      {
        // Errors while opening or creating the reader are logged and not rethrown, so the object
        // still exists, possibly with myFile open and myReader null.
        aTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.High, "");
      }
    }



    /// <summary>
    /// get/build text-table-schema by information of configuration and excel.
    /// </summary>
    /// <param name="aRepositoryFile">..</param>
    /// <param name="aTaskLog">..</param>
    /// <returns>..</returns>
    private DocumentSchema_TextTable DocumentReader_Excel_GetSchemaFromRepositoryFile(RepositoryFile aRepositoryFile, ref TaskLog aTaskLog)
    {
      DocumentSchema_TextTable myReturn = new DocumentSchema_TextTable();
      if (aTaskLog == null) aTaskLog = new TaskLog();
      if (aRepositoryFile == null) return myReturn;

      // names of columns
      System.Collections.Generic.List<string> myFieldNames = TableDocumentHandler_Excel.GetFieldNames(aRepositoryFile, ref aTaskLog);

      // further configuration
      DocumentSchema_TextTable mySchemaTextTable = null;
      if (aRepositoryFile.Configuration.SchemaDefinitionReference != null && aRepositoryFile.Configuration.SchemaDefinitionReference.Object is DocumentSchema_TextTable)
      {
        mySchemaTextTable = (DocumentSchema_TextTable) aRepositoryFile.Configuration.SchemaDefinitionReference.Object;
      }

      // combine
      int myOrdinal = -1;
      // With a header, each column is named after its header text and is matched to the configured
      // schema by label under the schema variant.
      if (myFormatHasHeader)
      {
        foreach (string myFieldName in myFieldNames)
        {
          // counter
          myOrdinal++;
          // create by name
          ObjectAttribute myAttribute = new ObjectAttribute(myFieldName, ObjectAttributeValueType.Text);
          // Index starts at 0, so GetOrdinal returns the zero-based ordinal that the value
          // accessors take.
          myAttribute.Index = myOrdinal;
          // cmplete informations by further configuration
          if (mySchemaTextTable != null)
          {
            ObjectAttribute myAttributeFurther = mySchemaTextTable.GetDataFieldWithLabel(myDataSchemaVariantId, myFieldName);
            if (myAttributeFurther != null)
            {
              myAttribute.ValueType = myAttributeFurther.ValueType;
              // Only the "Size" constraint is carried over, and it is -1 when the configured field
              // has no constraint statement. The type is taken from the configuration, and the
              // default is String.
              myAttribute.ValueConstraintStatement = new ObjectAttributeValueConstraintStatement
              {
                Attributes = new System.Collections.Generic.List<ObjectAttribute>
                {
                  new ObjectAttribute(
                    "Size",
                    myAttributeFurther.ValueConstraintStatement == null ? (object)(-1) : myAttributeFurther.ValueConstraintStatement.GetAttributeValue("Size", DataExpressionKind.Literal, null, null),
                    ObjectAttributeValueType.Integer)
                }
              };
            }
          }
          myReturn.Detail.Attributes.Add(myAttribute);
        }
      }
      else
      {
        // generic names
        int myColumn = 0;
        while ((myColumn < myFieldNames.Count))
        {
          // counter
          myOrdinal++;
          // create by generic name
          ObjectAttribute myAttribute = new ObjectAttribute("Column" + myColumn + "", ObjectAttributeValueType.Text);
          myAttribute.Index = myOrdinal;
          // cmplete informations by further configuration
          if (mySchemaTextTable != null)
          {
            // Here the configured field is found by the column position, which the schema numbers
            // from 1, not by label.
            ObjectAttribute myAttributeFurther = mySchemaTextTable.GetDataFieldWithIndex(myColumn + 1);
            if (myAttributeFurther != null)
            {
              if (myAttributeFurther.Title != null)
              {
                // A configured title replaces the generic name for the selected variant.
                myAttribute.Name = myAttributeFurther.Title.GetLabel(myDataSchemaVariantId, null);
              }
              myAttribute.ValueType = myAttributeFurther.ValueType;
              myAttribute.ValueConstraintStatement = new ObjectAttributeValueConstraintStatement
              {
                Attributes = new System.Collections.Generic.List<ObjectAttribute>
                {
                  new ObjectAttribute(
                    "Size",
                    myAttributeFurther.ValueConstraintStatement == null ? (object)(-1) : myAttributeFurther.ValueConstraintStatement.GetAttributeValue("Size", DataExpressionKind.Literal, null, null),
                    ObjectAttributeValueType.Integer)
                }
              };
            }
          }
          myReturn.Detail.Attributes.Add(myAttribute);
          myColumn++;
        }
      }
      return myReturn;
    }

    #endregion



    #region additional methods

    public override void Close()
    {
      // reader does not closes file
      if (myFile != null)
      {
        myFile.Close();
      }
    }
    
    #endregion



    #region abstract methods


    public override bool NextResult()
    {
      // This throws when no reader could be created, unlike the indexers, which guard against
      // null.
      return myReader.NextResult();
    }



    /// <summary>
    /// Advances the data reader to the next record.
    /// </summary>
    /// <returns>
    /// True if there are more rows; otherwise false.
    /// </returns>
    public override bool Read()
    {
      // With a header, the first physical row is skipped before the first data row is read. This
      // happens only while myRowIndex is still 0, so it is done once per reader.
      if (myRowIndex == 0 && myFormatHasHeader)
      {
        myReader.Read();
      }
      if (myRowIndexMax > -1 && myRowIndex >= myRowIndexMax)
      {
        return false;
      }
      // The return value of the underlying Read is ignored, so the end of the sheet is detected
      // only by the myRowIndexMax check above, which the constructor sets to the sheet's data row
      // count, or to the caller's lower limit.
      myReader.Read();
      myRowIndex++;
      return true;
    }

    /// <summary>
    /// Gets the value of the specified column as a Boolean.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The value of the specified column.
    /// </returns>
    public override bool GetBoolean(int aOrdinal)
    {
      // Each typed getter converts the cell's value in the invariant culture. An empty cell gives
      // the type's default: false, 0, NaN or DateTime.MinValue.
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToBoolean(myReturn, CultureInfo.InvariantCulture);
      }
      return false;
    }

    /// <summary>
    /// Gets the 8-bit unsigned integer value of the specified column.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The 8-bit unsigned integer value of the specified column.
    /// </returns>
    public override byte GetByte(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToByte(myReturn, CultureInfo.InvariantCulture);
      }
      return (byte) 0;
    }

    /// <summary>
    /// Gets the character value of the specified column.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The character value of the specified column.
    /// </returns>
    public override char GetChar(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToChar(myReturn, CultureInfo.InvariantCulture);
      }
      return (char)0;
    }

    /// <summary>
    /// Gets the date and time data value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The date and time data value of the specified field.
    /// </returns>
    public override DateTime GetDateTime(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToDateTime(myReturn, CultureInfo.InvariantCulture);
      }
      return new DateTime();
    }

    /// <summary>
    /// Gets the fixed-position numeric value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The fixed-position numeric value of the specified field.
    /// </returns>
    public override decimal GetDecimal(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToDecimal(myReturn, CultureInfo.InvariantCulture);
      }
      return 0;
    }

    /// <summary>
    /// Gets the double-precision floating point number of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The double-precision floating point number of the specified field.
    /// </returns>
    public override double GetDouble(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToDouble(myReturn, CultureInfo.InvariantCulture);
      }
      // An empty cell gives NaN here rather than 0, so callers can tell it apart from a real zero.
      return double.NaN;
    }

    /// <summary>
    /// Gets the single-precision floating point number of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The single-precision floating point number of the specified field.
    /// </returns>
    public override float GetFloat(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToSingle(myReturn, CultureInfo.InvariantCulture);
      }
      return float.NaN;
    }

    /// <summary>
    /// Gets the 16-bit signed integer value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The 16-bit signed integer value of the specified field.
    /// </returns>
    public override short GetInt16(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToInt16(myReturn, CultureInfo.InvariantCulture);
      }
      return (short)0;
    }

    /// <summary>
    /// Gets the 32-bit signed integer value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The 32-bit signed integer value of the specified field.
    /// </returns>
    public override int GetInt32(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToInt32(myReturn, CultureInfo.InvariantCulture);
      }
      return 0;
    }

    /// <summary>
    /// Gets the 64-bit signed integer value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The 64-bit signed integer value of the specified field.
    /// </returns>
    public override long GetInt64(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        return Convert.ToInt64(myReturn, CultureInfo.InvariantCulture);
      }
      return 0;
    }

    /// <summary>
    /// Gets the string value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The string value of the specified field.
    /// </returns>
    public override string GetString(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      while (myReturn != null)
      {
        // Any non-null cell value is converted with ToString, so numbers and dates come back as
        // text. An empty cell returns null.
        return myReturn.ToString();
      }
      return null;
    }



    #region public indexer element


    /// <summary>
    /// Get column by name.
    /// </summary>
    public override object this[string aName]
    {
      get
      {
        if (myReader != null)
        {
          // The reader reads by position only: the column's position is the one of its name in
          // the schema built from the sheet's header names (zero-based).
          int myOrdinal = GetOrdinal(aName);
          return myOrdinal < 0 ? null : myReader[myOrdinal];
        }
        return null;
      }
    }

    /// <summary>
    /// Get column by ordinal.
    /// </summary>
    public override object this[int aOrdinal]
    {
      get
      {
        if (myReader != null)
        {
          return myReader[aOrdinal];
        }
        return null;
      }
    }

    #endregion indexer element



    /// <summary>
    /// Gets the value of the specified field in its native format.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// An object that represents the value of the specified field.
    /// </returns>
    public override object GetValue(int aOrdinal)
    {
      return this[aOrdinal];
    }

    /// <summary>
    /// Gets a value indicating whether the specified field is set to null.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// True if the specified field is set to null; otherwise false.
    /// </returns>
    public override bool IsDBNull(int aOrdinal)
    {
      object myReturn = this[aOrdinal];
      // Only a null from the underlying reader counts as empty; DBNull.Value does not.
      return myReturn == null;
    }

    /// <summary>
    /// Gets all attribute columns in the current row.
    /// </summary>
    /// <param name="someArrayObjects">An array of System.Object into which to copy the attribute columns.</param>
    /// <returns>The number of instances of System.Object in the array.</returns>
    public override int GetValues(object[] someArrayObjects)
    {
      if (myReader != null)
      {
        // The library does not copy a row, so the columns are copied by position, as many as the
        // array holds, and their number is returned. -1 signals that there is no reader.
        int myCount = Math.Min(myReader.FieldCount, someArrayObjects.Length);
        for (int myOrdinal = 0; myOrdinal < myCount; myOrdinal++)
        {
          someArrayObjects[myOrdinal] = myReader[myOrdinal];
        }
        return myCount;
      }
      return -1;
    }

    /// <summary>
    /// Returns an System.Collections.IEnumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// An System.Collections.IEnumerator that iterates through the collection.
    /// </returns>
    public override System.Collections.IEnumerator GetEnumerator()
    {
      return null;
    }

    /// <summary>
    /// Gets the System.Type information corresponding to the type of System.Object that would be returned from GetValue(Int32).
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The System.Type information corresponding to the type of System.Object that would be returned from GetValue(Int32).
    /// </returns>
    public override System.Type GetFieldType(int aOrdinal)
    {
      DocumentSchema_TextTable schemaTextTable = mySchemaTextTable;
      while (schemaTextTable != null)
      {
        ObjectAttribute myAttributeSel = mySchemaTextTable.GetDataFieldWithIndex(aOrdinal);
        while (myAttributeSel != null)
        {
          // Every column is typed as string, as in GetSchemaTable.
          return typeof(string);
        }
        break;
      }
      return null;
    }

    /// <summary>
    /// Return the System.Type name of the Visual Basic type of the value in the specified field.
    /// For example, for ints it returns System.Int32, while for longs it returns System.Int64.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The data type name of the specified field.
    /// </returns>
    public override string GetDataTypeName(int aOrdinal)
    {
      System.Type myType = GetFieldType(aOrdinal);
      while (myType != null)
      {
        return myType.ToString();
      }
      return null;
    }

    /// <summary>
    /// Gets the name for the field to find.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>
    /// The name of the field or null, if there is no value to return.</returns>
    public override string GetName(int aOrdinal)
    {
      DocumentSchema_TextTable schemaTextTable = mySchemaTextTable;
      while (schemaTextTable != null)
      {
        ObjectAttribute myAttributeSel = mySchemaTextTable.GetDataFieldWithIndex(aOrdinal);
        while (myAttributeSel != null)
        {
          return myAttributeSel.Name;
        }
        break;
      }
      return null;
    }

    /// <summary>
    /// Return the index of the named attribute.
    /// </summary>
    /// <param name="aName">The name of the attribute.</param>
    /// <returns>The index of the named attribute.</returns>
    public override int GetOrdinal(string aName)
    {
      DocumentSchema_TextTable schemaTextTable = mySchemaTextTable;
      while (schemaTextTable != null)
      {
        ObjectAttribute myAttributeSel = mySchemaTextTable.GetDataFieldWithName(aName);
        while (myAttributeSel != null)
        {
          return myAttributeSel.Index;
        }
        break;
      }
      return -1;
    }

    /// <summary>
    /// Returns the GUID value of the specified field.
    /// </summary>
    /// <param name="aOrdinal">The zero-based column ordinal.</param>
    /// <returns>The GUID value of the specified field.</returns>
    public override System.Guid GetGuid(int aOrdinal)
    {
      DocumentSchema_TextTable schemaTextTable = mySchemaTextTable;
      while (schemaTextTable != null)
      {
        ObjectAttribute myAttributeSel = mySchemaTextTable.GetDataFieldWithIndex(aOrdinal);
        while (myAttributeSel != null)
        {
          // The Guid is parsed from the cell content of the schema attribute's column.
          return new System.Guid(this[aOrdinal].ToString());
        }
        break;
      }
      return new System.Guid();
    }

    /// <summary>
    /// Returns a DataTable that describes the column metadata of the DataReader.
    /// </summary>
    /// <returns>
    /// A DataTable.
    /// </returns>
    public override System.Data.DataTable GetSchemaTable()
    {
      DataTable myReturn = new DataTable();
      if (mySchemaTextTable != null)
      {
        foreach (ObjectAttribute myAttribute in mySchemaTextTable.Detail.Attributes)
        {
          // Every column is typed as string here, regardless of the configured value type.
          myReturn.Columns.Add(myAttribute.Name, typeof(string));
        }
      }
      return myReturn;
    }

    /// <summary>
    /// Returns a DataTable with a first column including line index and further columns corresponding to DataReader-Schema.
    /// </summary>
    /// <returns>DataTable.</returns>
    public override System.Data.DataTable GetSchemaTableWithIndex()
    {
      DataTable myReturn = new DataTable();
      if (mySchemaTextTable != null)
      {
        // The extra leading "#INDEX" column shifts every schema column one position to the right
        // compared with GetSchemaTable.
        myReturn.Columns.Add("#INDEX", typeof(long));
        foreach (ObjectAttribute myAttribute in mySchemaTextTable.Detail.Attributes)
        {
          myReturn.Columns.Add(myAttribute.Name, typeof(string));
        }
      }
      return myReturn;
    }

    /// <summary>
    /// Gets a portion of a field.
    /// </summary>
    /// <param name="aOrdinal"></param>
    /// <param name="aDataOffset"></param>
    /// <param name="someBufferChars"></param>
    /// <param name="aBufferOffset"></param>
    /// <param name="aLength"></param>
    /// <returns></returns>
    /// <exception cref="NotSupportedException"></exception>
    public override long GetChars(int aOrdinal, long aDataOffset, char[] someBufferChars, int aBufferOffset, int aLength)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Gets a portion of a field.
    /// </summary>
    /// <param name="aOrdinal"></param>
    /// <param name="aDataOffset"></param>
    /// <param name="someBufferBytes"></param>
    /// <param name="aBufferOffset"></param>
    /// <param name="aLength"></param>
    /// <returns></returns>
    /// <exception cref="NotSupportedException"></exception>
    public override long GetBytes(int aOrdinal, long aDataOffset, byte[] someBufferBytes, int aBufferOffset, int aLength)
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}
