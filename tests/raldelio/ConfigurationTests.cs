/*
 * Tests that a configuration statement keeps a settings object as XML text and reads its values
 * back by name, and that an information reference's check depends on its source kind.
 */
using raldelio.data.configuration;
using raldelio.data.information;
using raldelio.data.references;
using raldelio.data.settings;
using Xunit;

namespace Tests.raldelio
{
	/// <summary>
	/// Settings type with one string property, whose default ";" shows up in the serialized XML.
	/// </summary>
	public class TestSettings : FormatSettings
	{
		public string Separator { get; set; } = ";";
	}

	public class ConfigurationTests
	{
		[Fact]
		public void ConfigurationKeepsItsSettingsAsTextAndReadsThemByName()
		{
			InformationConfigurationStatement lStatement = new InformationConfigurationStatement();
			Assert.Equal(InformationRequirementLevel.Possible, lStatement.SettingsRequirementLevel);
			lStatement.SetSettingsObject(new TestSettings());
			Assert.Contains("<Separator>;</Separator>", lStatement.SettingsDefinitionReference.DataString);
			// The lowercase name still finds Separator, so lookup ignores case; an unknown name
			// yields an empty string, not an error.
			Assert.Equal(";", lStatement.GetSettingsObjectStringValue("separator"));
			Assert.Equal("", lStatement.GetSettingsObjectStringValue("Unknown"));
		}

		[Fact]
		public void ReferenceCheckFollowsItsSourceKind()
		{
			Assert.True(new InformationReference(InformationReferenceSourceKind.XmlFile) { FilePath = "/nonexistent/file.xml" }.Check().HasTaskErrors());
			// A script reference with no script fails its check.
			Assert.True(new InformationReference(InformationReferenceSourceKind.DkMScript).Check("id").HasTaskErrors());
			Assert.False(new InformationReference(InformationReferenceSourceKind.DkMScript) { Script = "%TRUE()" }.Check().HasTaskErrors());
			// a text reference holds its text in its data string, not in a file path
			Assert.False(new InformationReference(InformationReferenceSourceKind.TextString) { DataString = "text" }.Check().HasTaskErrors());
			// With only a file path and no data string, a text reference fails.
			Assert.True(new InformationReference(InformationReferenceSourceKind.TextString) { FilePath = "/srv/a.txt" }.Check().HasTaskErrors());
			// Clone carries DataType over to the copy.
			Assert.Equal("schema", new InformationReference() { DataType = "schema" }.Clone().DataType);
		}
	}
}
