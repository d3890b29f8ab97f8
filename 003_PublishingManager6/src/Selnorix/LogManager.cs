/*
 * Writes a run's log to two text files in one folder: a full log that gets every entry and an
 * error log that also gets the entries flagged for errors. Open must run before any write, because
 * the writers are only made there. After Close, writes are dropped without an error. Messages are
 * written as label and value lines, and exceptions are expanded with their type, inner message,
 * stack trace and any HTTP reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using PublishingManager6;
using PM7.Core;
using PM7.Tools;

namespace Selnorix
{
    public class LogManager
    {
        /// <summary>
        /// Format for _OpenedTimeStamp, which is set in Open and cleared in Close.
        /// </summary>
        private const string _TimeStampFormat = "yyyy-MM-dd HH-mm-ss";
        private const string FullLogFileName = "Full Log.txt";
        private const string ErrorLogFileName = "Error Log.txt";
        protected const string RemoveHeader = "Cleanup";
        // ********** Data members

        private string _OpenedTimeStamp = "";
        
        private TextWriter FullLogTextWriter;
        private TextWriter ErrorLogTextWriter;

        /// <summary>
        /// Read both in Open and on every write, so it must be set before Open and left alone until
        /// Close.
        /// </summary>
        private bool _CreateErrorLog = true;
        // ********** End data members

        // ********* Public properties
        public string LogFilePrefix { get; set; }
        private string _LogFolder = "";
        private string _FullLogPath = "";
        private string _ErrorLogPath = "";

        protected string DateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        private int _RightJustifyIndentWidth = 25;

        public bool CreateErrorLog
        {
            get { return _CreateErrorLog; }
            set { _CreateErrorLog = value; }
        }

        public int RightJustifyIndentWidth
        {
            get { return _RightJustifyIndentWidth; }
            set { _RightJustifyIndentWidth = value; }
        }

        /// <summary>
        /// Separator between label and message in every formatted line.
        /// </summary>
        protected string _Symbol = ": "; // For Log Manager

        /// <summary>
        /// Drops any folder from the name and places it in the log folder with the prefix and a
        /// space in front. Prefix "Run" with "Full Log.txt" gives "Run Full Log.txt"; an empty
        /// prefix leaves a leading space.
        /// </summary>
        public string TimeStampedFileName(string fileName)
        {
            fileName = Path.GetFileName(fileName);
            fileName = LogFilePrefix + " " + fileName;
            return Path.Combine(_LogFolder, fileName);
        }

        /// <summary>
        /// Copies into ApplicationParameters.LogPath rather than the folder given to Open, naming
        /// the copy with the application start time and the file name. A null source is ignored,
        /// and a copy that fails, for example because the target already exists, is logged to both
        /// logs.
        /// </summary>
        public void CopyFileToLog(string source)
        {
            if (source == null)
            {
                return;
            }

            string fileName = ApplicationParameters.AppStartTime + " " + Path.GetFileName(source);
            string destination = Path.Combine(ApplicationParameters.LogPath, fileName);

            try
            {
                File.Copy(source, destination);
            }
            catch (Exception exception)
            {
                WriteMessage("Error", "Unable to create log copy of file: " + source + Environment.NewLine + exception.Message, true);
            }

        }
        /// <summary>
        /// Creates the full log and, only when CreateErrorLog is true at this moment, the error log
        /// in the destination folder.
        /// </summary>
        public void Open(string destination, string logFilePrefix = "")
        {



            _LogFolder = destination;
            LogFilePrefix = logFilePrefix;
            _OpenedTimeStamp = DateTime.Now.ToString(_TimeStampFormat);


            _FullLogPath = TimeStampedFileName(FullLogFileName);
            _ErrorLogPath = TimeStampedFileName(ErrorLogFileName);
            

            FullLogTextWriter = FileTool.CreateTextFile(_FullLogPath);
            
            if (CreateErrorLog)
            {
                ErrorLogTextWriter = FileTool.CreateTextFile(_ErrorLogPath);
            }

        }

        /// <summary>
        /// Closes the error log only when CreateErrorLog is true, which matches Open only if the
        /// flag has not changed since then.
        /// </summary>
        public void Close()
        {
            _OpenedTimeStamp = "";
            FullLogTextWriter.Close();
            if (CreateErrorLog)
            {
                ErrorLogTextWriter.Close();
            }
        }

        /// <summary>
        /// Flushes after every line so the files on disk are up to date if the program stops. A
        /// write to a closed writer throws ObjectDisposedException, which is caught, so entries
        /// after Close are dropped.
        /// </summary>
        private void Write(TextWriter writer, string text)
        {

            try
            {
                writer.WriteLine(text);
                writer.Flush();
            }
            catch (ObjectDisposedException)
            {

            }

        }

        /// <summary>
        /// The header is written in upper case, to both logs when toAlllogs is true and to the full
        /// log otherwise.
        /// </summary>
        public void WriteHeader(string header, bool toAlllogs = false)
        {

            string inUpperCase = header.ToUpper();

            if (toAlllogs == true)
            {
                Write(FullLogTextWriter, inUpperCase);
                if (CreateErrorLog)
                {
                    Write(ErrorLogTextWriter, inUpperCase);
                }
            }
            else
            {
                Write(FullLogTextWriter, inUpperCase);
            }

        }

        /// <summary>
        /// errorLog true means both logs, not only the error log; the full log always gets the
        /// text.
        /// </summary>
        public void WriteText(string text, bool errorLog)
        {
            if (errorLog)
            {
                Write(FullLogTextWriter, text);
                if (CreateErrorLog)
                {
                    Write(ErrorLogTextWriter, text);
                }
            }
            else
            {
                Write(FullLogTextWriter, text);
            }
        }

        /// <summary>
        /// A null message writes nothing, not even the label; other messages are trimmed and laid
        /// out by StringTool.FormatMessage with the indent width and separator.
        /// </summary>
        public void WriteMessage(string label, string message, bool errorLog = false)
        {
            if (message == null)
            {
                return;
            }

            message = message.Trim();

            string formattedMessage = StringTool.FormatMessage(label, _RightJustifyIndentWidth, _Symbol, message);
            WriteText(formattedMessage, errorLog);
        }

        /// <summary>
        /// An empty text line in the same logs as a WriteText call with the same flag.
        /// </summary>
        public void WriteLineBreak(bool errorLog = false)
        {
            WriteText("", errorLog);
        }

        /// <summary>
        /// Always writes to both logs. A trailing newline or period is cut from the message, so
        /// "Timed out.\r\n" becomes "Timed out"; only the first inner exception is shown, and only
        /// when its message is non-empty.
        /// </summary>
        public virtual void LogException(Exception exception)
        {
            WriteMessage("Exception Type", exception.GetType().ToString(), true);
            WriteMessage("Error", exception.Message.TrimEnd('\r', '\n', '.'), true);

            if (exception.InnerException != null
                && !string.IsNullOrEmpty(exception.InnerException.Message))
            {
                WriteMessage("Detail Message", exception.InnerException.Message, true);
            }

            WriteMessage("Stack Trace", exception.StackTrace, true);

            WebException webException = exception as WebException;
            if (webException != null)
            {
                WriteWebException(webException);
            }

            WriteLineBreak(true);
        }

        private void WriteWebException(WebException webException)
        {
            
            // Only HTTP replies carried by the exception are written; other WebExceptions, such as
            // a timeout with no reply, add nothing.
            HttpWebResponse response = webException.Response as HttpWebResponse;
            if (response != null)
            {
                WriteMessage("HTTP Response Header", response.Headers.ToString(), true);
                WriteMessage("HTTP Protocol", response.ProtocolVersion.ToString(), true);
                WriteMessage("HTTP Status Code", response.StatusCode.ToString(), true);
                WriteMessage("HTTP Status Description", response.StatusDescription.ToString(), true);

                using StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string content = reader.ReadToEnd();
                WriteMessage("HTTP Server Response", content, true);
            }
        }

        // Local time comparison shoud not be used due to time zone issue

        public void LogDateTime(bool errorLog = false)
        {
            // Logs local time with UTC in brackets, so entries from machines in different time
            // zones can be lined up.
            string date = DateTime.Now.ToString(DateTimeFormat) + " [UTC "+ DateTime.UtcNow.ToString(DateTimeFormat) + "]";
            WriteMessage("Time", date, errorLog);
        }

        /// <summary>
        /// A status is a header, the time and a blank line, all going to the same logs.
        /// </summary>
        public void WriteStatus(string status, bool errorLog = false)
        {
            WriteHeader(status, errorLog);
            LogDateTime(errorLog);
            WriteLineBreak(errorLog);
        }

        
        public string GetFullLogPath()
        {
            return _FullLogPath;
        }

        public string GetErrorLogPath()
        {
            return _ErrorLogPath;
        }
        /// <param name="action"> Removed or skip as a description about the outcome</param>
        public void WriteRemoveSucceededLog(string filePath, string action) 
        {
            // Goes only to the full log and always records the status "Confirmed".
            WriteHeader(RemoveHeader, false);
            LogDateTime(false);
            WriteMessage("File", filePath, false);
            WriteMessage("Status", "Confirmed", false);
            WriteMessage("Action", action, false);//"Removed" or "Skip"
            WriteLineBreak(false);
        }

        public void WriteRemoveFailedLog(string filePath, string message) 
        {
            // Every line goes to both logs.
            WriteHeader(RemoveHeader, true);
            LogDateTime(true);
            WriteMessage("File", filePath, true);
            WriteMessage("Status", message, true);
            WriteLineBreak(true);
        }

        public void WriteRemoveSkipLog(string filePath, string message)
        {
            // The entry goes to both logs, but its closing blank line goes only to the full log.
            WriteHeader(RemoveHeader, true);
            LogDateTime(true);
            WriteMessage("File", filePath, true);
            WriteMessage("Status", message, true);
            WriteLineBreak(false);
        }

        public void LogSettingFile(string settingFilePath)
        {
            // Written to both logs with separate local and UTC time lines instead of the combined
            // LogDateTime line.
            WriteHeader("Setting Loaded", true);
            WriteMessage("Setting File Path", settingFilePath, true);
            WriteMessage("Time", DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("UTC Time", DateTime.UtcNow.ToString(DateTimeFormat), true);
            WriteLineBreak(true);
        }
        
    }    
}
