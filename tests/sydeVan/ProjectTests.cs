using System;
using System.IO;
using System.Linq;
using cor_runtime_wdl.application.options;
using pbl_bizLibBpm_blb.classes.actions;
using raldelio.data.@global;
using raldelio.system.assembly;
using raldelio.system.tracking;
using garbeRen.informationKinds.schemas;
using sydeVan.classes.engine;
using sydeVan.projects.bpm;
using sydeVan.projects.extensions;
using Xunit;

namespace Tests.sydeVan
{
	public class ProjectTests
	{
		// TripleDES: a 24-character key and an 8-character IV (the module's public key).
		private const string PrivateKey = "0123456789abcdefghijklmn";
		private const string PublicKey = "pub4keys";

		private static string NewFolder()
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N")) + "/";
			Directory.CreateDirectory(lFolder);
			return lFolder;
		}

		private static BpmProjectManager NewManager(string aRootFolder)
		{
			BpmProjectManager lManager = new BpmProjectManager(new AppDomainPool(), PrivateKey, BpmProjectManager.DomainLoadingMode.CurrentDomain);
			lManager.SetFolders(aRootFolder + "projects/", aRootFolder + "extensions/");
			lManager.UpdateBusinessModules(lManager.ExtensionRootFolder);
			lManager.UserProfileFolderPath = aRootFolder + "users/";
			Directory.CreateDirectory(lManager.UserProfileFolderPath);
			return lManager;
		}

		private static string Messages(TaskLog aTaskLog)
		{
			return string.Join("\n", aTaskLog.TaskResults.Select(r => r.Title.GetLabel() + " " + r.Description.GetLabel()));
		}

		[Fact]
		public void CreateSaveAndLoadAgain()
		{
			string lRoot = NewFolder();
			BpmProjectManager lManager = NewManager(lRoot);
			TaskLog lLog = lManager.Create("demo", new GlobalObjectAttribute("Demo"), new GlobalObjectAttribute("A demo"), null);
			Assert.False(lLog.HasTaskErrorsOrExceptions(), Messages(lLog));
			string lId = lManager.CurrentProject.Id;
			// Creating a second project keeps the first one's unsaved folder.
			Assert.False(NewManager(lRoot).Create("other", null, null, null).HasTaskErrorsOrExceptions());
			Assert.True(File.Exists(lManager.CurrentProject.FilePath));

			// the path's form that the desktop code builds
			TaskLog lSaveLog = lManager.SaveMLS(lRoot + @"projects\demo.mls");
			Assert.False(lSaveLog.HasTaskErrorsOrExceptions(), Messages(lSaveLog));
			foreach (string lFile in new[] { "projects/demo.mls", "projects/" + lId + "/" + lId + ".mlp", "projects/" + lId + "/" + lId + ".dlb", "users/" + lId + ".pup" })
			{
				Assert.True(File.Exists(lRoot + lFile), lFile);
			}

			foreach (string lFile in new[] { lRoot + "projects/demo.mls", lRoot + "projects/" + lId + "/" + lId + ".mlp" })
			{
				BpmProjectManager lLoader = NewManager(lRoot);
				TaskLog lLoadLog = new TaskLog();
				Assert.True(lLoader.LoadFile(lFile, true, lLoadLog), Messages(lLoadLog));
				Assert.Equal("demo", lLoader.CurrentProject.Name);
				Assert.Equal(lId, lLoader.CurrentProject.Id);
				Assert.NotNull(lLoader.CurrentProject.UserProject);
				// The project's own script words (alvarel_bpm) reach the loaded project.
				string lResult;
				TaskLog lScriptLog = lLoader.ScriptInterpreter.Interpret("%CurrentProject()->%DocumentSchemas()->%Count()", out lResult, null);
				Assert.False(lScriptLog.HasTaskErrorsOrExceptions(), Messages(lScriptLog));
				Assert.Equal("0", lResult);
			}

			// A sample (.mlx beside its project folder) opens as a new unsaved copy.
			Directory.CreateDirectory(lRoot + "samples/" + lId);
			foreach (string lFile in Directory.GetFiles(lRoot + "projects/" + lId))
			{
				File.Copy(lFile, lRoot + "samples/" + lId + "/" + Path.GetFileName(lFile));
			}
			File.Copy(lRoot + "users/" + lId + ".pup", lRoot + "samples/" + lId + "/" + lId + ".pup");
			Assert.False(new ExtensionReference() { ProjectId = lId, Kind = ExtensionReference.ExtensionElementKind.Sample }.Save(lRoot + "samples/" + lId + ".mlx").HasTaskErrorsOrExceptions());
			BpmProjectManager lSampleLoader = NewManager(lRoot);
			TaskLog lSampleLog = new TaskLog();
			Assert.True(lSampleLoader.LoadFile(lRoot + "samples/" + lId + ".mlx", false, lSampleLog), Messages(lSampleLog));
			Assert.Equal("demo", lSampleLoader.CurrentProject.Name);
			Assert.NotEqual(lId, lSampleLoader.CurrentProject.Id);
			Assert.True(lSampleLoader.IsCurrentProjectUnsaved());

			// A copy that cannot be written (a folder holds its name) keeps the project's own file.
			Directory.CreateDirectory(lManager.CurrentProject.CurrentFolderPath + "copy.mlp");
			Assert.True(lManager.CurrentProject.Save(lManager.CurrentProject.CurrentFolderPath + "copy.mlp", false).HasTaskErrorsOrExceptions());
			Assert.True(File.Exists(lManager.CurrentProject.FilePath));
			// and so does a save whose backup cannot be made (a folder holds its name and a file of the project's)
			Directory.CreateDirectory(lManager.CurrentProject.CurrentFolderPath + lId + "_bkp.mlp");
			File.WriteAllText(lManager.CurrentProject.CurrentFolderPath + lId + "_bkp.mlp/" + lId + ".mlp", "");
			Assert.True(lManager.CurrentProject.Save().HasTaskErrorsOrExceptions());
			Assert.True(File.Exists(lManager.CurrentProject.FilePath));
		}

