/*
 * Writes a plain-text run log and, optionally, a separate error log into a chosen folder. Open
 * must be called before anything is written: it fixes the folder and prefix, builds both paths and
 * creates the writers, and Close releases them. Every logged line passes through Write, which
 * appends it and flushes at once. Entries flagged for the error log are also written to the full
 * log, so the full log holds everything and the error log only the flagged entries. Helper methods
 * build fixed entry shapes from headers, aligned label-value lines, timestamps and blank lines.
 */
using System;
using System.IO;
using PM7.Tools;

namespace PM7.Core
{
	public class LogManager
	{
		#region constructors

		#endregion

		#region properties
		private const string _TimeStampFormat = "yyyy-MM-dd HH-mm-ss";
		private string _OpenedTimeStamp = "";
		public string LogFilePrefix { get; set; }
		public bool CreateErrorLog { get { return _CreateErrorLog; } set { _CreateErrorLog = value; } }
		/// <summary>
		/// Width handed to StringTool.FormatMessage with every label; defaults to 25.
		/// </summary>
		public int RightJustifyIndentWidth { get { return _RightJustifyIndentWidth; } set { _RightJustifyIndentWidth = value; } }
		#endregion

		#region private
		private const string FullLogFileName = "Full Log.txt";
		private const string ErrorLogFileName = "Error Log.txt";
		protected const string RemoveHeader = "Cleanup";
		private bool _CreateErrorLog = true;
		private string _LogFolder = "";
		private string _FullLogPath = "";
		private string _ErrorLogPath = "";
		private TextWriter FullLogTextWriter;
		private TextWriter ErrorLogTextWriter;
		protected string DateTimeFormat = "MM/dd/yyyy HH:mm:ss";

		private int _RightJustifyIndentWidth = 25;
		protected string _Symbol = ": ";
		#endregion private

		#region method
		/// <summary>
		/// Builds folder, then prefix, a space and the bare file name; GetFileName drops any
		/// directory part. After Open("C:\Logs", "Run"), "Full Log.txt" becomes "C:\Logs\Run Full
		/// Log.txt"; with an empty prefix the name starts with a space.
		/// </summary>
		public string TimeStampedFileName(string fileName)
		{
			fileName = Path.GetFileName(fileName);
			fileName = LogFilePrefix + " " + fileName;
			return Path.Combine(_LogFolder, fileName);
		}

		/// <summary>
		/// Destination folder and name stamp come from ApplicationParameters rather than from Open.
		/// File.Copy does not overwrite, so an existing target throws; that failure is logged to
		/// both logs and then ignored. A null source is skipped silently.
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
			catch (Exception e)
			{
				WriteMessage("Error", "Unable to create log copy of file: " + source + Environment.NewLine + e.Message, true);
				return;
			}
		}

		/// <summary>
		/// Paths are computed before the writers are created. The error writer exists only if
		/// CreateErrorLog is true at this moment, and Close and the write methods check the flag
		/// again, so it should not change until Close.
		/// </summary>
		public void Open(string destination, string logFilePrefix = "")
		{
			_LogFolder = destination;
			LogFilePrefix = logFilePrefix;
			_OpenedTimeStamp = DateTime.Now.ToString(LogManager._TimeStampFormat);
			_FullLogPath = TimeStampedFileName(FullLogFileName);
			_ErrorLogPath = TimeStampedFileName(ErrorLogFileName);
			FullLogTextWriter = FileTool.CreateTextFile(_FullLogPath);

			if (CreateErrorLog)
			{
				ErrorLogTextWriter = FileTool.CreateTextFile(_ErrorLogPath);
			}
		}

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
		/// Flushing after each line puts text on disk immediately; a disposed writer (after Close)
		/// is ignored, so later writes are dropped without error.
		/// </summary>
		private void Write(TextWriter writer, string text)
		{
			try
			{
				writer.WriteLine(text);
				writer.Flush();
			}
			catch (ObjectDisposedException) { }
		}

		public void WriteHeader(string header, bool toAlllogs = false)
		{
			string refinedHeader = header.ToUpper();
			if (toAlllogs)
			{
				Write(FullLogTextWriter, refinedHeader);
				if (CreateErrorLog)
				{
					Write(ErrorLogTextWriter, refinedHeader);
				}
			}
			else
			{
				Write(FullLogTextWriter, refinedHeader);
			}
		}

