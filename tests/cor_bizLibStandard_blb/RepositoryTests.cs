/*
 * Exercises the repository connection managers against a temporary local folder and against an FTP
 * server. The local tests get a fresh folder tree per test instance from the constructor and lose
 * it in Dispose. They list, pull, push and delete through RepositoryConnectionManager_FileLocal
 * and through the manager that RepositoryConnectionManager.Create returns for a null
 * configuration. The FTP tests build a configuration with CreateConfiguration, open the
 * connection, push, list and pull, then close. CreateConfiguration is also used by the copy-task
 * test of the garbeRen tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using raldelio.data.connections;
using raldelio.data.information;
using raldelio.data.repository;
using raldelio.system.tracking;
using cor_bizLibStandard_blb.connectionKinds;
using cor_bizLibStandard_blb.connectionKinds.fileLocal;
using cor_bizLibStandard_blb.connectionKinds.ftp;
using Xunit;

namespace Tests.cor_bizLibStandard_blb
{
	/// <summary>
	/// The file-local repository, with paths joined by backslashes as the callers join them
	/// (MONO_IOMAP=all maps them).
	/// </summary>
	public class FileLocalRepositoryTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own folder, named by a GUID in its 32-digit "N" form. The
		/// trailing backslash lets every path below be built by plain concatenation, e.g. myFolder
		/// + "src\\a.txt".
		/// </summary>
		private readonly string myFolder = Path.Combine(Path.GetTempPath(), "repo_" + Guid.NewGuid().ToString("N")) + "\\";

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts from the same tree: src
		/// holding a.txt and b.csv, and src\sub holding c.TXT, whose upper-case extension checks
		/// filter case.
		/// </summary>
		public FileLocalRepositoryTests()
		{
			Directory.CreateDirectory(myFolder + "src\\sub");
			File.WriteAllText(myFolder + "src\\a.txt", "a");
			File.WriteAllText(myFolder + "src\\b.csv", "b");
			File.WriteAllText(myFolder + "src\\sub\\c.TXT", "c");
		}

		/// <summary>
		/// Removes the whole tree after each test, including the files a test created under out or
		/// pushed.
		/// </summary>
		public void Dispose()
		{
			RepositoryConnectionManager_FileLocal.DeleteFolder(myFolder);
		}

		[Fact]
		public void ListsByFilterKindAndDepth()
		{
			var lManager = new RepositoryConnectionManager_FileLocal(null);
			// A recursive File listing with "*.txt" also returns sub\c.TXT, so filter matching
			// ignores case; the expected order puts the folder's own files before those of its
			// subfolder.
			Assert.Equal(new[] { myFolder + "src\\a.txt", myFolder + "src\\sub\\c.TXT" },
				lManager.GetRepositoryElements(myFolder + "src", "*.txt", true, RepositoryElement.RepositoryElementKind.File).Select(e => e.FullName));
			// Without a kind filter, a non-recursive listing returns files and the folder sub
			// together, and a trailing backslash on the folder is accepted.
			Assert.Equal(new[] { "a.txt", "b.csv", "sub" }, lManager.GetRepositoryElements(myFolder + "src\\", "*.*", false).Select(e => e.Name));
			Assert.Equal(RepositoryElement.RepositoryElementKind.Folder, lManager.GetRepositoryElements(myFolder + "src", "*", false, RepositoryElement.RepositoryElementKind.Folder).Single().Kind);
			// A folder that does not exist gives an empty list rather than an exception.
			Assert.Empty(lManager.GetRepositoryElements(myFolder + "missing", "*.*", true));
			// a container repository file gives the files of its folder that match its filter
			RepositoryFile lRepositoryFile = new RepositoryFile(myFolder + "src") { ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer, Filter = "*.csv" };
			// GetFilePaths is static and, with no connection kind set, reads the local folder;
			// b.csv is the only match of "*.csv".
			Assert.Equal(new[] { myFolder + "src\\b.csv" }, RepositoryConnectionManager.GetFilePaths(lRepositoryFile));
		}

		[Fact]
		public void PullsAndPushesIntoNewFoldersAndKeepsFilesUnlessOverwriting()
		{
			// With a null configuration Create returns a manager that works on local paths, as the
			// calls below show.
			RepositoryConnectionManager lManager = RepositoryConnectionManager.Create(null);
			// The pull creates the missing folders out and out\x on the way.
			Assert.False(lManager.Pull(myFolder + "src\\a.txt", myFolder + "out\\x\\a.txt", false).HasTaskErrorsOrExceptions());
			Assert.Equal("a", File.ReadAllText(myFolder + "out\\x\\a.txt"));
			// Pulling onto an existing file without overwrite is reported as an error and leaves
			// the content "a" in place; the next call, with overwrite true, replaces it with "b".
			Assert.True(lManager.Pull(myFolder + "src\\b.csv", myFolder + "out\\x\\a.txt", false).HasTaskErrorsOrExceptions());
			Assert.Equal("a", File.ReadAllText(myFolder + "out\\x\\a.txt"));
			Assert.False(lManager.Pull(myFolder + "src\\b.csv", myFolder + "out\\x\\a.txt", true).HasTaskErrorsOrExceptions());
			Assert.Equal("b", File.ReadAllText(myFolder + "out\\x\\a.txt"));
			// a folder is pushed file by file, without its subfolders
			Assert.False(lManager.Push(myFolder + "src\\", myFolder + "pushed", false).HasTaskErrorsOrExceptions());
			Assert.Equal(new[] { "a.txt", "b.csv" }, lManager.GetRepositoryElements(myFolder + "pushed", "*.*", true).Select(e => e.Name));
		}

		[Fact]
		public void DeletesFilesAndFoldersAndReportsWhatStaysLocked()
		{
			// DeleteFile is static and returns a log; deleting the same file a second time must
			// not report an error either.
			Assert.False(RepositoryConnectionManager_FileLocal.DeleteFile(myFolder + "src\\a.txt").HasTaskErrorsOrExceptions());
			Assert.False(File.Exists(myFolder + "src\\a.txt"));
			Assert.False(RepositoryConnectionManager_FileLocal.DeleteFile(myFolder + "src\\a.txt").HasTaskErrorsOrExceptions());
			// A read-only file is still deleted without error.
			File.SetAttributes(myFolder + "src\\b.csv", FileAttributes.ReadOnly);
			Assert.False(RepositoryConnectionManager_FileLocal.DeleteFile(myFolder + "src\\b.csv").HasTaskErrorsOrExceptions());
			Assert.False(File.Exists(myFolder + "src\\b.csv"));
			// FileShare.None holds c.TXT exclusively, so WaitForFile with a zero wait returns true
			// while the stream is open and false once it is disposed.
			using (new FileStream(myFolder + "src\\sub\\c.TXT", FileMode.Open, FileAccess.Read, FileShare.None))
			{
				Assert.True(RepositoryConnectionManager_FileLocal.WaitForFile(myFolder + "src\\sub\\c.TXT", 0));
			}
			Assert.False(RepositoryConnectionManager_FileLocal.WaitForFile(myFolder + "src\\sub\\c.TXT", 0));
			// DeleteFolder removes src together with its subfolder sub and the remaining c.TXT.
			Assert.False(RepositoryConnectionManager_FileLocal.DeleteFolder(myFolder + "src\\").HasTaskErrorsOrExceptions());
			Assert.False(Directory.Exists(myFolder + "src"));
		}
	}

	/// <summary>
	/// An FTP server on 127.0.0.1 (port FTPPORT, anonymous login, writable folder /pub; .ci/run
	/// starts a private vsftpd).
	/// </summary>
	public class FtpRepositoryTests
	{
		/// <summary>
		/// Builds a configuration for connection kind "Ftp" with an anonymous login on the loopback
		/// address. The port is a string, as read from FTPPORT, and the method is internal so the
		/// copy-task test can reuse it.
		/// </summary>
		internal static ConnectionConfiguration CreateConfiguration(string aPort)
		{
			ConnectionConfiguration lConfiguration = new ConnectionConfiguration("Ftp");
			lConfiguration.OptionDetail.AddAttribute("ServerName", "127.0.0.1");
			lConfiguration.OptionDetail.AddAttribute("Port", aPort);
			lConfiguration.OptionDetail.AddAttribute("UserName", "anonymous");
			lConfiguration.OptionDetail.AddAttribute("Password", "tests@127.0.0.1");
			return lConfiguration;
		}

		[Fact]
		public void PushesListsAndPullsFiles()
		{
			// The GUID prefixes every remote name, so runs sharing the server's /pub folder don't
			// see each other's files.
			string lId = Guid.NewGuid().ToString("N");
			string lLocalFolder = Path.Combine(Path.GetTempPath(), "ftp_" + lId) + "\\";
			Directory.CreateDirectory(lLocalFolder + "up");
			File.WriteAllText(lLocalFolder + "up\\" + lId + "_1.csv", "one;1");
			File.WriteAllText(lLocalFolder + "up\\" + lId + "_2.txt", "two");
			try
			{
				// FTPPORT overrides the default port 2121; Create picks the FTP manager from the
				// configuration's kind, as the next assertion checks.
				RepositoryConnectionManager lManager = RepositoryConnectionManager.Create(CreateConfiguration(Environment.GetEnvironmentVariable("FTPPORT") ?? "2121"));
				Assert.IsType<RepositoryConnectionManager_Ftp>(lManager);
				// The connection is opened before any transfer and closed at the end of the block.
				Assert.False(lManager.Open().HasTaskErrorsOrExceptions());
				Assert.False(lManager.Push(lLocalFolder + "up", "/pub", false).HasTaskErrorsOrExceptions());
				// Pushing onto an existing remote file without overwrite is an error, here _2.txt
				// onto _1.csv.
				Assert.True(lManager.Push(lLocalFolder + "up\\" + lId + "_2.txt", "/pub/" + lId + "_1.csv", false).HasTaskErrorsOrExceptions());

				// The folder is given with a backslash, yet the listed full names use forward
				// slashes. The results are sorted because the server's listing order isn't relied
				// on.
				List<RepositoryElement> lElements = lManager.GetRepositoryElements("\\pub", lId + "_*", false, RepositoryElement.RepositoryElementKind.File);
				Assert.Equal(new[] { "/pub/" + lId + "_1.csv", "/pub/" + lId + "_2.txt" }, lElements.Select(e => e.FullName).OrderBy(n => n));
				// The length is the byte count of "one;1", which is 5.
				Assert.Equal(5UL, lElements.Single(e => e.Extension == ".csv").Length);
				Assert.Contains(lManager.GetRepositoryElements("/", "*.*", false), e => e.Name == "pub" && e.Kind == RepositoryElement.RepositoryElementKind.Folder);
				// into folders the server lacks: the push creates them
				Assert.False(lManager.Push(lLocalFolder + "up", "/pub/" + lId + "/a/b", false).HasTaskErrorsOrExceptions());
				Assert.Equal(new[] { "/pub/" + lId + "/a/b/" + lId + "_1.csv", "/pub/" + lId + "/a/b/" + lId + "_2.txt" }, lManager.GetRepositoryElements("/pub/" + lId, "*.*", true, RepositoryElement.RepositoryElementKind.File).Select(e => e.FullName).OrderBy(n => n));

				// a container on the server is listed through its connection, as Ecm_CopyFile reads it
				RepositoryFile lRepositoryFile = new RepositoryFile("/pub") { ObjectKind = InformationCarrier.InformationCarrierObjectKind.MultipleInContainer, Filter = lId + "*.csv", ConnectionKindUniqueName = "Ftp", ConnectionConfiguration = lManager.Configuration };
				// With ConnectionKindUniqueName and the manager's configuration set, GetFilePaths
				// lists the server folder instead of a local one; the filter keeps only the .csv
				// file.
				Assert.Equal(new[] { "/pub/" + lId + "_1.csv" }, RepositoryConnectionManager.GetFilePaths(lRepositoryFile));

				Assert.False(lManager.Pull("/pub/" + lId + "_1.csv", lLocalFolder + "down\\1.csv", false).HasTaskErrorsOrExceptions());
				Assert.Equal("one;1", File.ReadAllText(lLocalFolder + "down\\1.csv"));
				// A pull of a file the server lacks reports an error.
				Assert.True(lManager.Pull("/pub/" + lId + "_missing.csv", lLocalFolder + "down\\2.csv", false).HasTaskErrorsOrExceptions());
				Assert.False(lManager.Close().HasTaskErrorsOrExceptions());
			}
			finally
			{
				// The local folder is removed whether or not an assertion failed.
				RepositoryConnectionManager_FileLocal.DeleteFolder(lLocalFolder);
			}
		}

		[Fact]
		public void UnreachableServerFailsOpenAndListing()
		{
			// Port 1 is taken to have no server listening; the manager is built directly from
			// ConnectionSettings_Ftp rather than through Create.
			var lManager = new RepositoryConnectionManager_Ftp(new ConnectionSettings_Ftp(CreateConfiguration("1")));
			// Open reports the failure in its log, while listing throws FtpConnectionException
			// instead.
			Assert.True(lManager.Open().HasTaskErrorsOrExceptions());
			Assert.Throws<FtpConnectionException>(() => lManager.GetRepositoryElements("/", "*.*", false, RepositoryElement.RepositoryElementKind.Any));
		}
	}
}
