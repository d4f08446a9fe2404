/*
 * Checks two file helpers, each test in a new temp folder. ZipHelper zips a folder tree with a
 * password and unzips it, and IniFile writes, overwrites, reads and removes sections.
 */
using System;
using System.IO;
using pbl_bizLibEcm_blb.classes.documents.files;
using pbl_bizLibEcm_blb.classes.zip;
using raldelio.system.tracking;
using Xunit;

namespace Tests.pbl_bizLibEcm_blb
{
	public class EcmFileTests
	{
		private static string NewFolder()
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lFolder);
			return lFolder;
		}

		[Fact]
		public void ZipFolderWithPasswordAndUnzip()
		{
			string lFolder = NewFolder();
			Directory.CreateDirectory(Path.Combine(lFolder, "in", "sub"));
			File.WriteAllText(Path.Combine(lFolder, "in", "a.txt"), "alpha");
			File.WriteAllText(Path.Combine(lFolder, "in", "sub", "b.txt"), "beta");
			string lZipFilePath = Path.Combine(lFolder, "out.zip");

			// Zipping in/ with the password secret gives a clean log.
			Assert.False(ZipHelper.ZipFolder(Path.Combine(lFolder, "in"), lZipFilePath, "secret").HasTaskErrorsOrExceptionsOrWarnings());
			// A wrong password is reported in the log, not thrown.
			Assert.True(ZipHelper.Unzip(lZipFilePath, Path.Combine(lFolder, "bad"), "wrong").HasTaskErrorsOrExceptionsOrWarnings());
			// Unzipping with the right password rebuilds the tree, sub/b.txt included.
			Assert.False(ZipHelper.Unzip(lZipFilePath, Path.Combine(lFolder, "out"), "secret").HasTaskErrorsOrExceptionsOrWarnings());
			Assert.Equal("alpha", File.ReadAllText(Path.Combine(lFolder, "out", "a.txt")));
			Assert.Equal("beta", File.ReadAllText(Path.Combine(lFolder, "out", "sub", "b.txt")));
		}

		[Fact]
		public void IniReadWriteRemoveSection()
		{
			IniFile lIniFile = new IniFile(Path.Combine(NewFolder(), "settings.ini"));
			lIniFile.Write("Main", "Path", "C:\\data");
			lIniFile.Write("Other", "Mode", "1");
			// The second write replaces C:\data, and the read with lower-case main and path still
			// finds the new value.
			lIniFile.Write("Main", "Path", "D:\\data");
			Assert.Equal("D:\\data", lIniFile.Read("main", "path"));
			Assert.Equal("1", lIniFile.Read("Other", "Mode"));
			lIniFile.RemoveSection("Main");
			// After RemoveSection the key reads as an empty string, while section Other is
			// untouched.
			Assert.Equal("", lIniFile.Read("Main", "Path"));
			Assert.Equal("1", lIniFile.Read("Other", "Mode"));
		}
	}
}
