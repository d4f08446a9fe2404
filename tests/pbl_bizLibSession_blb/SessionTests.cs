/*
 * Checks the session library against a running application: logging in and out, saving a user's
 * preferences and selections and reading them back in a later session, navigation history, and
 * script words evaluated by the interpreter. Each test calls SessionApp.Start, which builds a new
 * GUID-named application folder, so no two tests share users or saved files. The runtime folder
 * that Start returns becomes the SessionManager root, and user files land under its users folder.
 * The pageSize option set up here, with a default of "10", is the preference the first test
 * changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using raldelio.data.information;
using raldelio.data.objects;
using raldelio.system.tracking;
using cor_runtime_wdl.application;
using cor_runtime_wdl.application.options;
using cor_runtime_wdl.application.system;
using cor_runtime_wdl.business.roles;
using pbl_bizLibSession_blb.classes;
using pbl_bizLibSession_blb.classes.navigation;
using Xunit;

namespace Tests.pbl_bizLibSession_blb
{
	/// <summary>
	/// An application folder holding the "session" library (copied from the build output's
	/// lib\session) and a data module FORMTEST on the PostgreSQL server of the tests (PGPORT,
	/// PGUSER), started as the desktop application starts it.
	/// </summary>
	public static class SessionApp
	{
		/// <summary>
		/// When PGPORT or PGUSER is unset, the port falls back to 5432 and the user to postgres.
		/// </summary>
		public static readonly string ConnectionString = "Provider=PostgreSQL OLE DB Provider;Data Source=127.0.0.1;Port="
			+ (Environment.GetEnvironmentVariable("PGPORT") ?? "5432") + ";Location=postgres;User ID=" + (Environment.GetEnvironmentVariable("PGUSER") ?? "postgres");

		public static ApplicationManager Start(out string aRootFolder)
		{
			// The trailing "/" lets every later path be built by plain concatenation.
			string lFolder = Path.Combine(Path.GetTempPath(), "sessionapp_" + Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(lFolder + "lib/session");
			foreach (string lFile in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", "session")))
				File.Copy(lFile, lFolder + "lib/session/" + Path.GetFileName(lFile));
			// The data module file is written under the name ApplicationManager expects, before
			// the manager is constructed.
			File.WriteAllText(lFolder + ApplicationManager.DataModuleFileName, "<dataModuleDictionary>\n"
				+ "  <dataModule name=\"FORMTEST\" databaseName=\"formtest\" connectionKind=\"OleDb\" databaseKind=\"PostgreSQL\" connectionString=\"" + ConnectionString + "\" />\n"
				+ "</dataModuleDictionary>\n");
			ApplicationOptionStatement lDefinition = new ApplicationOptionStatement { DefaultTheme = "default", DefaultUICultureName = "en" };
			// The option's value specification levels are Runtime and Configuration.
			lDefinition.AddAttribute("pageSize", "10").ValueSpecificationLevels = new List<InformationSpecificationLevel> { InformationSpecificationLevel.Runtime, InformationSpecificationLevel.Configuration };
			ApplicationManager lApplication = new ApplicationManager(lFolder, RuntimeMode.Runtime, lDefinition, null, lFolder, "testapp");
			// If Start fails, the application's task log text becomes the assert message, so the
			// cause shows in the test output.
			Assert.True(lApplication.Start(), lApplication.TaskLog.ToString());
			// The SessionManager root is the runtime subfolder of the application folder.
			aRootFolder = lFolder + "runtime";
			return lApplication;
		}
	}

	public class SessionTests
	{
		[Fact]
		public void LogIn_CreatesPreferences_SelectionsSavedAndLoaded_LogOut()
		{
			string lRoot;
			ApplicationManager lApplication = SessionApp.Start(out lRoot);
			SessionManager lSession = new SessionManager(lApplication, lRoot);
			// The login "DOMAIN\\Ann" gives the user folder "domain.ann", with domain and name
			// lowercased and joined by a dot.
			Assert.False(lSession.LogIn("DOMAIN\\Ann").HasTaskErrorsOrExceptions());
			string lUserFolder = lRoot + "/users/domain.ann/";
			// The .aup file, named after the application "testapp", exists right after login,
			// before any save.
			Assert.True(File.Exists(lUserFolder + "testapp.aup"));
			lSession.ChangeUICulture("fr");
			lSession.CurrentVisitor.PreferenceStatement.GetAttributeWithName("pageSize").SetValue("50");
			// One persistent selection with id 42 and one temporary selection are made; only the
			// persistent one is expected back in the next session.
			lSession.CurrentVisitor.SelectionStatement.Select(InformationPersistenceLevel.Persistent, "doc", new[] { new[] { "id", "42" } });
			lSession.CurrentVisitor.SelectionStatement.Select(InformationPersistenceLevel.Temporary, "tmp");
			// Save writes the .aus file that the next session of this user reads.
			Assert.False(lSession.Save().HasTaskErrorsOrExceptions());
			Assert.True(File.Exists(lUserFolder + "testapp.aus"));

			// the next session of the same user finds its preferences and its persistent selections
			SessionManager lNext = new SessionManager(lApplication, lRoot);
			lNext.LogIn("DOMAIN\\Ann");
			// Both the culture "fr" and pageSize "50", set before the save, come back at login.
			Assert.Equal("fr", lNext.CurrentUICultureName);
			Assert.Equal("50", lNext.CurrentVisitor.PreferenceStatement.GetAttributeStringValue("pageSize"));
			Assert.Equal("42", lNext.CurrentVisitor.SelectionStatement.GetSelectionIdValue(InformationPersistenceLevel.Persistent, "doc", "id"));
			Assert.False(lNext.CurrentVisitor.SelectionStatement.HasSelection(InformationPersistenceLevel.Temporary, "tmp"));

			// After logout the visitor is public with an empty login, and the culture falls back
			// to the application default "en".
			lNext.LogOut();
			Assert.False(lNext.IsLogged);
			Assert.Equal(Visitor.UserKind.Public, lNext.CurrentVisitor.Kind);
			Assert.Equal("", lNext.CurrentVisitor.CompleteLogin);
			Assert.Equal("en", lNext.CurrentUICultureName);
		}

		[Fact]
		public void Navigation_BackAndForward()
		{
			string lRoot;
			SessionManager lSession = new SessionManager(SessionApp.Start(out lRoot), lRoot);
			lSession.LogIn("bob");
			VisitorNavigation lNavigation = lSession.Navigation;
			foreach (string lName in new[] { "home", "project", "document" })
				lNavigation.Do_GoToSection(new VisitorNavigationSection(lName, false));
			// Going to the section that is already current adds no entry, so three sections
			// remain.
			lNavigation.Do_GoToSection(new VisitorNavigationSection("document", false));
			Assert.Equal(3, lNavigation.NavigationSections.Count);

			// Lowering CurrentIndex by one makes "project" current, and "home" becomes the
			// previous section.
			lNavigation.CurrentIndex -= 1;
			Assert.Equal("project", lNavigation.CurrentNavigationSection.CompleteSectionName);
			Assert.Equal("home", lNavigation.GetPreviousNavigationSection().CompleteSectionName);
			lNavigation.CurrentIndex += 1;
			Assert.Equal("document", lNavigation.GetCurrentNavigationSection().CompleteSectionName);

			// going somewhere after going back drops the forward history
			lNavigation.CurrentIndex -= 1;
			// The current section is "project" at this point, so "document" is replaced by
			// "search", and the index points at the new last entry, 2.
			lNavigation.Do_GoToSection(new VisitorNavigationSection("search", false));
			Assert.Equal(new[] { "home", "project", "search" }, lNavigation.NavigationSections.ConvertAll(s => s.CompleteSectionName));
			Assert.Equal(2, lNavigation.CurrentIndex);
			Assert.Equal(4, lNavigation.Log.TaskResults.Count);
			// The fourth log result records the logged user's id in its detail.
			Assert.Equal("bob", lNavigation.Log.TaskResults[3].Detail.GetAttributeValue("userId"));
		}

		[Fact]
		public void ScriptWords_ThroughTheInterpreter()
		{
			string lRoot;
			SessionManager lSession = new SessionManager(SessionApp.Start(out lRoot), lRoot);
			lSession.LogIn("carl");
			// This SessionPersistent selection with id 7 is what the
			// %SessionSelection(doc)->%Id(id) word returns below.
			lSession.CurrentVisitor.SelectionStatement.Select(InformationPersistenceLevel.SessionPersistent, "doc", new[] { new[] { "id", "7" } });
			string lResult;
			// The | separators stay in the result between the value of each word, so four words
			// give "carl|%True()|7|en"; IsLogged comes back as the word %True(), and the culture
			// is the default "en".
			TaskLog lLog = lSession.ScriptInterpreter.Interpret("%CurrentVisitor()->%Login()|%CurrentVisitor()->%IsLogged()|%CurrentVisitor()->%SessionSelection(doc)->%Id(id)|%CurrentVisitor()->%CurrentUICulture()", out lResult, null);
			Assert.False(lLog.HasTaskErrorsOrExceptions(), lLog.ToString());
			Assert.Equal("carl|%True()|7|en", lResult);
			// a right granted by one of the visitor's roles is granted
			BusinessRole lEditor = new BusinessRole();
			lEditor.RightStatement.AddAttribute("doc#edit", true, ObjectAttributeValueType.Boolean);
			// The second role is empty, so doc#edit comes only from lEditor, and doc#drop is in
			// neither role.
			lSession.CurrentVisitor.DefineRightStatement("*", new List<BusinessRole> { lEditor, new BusinessRole() }, null);
			lSession.ScriptInterpreter.Interpret("%CurrentVisitor()->%UserRight(\"doc\",\"edit\")|%CurrentVisitor()->%UserRight(\"doc\",\"drop\")", out lResult, null);
			// UserRight answers in capitals, TRUE and FALSE, unlike the %True() word that IsLogged
			// gives.
			Assert.Equal("TRUE|FALSE", lResult);

			// logging out clears the session's data context: no current visitor any more
			lSession.LogOut();
			lSession.ScriptInterpreter.Interpret("%CurrentVisitor()->%Login()", out lResult, null);
			// After logout the login word yields an empty string, and asking for a selection
			// reports no error or exception.
			Assert.Equal("", lResult);
			Assert.False(lSession.ScriptInterpreter.Interpret("%CurrentVisitor()->%Selection(doc)", out lResult, null).HasTaskErrorsOrExceptions());
		}
	}
}