		[Fact]
		public void BuildInstallAndUseModule()
		{
			string lRoot = NewFolder();
			BpmProjectManager lManager = NewManager(lRoot);
			Assert.False(lManager.Create("square", new GlobalObjectAttribute("Square"), null, null).HasTaskErrorsOrExceptions());
			// The square's library (006's) gives its action's task and its document schema's kind.
			string lBin = AppDomain.CurrentDomain.BaseDirectory + "/";
			foreach (string lFile in Directory.GetFiles(lBin + "lib", "ECM_Generic.*").Concat(new[] { lBin + "garbeRen.dll" }))
			{
				File.Copy(lFile, lManager.GetProjectLibraryFolder() + Path.GetFileName(lFile));
			}
			Assert.False(lManager.ReLoad().HasTaskErrorsOrExceptions());
			lManager.CurrentProject.AddDataSchema(new DocumentSchema_TextTable() { Name = "orders" });
			lManager.CurrentProject.AddAction(new BpmAction(new BpmActionProfile(lManager.BusinessUniverse.GetBusinessTaskWithUniqueName("Ecm_CheckTableFile").Clone())) { Name = "fromModule" });
			string lModuleId = lManager.CurrentProject.Id;

			// Export writes the project as plain XML without keys.
			string lNewVersion;
			Assert.False(lManager.CurrentProject.Export(lRoot + "export.mlp", null, null, null, null, null, out lNewVersion).HasTaskErrorsOrExceptions());
			Assert.Contains("fromModule", File.ReadAllText(lRoot + "export.mlp"));

			foreach (bool lIsExpired in new[] { false, true })
			{
				string lZip = lRoot + (lIsExpired ? "expired" : "module") + ".zip";
				TaskLog lBuildLog = lManager.BuildModule(lZip, PublicKey, false, lIsExpired ? DateTime.Now.AddDays(-1) : (DateTime?)null, "0", null, null, null);
				Assert.False(lBuildLog.HasTaskErrorsOrExceptions(), Messages(lBuildLog));

				string lInstallRoot = NewFolder();
				BpmProjectManager lUser = NewManager(lInstallRoot);
				Assert.False(lUser.InstallModule(lZip).HasTaskErrorsOrExceptions());
				// The module's project file is encrypted; its reference (.mlx) carries the public key.
				Assert.DoesNotContain("fromModule", File.ReadAllText(lInstallRoot + "extensions/" + lModuleId + "/" + lModuleId + ".mlp"));
				lUser.UpdateBusinessModules(lUser.ExtensionRootFolder);
				Assert.Equal(PublicKey, lUser.GetBusinessExtensionReference(lModuleId).Key);

				TaskLog lCreateLog = lUser.Create("client", null, null, lModuleId);
				Assert.Equal(lIsExpired, lCreateLog.TaskErrors.Any(e => e.Title.GetLabel() == "Square expired."));
				Assert.Equal(!lIsExpired, lUser.CurrentProject.Actions.Any(a => a.Name == "fromModule"));
				if (!lIsExpired)
				{
					// The client project runs the module's task and holds its document schema, saved and loaded again too.
					Assert.DoesNotContain(BpmActionExecutor.Check(lUser, lUser.CurrentProject.Actions.First(a => a.Name == "fromModule").ActionProfile).TaskErrors, e => e.Title.GetLabel() == "Could not retrieve the business task.");
					Assert.NotNull(lUser.CurrentProject.GetDataSchemaWithName("orders"));
					Assert.False(lUser.SaveMLS(lInstallRoot + "projects/client.mls").HasTaskErrorsOrExceptions());
					BpmProjectManager lLoader = NewManager(lInstallRoot);
					TaskLog lLoadLog = new TaskLog();
					Assert.True(lLoader.LoadFile(lInstallRoot + "projects/client.mls", false, lLoadLog), Messages(lLoadLog));
					Assert.NotNull(lLoader.CurrentProject.GetDataSchemaWithName("orders"));
					// A module file that isn't there is reported.
					Assert.True(lUser.InstallModule(lRoot + "none.zip").HasTaskErrorsOrExceptions());
				}
			}
		}

