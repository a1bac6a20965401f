/*
 * Remembers one folder path between runs as the first line of a text file named in the
 * constructor. Both methods catch every exception, so a missing or locked file gives an empty
 * result or an unsaved path instead of an exception.
 */
using System;
using System.IO;

namespace HWCalibration
{
    class PathKeeper
    {
        /// <summary>
        /// The only constructor replaces this initial value with its argument.
        /// </summary>
        private string filename = "path.txt";
        public PathKeeper(string filename)
        {
            this.filename = filename;
        }

        public string LoadPath()
        {
            string result = string.Empty;
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        // Only the first line is read; an empty file yields null rather than an
                        // empty string.
                        result = sr.ReadLine();
                    }
                }
            }
            catch
            {
            }
            
            return result;
        }
        public void SavePath(string path)
        {
            try
            {
                // FileMode.Create truncates an existing file, so each save replaces the previous
                // path.
                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(path);
                    }
                }
            }
            catch (Exception E)
            { 

            }


            
        }

    }
}
