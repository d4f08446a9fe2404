/*
 * Reads, writes and deletes entries in an INI-format file through the Windows profile functions in
 * kernel32. The file path is held in one field, set by the constructor or FilePath, and every call
 * passes it on.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace pbl_bizLibEcm_blb.classes.documents.files
{
    public class IniFile   
    {
        private string file;

        public string FilePath
        {
            get { return file; }
            set { file = value; }
        }

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string section,
            string key,
            string deval,
            StringBuilder retVal,
            int size,
            string filePath);

        public IniFile(string aFilePath)
        {
            file = aFilePath;
        }

        public void Write(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, file);
        }

        public string Read(string section,string key)
        {
            StringBuilder result = new StringBuilder(255);
            // The buffer holds 255 characters, so longer values come back cut short. A missing
            // section or key returns the empty default.
            GetPrivateProfileString(section, key, "", result, 255, file);

            return result.ToString();
        }

        public void RemoveSection(string section)
        {
            // A null key and value make the Windows function delete the whole section with all its
            // keys.
            WritePrivateProfileString(section, null, null, file);
        }
    }
}
