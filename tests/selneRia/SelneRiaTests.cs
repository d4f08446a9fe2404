/*
 * Tests the licence manager's refusal of licences, its update check against an RSS feed file, and
 * the round trip of EncryptionHelper. Each licence manager is built on a fresh temporary folder,
 * so no licence or feed state carries from one test to another. The update tests write a feed with
 * two items of this product and one of another, and check which version CheckUpdate picks.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using raldelio.system.tracking;
using selneRia.classes.encryption;
using selneRia.classes.licenses;
using selneRia.classes.products;
using selneRia.classes.versioning;
using Xunit;

namespace Tests.selneRia
{
	public class SelneRiaTests
	{
		/// <summary>
		/// A GUID under temp/backend_tests gives each call a new, empty folder.
		/// </summary>
		private static string NewFolder()
		{
			string lFolder = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(lFolder);
			return lFolder;
		}

		// Built as MainController builds the main licence manager, with no window.
		private static LicenseManager NewLicenseManager(ProductInformation aProductInformation)
		{
			// Uses the same key and IV strings as the encryption test below. No window is passed.
			return new LicenseManager(NewFolder(), "0123456789abcdefghijklmn", "01234567", 20, null, 4, aProductInformation, null);
		}

		[Fact]
		public void LicenceCheckAndRegistrationAreRefused()
		{
			LicenseManager lLicenseManager = NewLicenseManager(new ProductInformation { Name = "My Product", Version = "1.0.0" });

			TaskLog lTaskLog;
			// The folder is new and holds no licence, so the check fails and the manager stays
			// inactive.
			Assert.False(lLicenseManager.CheckProductValidity(out lTaskLog));
			Assert.False(lLicenseManager.IsActive);
			// MainController reads these details as booleans and the day count as an int.
			Assert.False((bool)lTaskLog.Task.Detail.GetAttributeWithName("IsActive").GetValue());
			Assert.False((bool)lTaskLog.Task.Detail.GetAttributeWithName("IsRemainingDayNumber").GetValue());
			// The day count is read through ToString and Int32.Parse, so the check passes whether
			// the detail holds a number or text.
			Assert.Equal(0, Int32.Parse(lTaskLog.Task.Detail.GetAttributeValue("RemainingDayNumber").ToString()));

			// The serial code is refused with exactly one error whose title is "Bad serial code.",
			// and the manager stays inactive.
			TaskLog lRegistrationLog = lLicenseManager.AddLicense("user@example.org", "ABCD-EFGH-IJKL-MNOP");
			Assert.True(lRegistrationLog.HasTaskErrorsOrExceptions());
			Assert.Equal("Bad serial code.", lRegistrationLog.TaskErrors.Single().Title.GetLabel());
			Assert.False(lLicenseManager.IsActive);
		}

		private static ProductInformation WriteFeed(string aCurrentVersion)
		{
			// The first two items share the category MY_PRODUCT, and only the second has a
			// description. The third has another category and a higher version.
			string lFeedPath = Path.Combine(NewFolder(), "versions.rss");
			File.WriteAllText(lFeedPath,
				"<rss version=\"2.0\"><channel><title>Updates</title>" +
				"<item><title>My Product v1.9.0</title><category>MY_PRODUCT</category><link>http://127.0.0.1/p190.exe</link></item>" +
				"<item><title>My Product v1.10.0</title><category>MY_PRODUCT</category><link>http://127.0.0.1/p1100.exe</link><description>What is new</description></item>" +
				"<item><title>Other v9.0.0</title><category>OTHER</category><link>http://127.0.0.1/o900.exe</link></item>" +
				"</channel></rss>");
			return new ProductInformation { Name = "My Product", Version = aCurrentVersion, MajorUpdateLevel = 3, VersioningInformationFileUri = lFeedPath };
		}

		[Fact]
		public void UpdateCheckFindsNewestVersionOfTheProduct()
		{
			// 1.10.0 is newer than 1.9.0 though it sorts before it as text; the other product's
			// higher version is not taken.
			UpdateRequest lUpdateRequest = NewLicenseManager(WriteFeed("1.9.0")).CheckUpdate();

			Assert.NotNull(lUpdateRequest);
			// Versions are compared by number, not as text: 1.10.0 beats 1.9.0. The link and
			// description come from that same item.
			Assert.Equal("1.10.0", lUpdateRequest.NewVersion);
			Assert.Equal("http://127.0.0.1/p1100.exe", lUpdateRequest.DownloadUri);
			Assert.Equal("What is new", lUpdateRequest.InformationText);
		}

		[Fact]
		public void UpdateCheckFindsNothingWhenCurrentIsNewest()
		{
			// When the current version equals the newest in the feed, CheckUpdate returns null
			// rather than a request.
			Assert.Null(NewLicenseManager(WriteFeed("1.10.0")).CheckUpdate());
		}

		[Fact]
		public void EncryptionRoundTripsAndWrongKeyFails()
		{
			const string lKey = "0123456789abcdefghijklmn";
			const string lIV = "01234567";
			byte[] lClear = Encoding.UTF8.GetBytes("<project name=\"p\">data</project>");

			byte[] lCrypted = EncryptionHelper.EncryptData(lKey, lIV, lClear);
			// Only the first lClear.Length bytes are compared, since the cipher text can be longer
			// than the clear text.
			Assert.NotEqual(lClear, lCrypted.Take(lClear.Length).ToArray());

			byte[] lDecrypted = EncryptionHelper.DecryptData(lKey, lIV, lCrypted);
			Assert.Equal(lClear, lDecrypted);

			byte[] lWrong = null;
			Exception lException = Record.Exception(() => lWrong = EncryptionHelper.DecryptData("nmlkjihgfedcba9876543210", lIV, lCrypted));
			// A wrong key either throws CryptographicException while decrypting, or yields bytes
			// that differ from the clear text; either outcome passes.
			Assert.True(lException is CryptographicException || !lClear.SequenceEqual(lWrong.Take(lClear.Length)));
		}
	}
}
