/*
 * Writes the plain-text log files for a run: a full log and an error log. Their paths are static,
 * so all instances share them. TryCreateLogFiles must run first. It makes a Log folder beside the
 * manifest, creates both logs and a copy of the manifest under time-stamped names, and writes the
 * program-start block. Each write opens its file, appends one line and closes it, creating the
 * folder and file if they are missing. Lines flagged for all logs go to both files and the rest
 * only to the full log; nothing is written while a path is unset.
 */
using System;
using System.IO;
using PM7.Tools;

namespace PublishingManager5.Tool
{
    public class LogTool
    {
        /// <summary>
        /// Separator placed between label and value in formatted lines.
        /// </summary>
        private static string _Symbol = ": ";
        /// <summary>
        /// The time part uses hyphens because colons are not allowed in Windows file names.
        /// </summary>
        private static string FileDateTimeFormat = "yyyy-MM-dd HH-mm-ss";
        private static string FullLogName = " Full Log.TXT";
        private static string ErrorLogName = " Error Log.TXT";
        private static string ManifestLogName = " Manifest Log.TXT";

        private static string DateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        
        private static string _FullLogPath;
        private static string _ErrorLogPath;

        public static string GetFullLogPath()
        {
            return _FullLogPath;
        }

        public static string GetErrorLogPath()
        {
            return _ErrorLogPath;
        }

        public static void SetLogFilePath(string filePath)
        {
            _FullLogPath = filePath;
        }

        public static void SetErrorLogFilePath(string filePath)
        {
            _ErrorLogPath = filePath;
        }

        /// <summary>
        /// Writes the message followed by a blank line, both to all logs.
        /// </summary>
        public void WriteMessage(string message)
        {
            WriteMessage(message, true);
            WriteMessage("", true);
        }


        /// <summary>
        /// Headers are upper-cased, so "Program Start" appears as "PROGRAM START".
        /// </summary>
        public void WriteHeader (string header, bool toAlllogs)
        {
            WriteMessage(header.ToUpper(),toAlllogs);
        }

        /// <summary>
        /// Create log file in manifest path/log folder
        /// </summary>
        /// <param name="fileFullPath">Manifest full name</param>
        /// <returns></returns>
        public bool TryCreateLogFiles(string fileFullPath)
        {
            if (string.IsNullOrEmpty(fileFullPath))
            {
                return false;
            }

            // The Log folder sits beside the manifest: a manifest at C:\Jobs\m.xml gives
            // C:\Jobs\Log\.
            string logFolderPath = Path.GetDirectoryName(fileFullPath) + "\\Log\\";

            if (!Directory.Exists(logFolderPath))
            {
                Directory.CreateDirectory(logFolderPath);
            }

            // Each name reads the clock separately, so the three stamps can differ if a second
            // boundary passes between the calls.
            string fullLogPath = logFolderPath + System.DateTime.Now.ToString(FileDateTimeFormat) + FullLogName;
            string errorLogPath = logFolderPath + System.DateTime.Now.ToString(FileDateTimeFormat) + ErrorLogName;
            string manifestCopyPath = logFolderPath + System.DateTime.Now.ToString(FileDateTimeFormat) + ManifestLogName;

            // The paths are set before the copy, so the logs stay in use even when the copy fails
            // and false is returned.
            SetLogFilePath( fullLogPath);
            SetErrorLogFilePath(errorLogPath);

            CreateTextFile(fullLogPath);
            CreateTextFile(errorLogPath);
            try
            {
                // File.Copy throws if the copy already exists, for example for two runs within the
                // same second. That failure, and any other, shows a message box and returns false.
                System.IO.File.Copy(fileFullPath, manifestCopyPath);
                LogProgramStart();
                return true;
            }
            catch (Exception exp)
            {
                 System.Windows.MessageBox.Show("Unable to create log file :" + exp.Message);   
                return false;
            }
        }
        
        /// <summary>
        /// Create log file for processed job
        /// </summary>
        /// <param name="filePath">log file path</param>
        private static void CreateTextFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }
                FileStream fs = File.Create(filePath);
                fs.Close();
            }
        }

        private void WriteLog(string filePath, string context)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                //no folder and first create folder
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }
                FileStream fs = File.Create(filePath);
                fs.Close();
            }
            // The file is reopened and closed for every line, so each line is flushed before the
            // call returns.
            TextWriter writer = File.AppendText(filePath);
            writer.WriteLine(context);
            writer.Close();
        }

       public void WriteMessage(string message, bool toAllLogs)
        {
            if (toAllLogs)
            {
                WriteLog(_FullLogPath, message);
                WriteLog(_ErrorLogPath, message);
            }
            else
            {
                WriteLog(_FullLogPath, message);
            }
        }

       public void WriteLinebreak(bool toAllLogs)
       {
           if (toAllLogs)
           {
               WriteLog(_FullLogPath,"");
               WriteLog(_ErrorLogPath, "");
           }
           else
           {
               WriteLog(_FullLogPath, "");
           }

       }

        /// <summary>
        /// Unlike the other writers this one is static. It writes an "Error" line, the message and
        /// the trimmed stack trace to each log whose path is set.
        /// </summary>
        public static void WriteException(Exception exception)
        {
                WriteExceptionMessage(exception, _FullLogPath);
                WriteExceptionMessage(exception, _ErrorLogPath);
        }

        private static void WriteExceptionMessage(Exception exception, string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                //no folder and first create folder
                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                }
                FileStream fs = File.Create(filePath);
                fs.Close();
            }
            TextWriter writer = File.AppendText(filePath);
            writer.WriteLine("Error");
            writer.WriteLine(exception.Message);
            writer.WriteLine(exception.StackTrace.Trim());
            writer.Close();
        }
         
        /// <summary>
        /// StringTool.FormatMessage formats the label with width 20 and the ": " separator, and the
        /// line always goes to both logs.
        /// </summary>
        public void WriteMessage(string label ,string message)
        {
            string context = StringTool.FormatMessage(label, 20, _Symbol, message);
             WriteLog(_FullLogPath, context);
             WriteLog(_ErrorLogPath, context);
        }

        /// <summary>
        /// Times here use the month-first DateTimeFormat, which differs from the file-name stamp.
        /// </summary>
        public  void LogProgramStart()
        {
            WriteHeader("Program Start",true);          
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat));
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat));
            WriteLinebreak(true);
        }

        /// <summary>
        /// Records which settings file was loaded, with both local and UTC times, in both logs.
        /// </summary>
        public  void LogSettingFile(string settingFilePath)
        {
            WriteHeader("Setting Loaded", true);
            WriteMessage("Setting File Path", settingFilePath);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat));
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat));
            WriteLinebreak(true );
        }

      }
}
