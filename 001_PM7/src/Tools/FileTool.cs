/*
 * Small file helpers: one opens a text writer that appends to a file, creating the file and its
 * folder when they are missing, and one tests whether a path names an existing file.
 */
using System;
using System.IO;
using System.Security.Cryptography;


namespace PM7.Tools
{
    public static class FileTool
    {
        /// <summary>
        /// Returns null for a null or empty path; otherwise the caller owns the returned writer and
        /// must dispose it. Existing content is never truncated.
        /// </summary>
        public static TextWriter CreateTextFile(string filePath)
        {
            if (String.IsNullOrEmpty(filePath))
            {
                return null;
            }
            
            else if (!File.Exists(filePath))
            {
                // A bare file name has no directory part to create.
                string folder = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Creates an empty file and closes the handle at once, so AppendText can open the
                // file again.
                FileStream stream = File.Create(filePath);
                stream.Close();

                return File.AppendText(filePath);

            }

            else
            {
                return File.AppendText(filePath);
            }
        }

        public static bool IsFileExist(this string filePath)
        {
            return File.Exists(filePath);
        }
    }
}
