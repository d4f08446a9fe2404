/*
 * Checks base library pieces one at a time: task logs, object details and attributes with their
 * XML round trips, repair and update, value constraints, labels by culture, information carriers,
 * the app domain pool, argument parsing, version helpers and script string parsing. Most tests
 * write an object with ToXml or SaveXml, read it back with LoadFromXmlString or Load, and compare
 * values. NewFolder gives the tests that write files a unique folder under the temp directory. One
 * test switches the current culture to de-DE and puts it back in a finally block, so later tests
 * run under the machine's own culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using raldelio.application.arguments;
using raldelio.data.@global;
using raldelio.data.database;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.data.repository;
using raldelio.data.strings;
using raldelio.system.assembly;
using raldelio.system.script;
using raldelio.system.tracking;
using raldelio.system.versioning;
using Xunit;

namespace Tests.raldelio
{
	public class BaseTests
	{
		/// <summary>
		/// The returned path has no trailing separator; callers that need one add it.
		/// </summary>
		private static string NewFolder()
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lFolder);
			return lFolder;
		}

		[Fact]
		public void TaskLogKeepsChildResultsAndSavesXmlAndReport()
		{
			string lFolder = NewFolder() + Path.DirectorySeparatorChar;
			// SaveReport below gets no path, so it goes by the folder and file name given to this
			// log.
			TaskLog lRoot = new TaskLog(lFolder, "log.xml", TaskLog.LogMode.Manual);
			lRoot.AddTaskMessage("Started", TaskResult.TaskResultCriticality.Low, "tests");
			TaskLog lChild = lRoot.AddChildTaskLog();
			lChild.AddTaskError("Bad value.");
			// The error sits only in the child log, yet the root reports errors, so the check
			// includes child logs.
			Assert.True(lRoot.HasTaskErrors());
			// A new log has no errors, exceptions or warnings.
			Assert.False(new TaskLog().HasTaskErrorsOrExceptionsOrWarnings());

			Assert.True(lRoot.SaveXml(lFolder + "log.xml"));
			Assert.True(lRoot.SaveReport());
			TaskLog lLoaded = TaskLog.Load(lFolder + "log.xml", true, new TaskLog());
			Assert.NotNull(lLoaded);
			// The child's error survives the XML save and load.
			Assert.True(lLoaded.HasTaskErrors());
		}

		[Fact]
		public void ObjectDetailHoldsTypedValuesAndRoundTripsThroughXml()
		{
			ObjectDetail lDetail = new ObjectDetail();
			lDetail.AddAttribute("Count", 12, ObjectAttributeValueType.Integer);
			lDetail.AddAttribute("Enabled", true, ObjectAttributeValueType.Boolean);
			// "count" replaces "Count" because attribute names match without regard to case, so
			// two attributes remain and the value 13 is found under "COUNT" too.
			lDetail.AddAttribute("count", 13, ObjectAttributeValueType.Integer);
			Assert.Equal(2, lDetail.Attributes.Count);
			Assert.Equal(13, lDetail.GetAttributeValue("COUNT"));
			Assert.Equal(true, lDetail.GetAttributeValue("Enabled"));
			DateTime lDate = new DateTime(2026, 12, 13, 10, 30, 0);
			lDetail.AddAttribute("Due", lDate, ObjectAttributeValueType.Date);

			TaskLog lLog = new TaskLog();
			ObjectDetail lLoaded = ObjectDetail.LoadFromXmlString(lDetail.ToXml(), true, lLog);
			Assert.False(lLog.HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Equal(13, lLoaded.GetAttributeValue("Count"));
			// A missing attribute reads as an empty string.
			Assert.Equal("", lLoaded.GetAttributeStringValue("Missing"));
			// a repair keeps the stored booleans and dates
			lLoaded.Repair();
			Assert.Equal(true, lLoaded.GetAttributeValue("Enabled"));
			Assert.Equal(lDate, lLoaded.GetAttributeValue("Due"));
			// and a floating number stored under a comma culture
			CultureInfo lCulture = CultureInfo.CurrentCulture;
			try
			{
				// de-DE uses a comma as its decimal separator; Repair must still give back 1.5 as
				// a number.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				ObjectAttribute lRate = new ObjectAttribute("Rate", 1.5, ObjectAttributeValueType.Number);
				lRate.Repair();
				Assert.Equal(1.5, lRate.GetValue());
			}
			finally
			{
				// Restoring the culture in finally keeps the change from leaking into other tests
				// even when the assert fails.
				CultureInfo.CurrentCulture = lCulture;
			}

			// Setting the clone's Count to 1 leaves the original at 13, so Clone copies the
			// attributes.
			ObjectDetail lClone = lDetail.Clone();
			lClone.GetAttributeWithName("Count").SetValue(1);
			Assert.Equal(13, lDetail.GetAttributeValue("Count"));
		}

		[Fact]
		public void ObjectDetailRepairAddsTemplateAttributesAndUpdateFollowsItsModes()
		{
			ObjectDetail lTemplate = new ObjectDetail();
			lTemplate.AddAttribute("A", "a");
			lTemplate.AddAttribute("B", "b");
			ObjectDetail lDetail = new ObjectDetail();
			lDetail.AddAttribute("A", "kept");
			lDetail.AddAttribute("Extra", "x");

			// C can be configured, so the first Repair may attach a configuration; the result is
			// recorded to compare after the template repair.
			ObjectAttribute lConfigurable = lDetail.AddAttribute("C", "c");
			lConfigurable.ConfigurationRequirementLevel = InformationRequirementLevel.Possible;
			lDetail.Repair();
			bool lIsConfigured = lConfigurable.Configuration != null;
			// Repairing with the template adds the missing B, keeps Extra, and sets A to the
			// template's "a" even though the detail held "kept".
			lDetail.Repair(lTemplate);
			// a second repair leaves the configuration as the first left it
			Assert.Equal(lIsConfigured, lConfigurable.Configuration != null);
			Assert.True(lDetail.HasAttributeWithName("B"));
			Assert.True(lDetail.HasAttributeWithName("Extra"));
			Assert.Equal("a", lDetail.GetAttributeStringValue("A"));
			// A is set back to "kept" so the next update can show whether it overwrites values.
			lDetail.GetAttributeWithName("A").SetValue("kept");

			// With Incremental_RemoveItemsMissingInSource, Extra, which the template lacks, is
			// dropped while A keeps "kept"; the plain Update afterwards does copy "a".
			lDetail.Update(lTemplate, null, new List<global::raldelio.data.UpdateMode>() { global::raldelio.data.UpdateMode.Incremental_RemoveItemsMissingInSource });
			Assert.False(lDetail.HasAttributeWithName("Extra"));
			Assert.Equal("kept", lDetail.GetAttributeStringValue("A"));
			lDetail.Update(lTemplate);
			Assert.Equal("a", lDetail.GetAttributeStringValue("A"));
		}

		[Fact]
		public void ConstraintStatementReportsBrokenRules()
		{
			ObjectAttributeValueConstraintStatement lStatement = new ObjectAttributeValueConstraintStatement();
			// The integer-type rule is High and the maximum of 10 is Low; the checks below show
			// that a failed High rule gives an error and a failed Low rule only a warning.
			lStatement.AddAttribute("__ValueType_Integer", true, ObjectAttributeValueType.Integer).Criticity = ObjectAttributeValueConstraintStatement.InformationCriticity.High;
			lStatement.AddAttribute("__MaxValue", 10, ObjectAttributeValueType.Integer).Criticity = ObjectAttributeValueConstraintStatement.InformationCriticity.Low;
			CultureInfo lCulture = new CultureInfo("en-US");

			Assert.False(lStatement.CheckValue("7", ObjectAttributeValueType.Integer, lCulture, null, null).HasTaskErrorsOrExceptionsOrWarnings());
			TaskLog lNotInteger = lStatement.CheckValue("x", ObjectAttributeValueType.Integer, lCulture, "col1", null);
			Assert.True(lNotInteger.HasTaskErrors());
			// "11" is a valid integer but exceeds 10, so it gives a warning and no error.
			TaskLog lTooLarge = lStatement.CheckValue("11", ObjectAttributeValueType.Integer, lCulture, null, null);
			Assert.False(lTooLarge.HasTaskErrors());
			Assert.True(lTooLarge.HasTaskWarnings());

			// An attribute keeps no value that its forbidden list names.
			ObjectAttribute lCode = new ObjectAttribute("Code", ObjectAttributeValueType.Text);
			lCode.ValueConstraintStatement.AddAttribute("__ForbiddenValues", "X");
			lCode.SetValue("X");
			Assert.NotEqual("X", lCode.GetStringValue());
		}

		[Fact]
		public void GlobalObjectAttributeGivesLabelsByCultureAndCopies()
		{
			GlobalObjectAttribute lTitle = new GlobalObjectAttribute("Default");
			lTitle.AddValue("fr", "Titre");
			// Culture names match without regard to case, so "FR" finds the "fr" value.
			Assert.Equal("Titre", lTitle.GetLabel("FR"));
			// There is no "de" value, so with "*" as the second argument the label is the default
			// text passed to the constructor.
			Assert.Equal("Default", lTitle.GetLabel("de", "*"));

			ObjectAttribute lAttribute = new ObjectAttribute("Name", ObjectAttributeValueType.Text);
			lAttribute.Title = lTitle;
			ObjectAttribute lCopy = new ObjectAttribute();
			lCopy.Update(lAttribute, null);
			BaseObject lBase = new BaseObject();
			lBase.Title = lTitle;
			// A clone of a BaseObject keeps its title's culture values.
			Assert.Equal("Titre", ((BaseObject)lBase.Clone()).Title.GetLabel("fr"));

			GlobalObjectAttribute lLoaded = GlobalObjectAttribute.LoadFromXmlString(lTitle.ToXml(), true, new TaskLog());
			Assert.Equal("Titre", lLoaded.GetLabel("fr"));
		}

		[Fact]
		public void CarriersCheckRepairAndRoundTrip()
		{
			string lFolder = NewFolder();
			File.WriteAllText(Path.Combine(lFolder, "in.csv"), "a;b");
			// RelativePath holds the folder and Path holds the file name; IsExisting and Check
			// find the file through both.
			RepositoryFile lFile = new RepositoryFile("in.csv") { RelativePath = lFolder };
			Assert.True(lFile.IsExisting());
			Assert.False(lFile.Check(true, false).HasTaskErrors());
			// A file that is missing from the folder makes Check report an error.
			Assert.True(new RepositoryFile("none.csv") { RelativePath = lFolder }.Check(true, false).HasTaskErrors());
			Assert.Equal("in.csv", RepositoryFile.LoadFromXmlString(lFile.ToXml()).Path);

			lFile.AvailableObjectKinds.Add(InformationCarrier.InformationCarrierObjectKind.Multiple);
			// Once Multiple has been added to the available kinds, Repair sets ObjectKind to it
			// and empties Path.
			lFile.Repair();
			Assert.Equal(InformationCarrier.InformationCarrierObjectKind.Multiple, lFile.ObjectKind);
			Assert.Equal("", lFile.Path);

			global::raldelio.data.emails.Email lEmail = new global::raldelio.data.emails.Email();
			// A new Email fails Check, and passes once it has a configuration named "mail" with a
			// settings object.
			Assert.True(lEmail.Check().HasTaskErrors());
			lEmail.Configuration = new global::raldelio.data.configuration.InformationConfigurationStatement() { InformationFormatUniqueName = "mail" };
			lEmail.Configuration.SetSettingsObject(new TestSettings());
			Assert.False(lEmail.Check().HasTaskErrors());

			DatabaseTable lTable = new DatabaseTable() { Name = "orders" };
			// A table that has only a name passes Check(false, false) without errors.
			Assert.True(lTable.Check(false, false).HasTaskErrors() == false);
			Assert.Equal("orders", ((DatabaseTable)DatabaseTable.LoadFromXmlString(lTable.ToXml())).Name);
		}

		[Fact]
		public void AppDomainPoolUnloadsADomainWhenItsLastOwnerLeaves()
		{
			AppDomainPool lPool = new AppDomainPool();
			// The first allocation creates the domain from the setup; the second, with a null
			// setup and the same name, gets that same domain and adds owner2.
			AppDomain lDomain = lPool.Allocate(new AppDomainSetup() { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory }, "pool_test", "owner1");
			lPool.Allocate(null, "pool_test", "owner2");
			Assert.Same(lDomain, lPool.GetAppDomain("pool_test"));
			lPool.Deallocate("pool_test", "owner1");
			Assert.NotNull(lPool.GetAppDomain("pool_test"));
			// Pool names match without regard to case, so "POOL_TEST" releases owner2; with no
			// owner left, the domain is gone from the pool.
			lPool.Deallocate("POOL_TEST", "owner2");
			Assert.Null(lPool.GetAppDomain("pool_test"));
		}

		[Fact]
		public void ArgumentHandlerReadsSwitchesByAlias()
		{
			ApplicationArgumentHandler lHandler = new ApplicationArgumentHandler();
			// folder is registered with true and two aliases and is read with the value that
			// follows it; verbose, registered with false, is only checked for presence.
			lHandler.AddDictionaryEntry("folder", true, "-f", "--folder");
			lHandler.AddDictionaryEntry("verbose", false, "-v");
			// "--FOLDER" matches the "--folder" alias without regard to case, and the unknown
			// "-unknown" switch passes without failure; an unregistered name reads as "".
			lHandler.BuildValueEntries(new string[] { "--FOLDER", "/tmp/x", "-v", "-unknown" });
			Assert.Equal("/tmp/x", lHandler.GetValue("folder"));
			Assert.True(lHandler.HasArgument("verbose"));
			Assert.Equal("", lHandler.GetValue("missing"));
		}

		[Fact]
		public void VersioningComparesAndIncrementsVersions()
		{
			// The zero fourth part is dropped, so 1, 2, 3, 0 gives "1.2.3".
			Assert.Equal("1.2.3", VersioningHelper.GetVersion(1, 2, 3, 0));
			Assert.True(VersioningHelper.IsVersionMajor("2.0.0.0", "1.9.0.0", 3));
			// Compared on two parts, 1.2 against 1.2 gives null rather than false.
			Assert.Null(VersioningHelper.IsVersionMajor("1.2.0.0", "1.2.5.0", 2));
			// the part that "*" marks is incremented
			string lVersion;
			VersioningHelper.GetIncrementedVersion("1.2.4.0", "0.0.0.*", out lVersion, "1.2.3.9");
			Assert.Equal("1.2.4.0", lVersion);
			// "1.*.0" marks the middle part, so 4 becomes 5, and the last part becomes the
			// pattern's 0, giving "1.5.0".
			VersioningHelper.GetIncrementedVersion("1.4.2", "1.*.0", out lVersion);
			Assert.Equal("1.5.0", lVersion);
		}

		[Fact]
		public void StringHelpersParseScriptText()
		{
			// The outer quotes are removed and each doubled quote inside becomes a single one.
			Assert.Equal("say \"hi\"", StringParser.GetValueFromText("\"say \"\"hi\"\"\""));
			// The comma inside the parentheses is skipped, so the next top-level comma is found at
			// index 6.
			Assert.Equal(6, StringParser.GetIndexOfNextString("f(a,b),c", ",", 0));
			Assert.Equal("a/b/", StringHelper.GetEndedString("a/b", "/"));
			Assert.Equal(2, StringHelper.CountOccurencesOfChar("a.b.c", '.'));
		}
	}
}