		[Fact]
		public void AnalyzerRepairsProjectAndUserProfiles()
		{
			string lRoot = NewFolder();
			BpmProjectManager lManager = NewManager(lRoot);
			// the name's bad pairs are replaced, shrinking it while it is checked
			Assert.False(lManager.Create("a!a!a!a!a!", null, null, null).HasTaskErrorsOrExceptions());
			// a master data element of repository kind that holds no file yet
			lManager.CurrentProject.AddMasterDataElement(new global::raldelio.data.objects.ObjectAttribute("logo", global::raldelio.data.objects.ObjectAttributeValueType.Object) { InformationCarrierKind = global::raldelio.data.information.InformationCarrier.InformationCarrierKind.RepositoryFile });
			BpmAction lAction = new BpmAction(BpmActionProfile.ProfileKind.BusinessTask) { Id = "Action_UPPER" };
			lManager.CurrentProject.AddAction(lAction);
			UserBpmProject lUserProject = lManager.CurrentProject.UserProject;
			lUserProject.AddActionProfileStatement(new BpmActionProfileStatement("action_upper"));
			lUserProject.AddActionProfileStatement(new BpmActionProfileStatement("gone"));
			// the default flag on a role of another name, and a role without a name
			lManager.CurrentProject.BusinessRoles = new System.Collections.Generic.List<global::cor_runtime_wdl.business.roles.BusinessRole>() { new global::cor_runtime_wdl.business.roles.BusinessRole() { Name = "Manager", IsDefault = true }, new global::cor_runtime_wdl.business.roles.BusinessRole() { Name = null } };

			lManager.Analyzer.Repair(lManager.GetProjectLibraryFolder());

			Assert.Equal("_____", lManager.CurrentProject.Name);
			Assert.IsType<global::raldelio.data.repository.RepositoryFile>(lManager.CurrentProject.MasterDataDetail.Attributes[0].GetValue());
			Assert.Equal("Default", lManager.CurrentProject.GetDefaultBusinessRole().Name);
			Assert.Contains("registered", lManager.CurrentProject.RegistrationModes);
			// The statement of an existing action is kept, whatever the case of its id, and gets one default profile.
			BpmActionProfileStatement lStatement = Assert.Single(lUserProject.ActionProfileStatements);
			Assert.Equal("action_upper", lStatement.ActionId);
			Assert.True(Assert.Single(lStatement.Profiles).IsDefault);

			// User option profiles are saved and read back with the user project (.pup).
			lUserProject.AddOptionProfileStatement("automaticMessages").AddProfile("default").AddAttribute("isHidden_m1", true, global::raldelio.data.objects.ObjectAttributeValueType.Text);
			Assert.False(lUserProject.Save(lRoot + "user.pup").HasTaskErrorsOrExceptions());
			UserBpmProject lLoaded = UserBpmProject.Load(lRoot + "user.pup", true, new TaskLog());
			Assert.Equal("action_upper", Assert.Single(lLoaded.ActionProfileStatements).ActionId);
			Assert.Equal("True", lLoaded.GetOptionProfileStatementWithName("AUTOMATICMESSAGES").GetProfile("default").GetAttributeStringValue("isHidden_m1"));
		}
	}
}
