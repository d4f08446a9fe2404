/*
 * Packs a folder into a zip archive and extracts an archive into a folder using SharpZipLib, with
 * an optional password. Both methods catch every exception, record it in the returned TaskLog with
 * VeryHigh criticality, and close the archive in finally. Callers therefore inspect the log
 * instead of catching exceptions, and on failure the files written so far remain on disk.
 */
namespace pbl_bizLibEcm_blb.classes.zip
{
    using raldelio.system.tracking;
    using global::ICSharpCode.SharpZipLib.Zip;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    
    public class ZipHelper
    {
        /// <summary>
        /// Entry names are the file paths with the folder prefix removed; for example, folder
        /// C:\data and file C:\data\sub\a.txt give the entry "sub\a.txt".
        /// </summary>
        public static TaskLog ZipFolder(string aFolderPath, 
                                        string aZipFilePath, 
                                        string aPassword = null, 
                                        string aFilter = "*.*", 
                                        SearchOption aSearchOption = SearchOption.AllDirectories)
        {
            String lFilePath = "";
            String[] lFileList;
            ZipOutputStream lZipOutputStream = null;
            TaskLog lTaskLog = new TaskLog();
            try
            {
                // The trailing backslash is added so that removing the prefix also removes the
                // separator, leaving a relative name with no leading backslash.
                aFolderPath = aFolderPath.EndsWith(@"\") ? aFolderPath : aFolderPath + @"\";
                lFileList = Directory.GetFiles(aFolderPath, aFilter, aSearchOption);
                // Any existing archive at the target path is replaced.
                if (File.Exists(aZipFilePath)) File.Delete(aZipFilePath);
                lZipOutputStream = new ZipOutputStream(File.Create(aZipFilePath));
                // Sets the deflate level to 7 on the 0 to 9 scale.
                lZipOutputStream.SetLevel(7);
                // A null or empty password leaves the archive unencrypted.
                if (aPassword != null && aPassword != string.Empty) lZipOutputStream.Password = aPassword;

                for (Int32 i = 0; i < lFileList.Length; i += 1)
                {
                    lFilePath = lFileList[i];
                    FileInfo lFileInfo = new FileInfo(lFilePath);
                    ZipEntry lZipEntry = new ZipEntry(lFilePath.Replace(aFolderPath, ""));
                    // The entry size comes from the file length before its data is written.
                    lZipEntry.Size = lFileInfo.Length;
                    lZipOutputStream.PutNextEntry(lZipEntry);
                    Byte[] lData = new byte[10240];
                    using (FileStream lFileStream = File.OpenRead(lFilePath))
                    {
                        ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(lFileStream, lZipOutputStream, lData);
                    }
                    // Each entry is closed before the next one is started.
                    lZipOutputStream.CloseEntry();
                }

            }
            catch (Exception e)
            {
                lTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            finally
            {
                if (lZipOutputStream != null) lZipOutputStream.Close();
            }
            return lTaskLog;
        }

        /// <summary>
        /// Creates the target folder if needed and extracts only file entries, creating subfolders
        /// as required and overwriting existing files.
        /// </summary>
        public static TaskLog Unzip(string aZipFilePath, string aFolderPath, string aPassword = null)
        {
            TaskLog lTaskLog = new TaskLog();
            FileStream lFileStream = null;
            ZipFile lZipFile = null;
            try
            {
                aFolderPath = (aFolderPath.EndsWith(@"\") ? aFolderPath : aFolderPath + @"\");
                if (!Directory.Exists(aFolderPath)) Directory.CreateDirectory(aFolderPath);
                // The folder is resolved to a full path once so that every entry path can be
                // compared against it.
                String lBaseFolderPath = Path.GetFullPath(aFolderPath);

                lFileStream = File.OpenRead(aZipFilePath);
                lZipFile = new ZipFile(lFileStream);
                if (aPassword != null && aPassword != string.Empty) lZipFile.Password = aPassword;
                foreach (ZipEntry lZipEntry in lZipFile)
                {
                    if (!lZipEntry.IsFile) continue;

                    String lEntryFileName = lZipEntry.Name;
                    String lFullFilePath = Path.GetFullPath(Path.Combine(aFolderPath, lEntryFileName));
                    // An entry that resolves outside the target folder, such as "..\x.txt", throws
                    // and stops the whole extraction; files already extracted stay in place.
                    if (!lFullFilePath.StartsWith(lBaseFolderPath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new IOException("Zip entry '" + lEntryFileName + "' resolves outside of the target folder.");
                    }
                    Byte[] lBuffer = new byte[10240];
                    Stream lInputStraem = lZipFile.GetInputStream(lZipEntry);
                    String lDirectoryName = Path.GetDirectoryName(lFullFilePath);
                    if (lDirectoryName.Length > 0) Directory.CreateDirectory(lDirectoryName);
                    // lFileStream is reused for each output file; the ZipFile still holds the
                    // archive stream opened above.
                    using (lFileStream = File.Create(lFullFilePath))
                    {
                        ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(lInputStraem, lFileStream, lBuffer);
                    }
                }
            }
            catch (Exception e)
            {
                lTaskLog.AddTaskException(e, TaskResult.TaskResultCriticality.VeryHigh, "");
            }
            finally
            {
                if (lZipFile != null)
                {
                    // Making the ZipFile the stream owner means Close also closes the archive
                    // FileStream opened from aZipFilePath.
                    lZipFile.IsStreamOwner = true;
                    lZipFile.Close();
                }
            }
            return lTaskLog;
        }
    }
}
