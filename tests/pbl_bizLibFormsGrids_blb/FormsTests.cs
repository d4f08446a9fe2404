/*
 * Tests data forms and grids against a logged-in session. Forms are filled from a database query,
 * from XML through XPath, or left at their defaults, then exported, saved as an answer and
 * reloaded. OpenSession starts the test application from the session tests and logs in ann. The
 * query test first rebuilds its own FORMTEST schema through the same connection string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using raldelio.data.controls;
using raldelio.data.database;
using raldelio.data.database.query;
using raldelio.data.objects;
using raldelio.system.script;
using raldelio.system.tracking;
using pbl_bizLibSession_blb.classes;
using pbl_bizLibFormsGrids_blb.classes.forms;
using pbl_bizLibFormsGrids_blb.classes.grids;
using Tests.pbl_bizLibSession_blb;
using Xunit;

namespace Tests.pbl_bizLibFormsGrids_blb
{
	public class FormsTests
	{
		private static SessionManager OpenSession()
		{
			string lRoot;
			SessionManager lSession = new SessionManager(SessionApp.Start(out lRoot), lRoot);
			lSession.LogIn("ann");
			return lSession;
		}

		/// <summary>
		/// Shorthand for a text box attribute bound to a data field, to an XPath, or to neither
		/// when both stay empty.
		/// </summary>
		private static DataFormAttribute A(string aName, string aBoundField = "", string aXPath = "")
		{
			return new DataFormAttribute { Name = aName, BoundDataField = aBoundField, BoundXmlNodeXPath = aXPath, ControlType = DataControlType.TextBox };
		}

		[Fact]
		public void DataForm_FilledFromQuery_ExportedAndAnswerSavedAndLoaded()
		{
			using (OleDbConnection lConnection = new OleDbConnection(SessionApp.ConnectionString))
			{
				lConnection.Open();
				OleDbCommand lCommand = lConnection.CreateCommand();
				// Dropping the schema with CASCADE and recreating it lets the test run again on
				// the same database, starting from the same two rows.
				lCommand.CommandText = "DROP SCHEMA IF EXISTS \"FORMTEST\" CASCADE; CREATE SCHEMA \"FORMTEST\";"
					+ " CREATE TABLE \"FORMTEST\".\"PERSONS\" (\"ID\" int PRIMARY KEY, \"NAME\" text, \"CITY\" text);"
					+ " INSERT INTO \"FORMTEST\".\"PERSONS\" VALUES (1, 'Ann', 'Paris'), (2, 'Bob', 'Lyon');";
				lCommand.ExecuteNonQuery();
			}
			SessionManager lSession = OpenSession();
			DataForm lForm = new DataForm(lSession) { Name = "person", SequenceName = "main" };
			lForm.AddAttribute(A("name", "NAME"));
			lForm.AddAttribute(A("city", "CITY"));
			// note has no bound field, so it keeps its default n/a after the query fills the
			// others.
			DataFormAttribute lNote = A("note", null);
			lNote.DefaultValue = new DataExpression("n/a", null);
			lForm.AddAttribute(lNote);

			DbDataQuerySimple lSelect = new DbDataQuerySimple(DbDataQuery.DbDataQueryType.Select, "FORMTEST", "PERSONS");
			lSelect.Fields.Add(new DbField { DataTable = "PERSONS", Name = "NAME" });
			lSelect.Fields.Add(new DbField { DataTable = "PERSONS", Name = "CITY" });
			// The id field ID = 2 selects Bob's row, so the form should read Bob|Lyon|n/a.
			lSelect.IdFields.Add(new DbField { DataTable = "PERSONS", Name = "ID", Value = new DataExpression("2", null), ValueType = DbField.DbFieldValueTypeKind.Integer });
			TaskLog lLog = lForm.UpdateAttributeValues(lSelect);
			Assert.False(lLog.HasTaskErrorsOrExceptions(), lLog.ToString());
			// Asking for NAME finds the attribute added as name, so attribute lookup ignores case.
			Assert.Equal("Bob|Lyon|n/a", lForm.GetAttributeWithName("NAME").GetValue() + "|" + lForm.GetAttributeWithName("city").GetValue() + "|" + lNote.GetValue());
			Assert.Equal("Lyon", lForm.ToObjectDetail().GetAttributeStringValue("city"));

			// The answer folder is new and not created here, so SaveAnswer must create it.
			string lPath = Path.Combine(Path.GetTempPath(), "answer_" + Guid.NewGuid().ToString("N"), "person.xml");
			Assert.True(lForm.SaveAnswer(lPath));
			TaskLog lLoadLog = new TaskLog();
			DataFormAnswer lAnswer = DataFormAnswer.Load(lPath, true, lLoadLog);
			Assert.False(lLoadLog.HasTaskErrorsOrExceptionsOrWarnings(), lLoadLog.ToString());
			Assert.Equal("person", lAnswer.FormName);
			Assert.Equal(lSession.CurrentVisitor.UserId, lAnswer.UserId);
			// The answer keeps the attributes in the order they were added, each with its current
			// value.
			Assert.Equal(new[] { "name=Bob", "city=Lyon", "note=n/a" }, lAnswer.AttributeAnswers.ConvertAll(a => a.AttributeName + "=" + a.Value));
		}

		[Fact]
		public void DataForm_UnknownDataModule_LogsError_AndFallsBackToDefaults()
		{
			DataForm lForm = new DataForm(OpenSession());
			// an attribute left at its new control kind takes its default too
			DataFormAttribute lName = new DataFormAttribute { Name = "name", DefaultValue = new DataExpression("nobody", null) };
			lForm.AddAttribute(lName);
			// NOMODULE names no data module, so the update logs an error, yet the attribute still
			// ends up with its default nobody.
			Assert.True(lForm.UpdateAttributeValues(new DbDataQuerySimple(DbDataQuery.DbDataQueryType.Select, "NOMODULE", "PERSONS")).HasTaskErrorsOrExceptions());
			Assert.Equal("nobody", lName.GetValue());
		}

		[Fact]
		public void DataForm_FilledFromXPath()
		{
			XmlDocument lDocument = new XmlDocument();
			lDocument.LoadXml("<p:person xmlns:p=\"urn:p\"><p:name>Ann</p:name><p:city>Paris</p:city></p:person>");
			XmlNamespaceManager lNamespaces = new XmlNamespaceManager(lDocument.NameTable);
			lNamespaces.AddNamespace("p", "urn:p");
			DataForm lForm = new DataForm(OpenSession());
			// A relative and an absolute XPath both resolve against the document, using the prefix
			// p registered in lNamespaces.
			lForm.AddAttribute(A("name", aXPath: "p:person/p:name"));
			lForm.AddAttribute(A("city", aXPath: "/p:person/p:city"));
			lForm.AddAttribute(A("zip", aXPath: "p:person/p:zip"));
			// zip has no matching node, so the value set here is kept rather than cleared.
			lForm.GetAttributeWithName("zip").SetValue("kept");
			lForm.AddAttribute(new DataFormAttribute { Name = "remark", BoundXmlNodeXPath = null, DefaultValue = new DataExpression("none", null) });
			TaskLog lLog = lForm.UpdateAttributeValues(lDocument, lNamespaces);
			Assert.False(lLog.HasTaskErrorsOrExceptions(), lLog.ToString());
			// GetText puts each attribute on its own line, in the order added.
			Assert.Equal("name: : Ann\ncity: : Paris\nzip: : kept\nremark: : none\n", lForm.GetText());
		}

		[Fact]
		public void Grid_ColumnLookups()
		{
			CustomDataGrid lGrid = new CustomDataGrid { DataColumns = new List<CustomDataColumn> {
				new CustomDataColumn { Name = "Title", BoundDataField = "DOC_TITLE" },
				new CustomDataColumn { Name = "Size", BoundDataField = "DOC_SIZE" } } };
			// Column lookups by name and by bound field both ignore case, and an unknown name
			// gives null.
			Assert.Same(lGrid.DataColumns[1], lGrid.GetCustomDataColumnWithName("size"));
			Assert.Same(lGrid.DataColumns[0], lGrid.GetCustomDataColumnWithBoundDataFieldId("doc_title"));
			Assert.Null(lGrid.GetCustomDataColumnWithName("date"));
		}

		[Fact]
		public void DataFormAttribute_ColumnIndexAndControlKinds()
		{
			DataFormAttribute lAttribute = new DataFormAttribute();
			Assert.Equal(1, lAttribute.ColumnIndex);
			lAttribute.ColumnIndex = 5;
			// ColumnIndex stays within 1 to 2 as tested: setting 5 reads back 2, and setting 0
			// reads back 1.
			Assert.Equal(2, lAttribute.ColumnIndex);
			lAttribute.ColumnIndex = 0;
			Assert.Equal(1, lAttribute.ColumnIndex);
			Assert.True(lAttribute.IsVisible && lAttribute.IsEnabled && lAttribute.IsTrimValue);
			Assert.Equal(DataControlType.Calendar, DataFormAttribute.GetControlType(ObjectAttributeValueType.Date));
			Assert.Equal(DataControlType.CheckBox, DataFormAttribute.GetControlType(ObjectAttributeValueType.Boolean));
			lAttribute.Options.Add(new DataFormAttributeOption("3", "Three"));
			// The option text three matches Three regardless of case, and its value 3 comes back
			// as an integer.
			Assert.Equal(3, lAttribute.GetValueOfAttributeOptionWithText("three", ObjectAttributeValueType.Integer, "0"));
		}
	}
}