		/// <summary>
		/// True sends the text to both logs, false to the full log only.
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

		public void WriteMessage(string label, string message, bool errorLog = false)
		{
			if (message == null)
			{
				return;
			}

			// Null messages are skipped above, so an absent value such as a missing StackTrace
			// adds no line.
			message = message.Trim();

			string formattedMessage = StringTool.FormatMessage(label, _RightJustifyIndentWidth, _Symbol, message);
			WriteText(formattedMessage, errorLog);
		}

		public void WriteLineBreak(bool errorLog = false)
		{
			WriteText("", errorLog);
		}

		public virtual void LogException(Exception exception)
		{
			WriteMessage("Exception Type", exception.GetType().ToString(), true);
			WriteMessage("Error", exception.Message, true);
			WriteMessage("Stack Trace", exception.StackTrace, true);

			// Web failures get extra HTTP details before the closing blank line.
			System.Net.WebException webException = exception as System.Net.WebException;
			if (webException != null)
			{
				WriteWebException(webException);
			}

			WriteLineBreak(true);
		}

		private void WriteWebException(System.Net.WebException webException)
		{
			// HTTP status
			// https://en.wikipedia.org/wiki/List_of_HTTP_status_codes#1xx_Informational_response

			System.Net.HttpWebResponse response = webException.Response as System.Net.HttpWebResponse;
			// A WebException without an HTTP response adds nothing further.
			if (response == null)
			{
				return;
			}

			// retrieve failed-report header
			WriteMessage("HTTP Response Header", response.Headers.ToString(), true);

			WriteMessage("HTTP Protocol", response.ProtocolVersion.ToString(), true);

			WriteMessage("HTTP Status Code", response.StatusCode + "", true);

			// http status text, "Internal Server Error" for example
			WriteMessage("HTTP Status Description", response.StatusDescription.ToString(), true);

			// retrieve response stream
			using StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
			// Reads the whole response body into memory as UTF-8 and logs it as one message.
			string streamMessage = reader.ReadToEnd();
			WriteMessage("HTTP Server Response", streamMessage, true);
		}

		public void LogDateTime(bool errorLog = false)
		{
			// Local time followed by UTC in brackets, both in DateTimeFormat.
			string currentTimeMessage = DateTime.Now.ToString(DateTimeFormat) + " [UTC " + DateTime.UtcNow.ToString(DateTimeFormat) + "]";
			WriteMessage("Time", currentTimeMessage, errorLog);
		}

		public void WriteStatus(string status, bool errorLog = false)
		{
			// The errorLog flag also decides whether the header goes to both logs.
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

		public void WriteRemoveSucceededLog(string filePath, string action)
		{
			// Success entries go to the full log only. The failure and skip entries below go to
			// both logs, while their closing blank line goes to the full log only.
			WriteHeader(RemoveHeader);
			LogDateTime(false);
			WriteMessage("File", filePath);
			WriteMessage("Status", "Confirmed");
			WriteMessage("Action", action);
			WriteLineBreak(false);
		}

		public void WriteRemoveFailedLog(string filePath, string message)
		{
			WriteHeader(RemoveHeader, true);
			LogDateTime(true);
			WriteMessage("File", filePath, true);
			WriteMessage("Status", message, true);
			WriteLineBreak(false);
		}

		public void WriteRemoveSkipLog(string filePath, string message)
		{
			WriteHeader(RemoveHeader, true);
			LogDateTime(true);
			WriteMessage("File", filePath, true);
			WriteMessage("Status", message, true);
			WriteLineBreak(false);
		}

		public void LogSettingFile(string settingFilePath)
		{
			WriteHeader("Setting Loaded", true);
			WriteMessage("Setting File Path", settingFilePath, true);
			WriteMessage("Time", DateTime.Now.ToString(DateTimeFormat), true);
			WriteMessage("UTC Time", DateTime.UtcNow.ToString(DateTimeFormat), true);
			WriteLineBreak(true);
		}
		#endregion method
	}
}
