// Stand-in for the maker's licence library, which can't be had: it stores the activation key
// that the user typed, and nothing in this stand-in ever accepts a key.
using System;
using System.IO;

namespace Functions
{
    /// <summary>
    /// The activation key stored for a program, in a small file under the user's
    /// application-data folder.
    /// </summary>
    public class KeysStorage
    {
        private string path;

        public KeysStorage(string programName)
        {
            this.path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), programName, "activation.key");
        }

        /// <summary>
        /// The stored key, or string.Empty when none is stored.
        /// </summary>
        public string Key
        {
            get { return File.Exists(this.path) ? File.ReadAllText(this.path) : string.Empty; }
        }

        public void SetKey(string key)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this.path));
            File.WriteAllText(this.path, key);
        }
    }
}
