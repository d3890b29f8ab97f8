/*
 * Reads a pipe-separated manifest text file into upload settings and a list of ManifestRecord
 * entries, then answers queries about them. TryReadManifest returns at once when records are
 * already loaded, and otherwise calls TryParseManifest. TryParseManifest first lets
 * ReadManifestHeader consume the leading '#' lines into properties and Upload_Queue. It then
 * parses each following line with the Destination, Revision and user name taken from those
 * headers. HasRunCommand checks the queue's UploadAction to UploadTaskAction map, while
 * CandidateList, HasRecords and SummaryRecord filter records by ProcessKind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PublishingManager6;

namespace PM7.Core {
    public class Manifest : Object {
        #region Constant

        private const string HeaderCharacter = "#";
        private const char ManifestSplitterChar = '|';
        private const string AlphaTestHeader = "AlphaTest";
        private const string RevisionHeader = "Revision";
        private const string VersionHeader = "Version";
        private const string SourceHeader = "Source";
        private const string DestinationHeader = "Destination";
        private const string ProtocolHeader = "Protocol";
        private const string BackupFolderFormat = "yyyy-MM-dd HH-mm-ss";
        private const string ImageBase = "/PublishingManager6;component/Images/";
        private const string UserAuthorizeURL = "http://uploads.example/UP/tokenrequest.mvc";
        public const string UploadUrlBase = "ftp://uploads.example/www";

        #endregion Constant

        #region Readonly

        private List<string> Upload_Queues = new List<string>() { "Hero", "Email", "PMW" };
        /// <summary>
        /// The 1-based number of the manifest line being read. It is reset for each parse and
        /// raised once per header line and once per record, so it names the failing line in error
        /// messages.
        /// </summary>
        private int ErrorRowIndex = 1;

        private string _HeroUserName;
        private List<ManifestRecord> _ManifestRecords;
        private Dictionary<UploadAction, UploadTaskAction> _Upload_Queue;
        private LogManager _Log;

        #endregion Readonly

        #region Properties

        /// <summary>
        /// Cached after the first non-empty read from ApplicationParameters; an empty value is
        /// looked up again on the next call.
        /// </summary>
        private string HeroUserName {
            get {
                if (string.IsNullOrEmpty(_HeroUserName)) {
                    _HeroUserName = ApplicationParameters.UserName;
                }

                return _HeroUserName;
            }
        }
        private string HeroPassword {
            get {
                return ApplicationParameters.Password;
            }
        }

        /// <summary>
        /// Only a Protocol of exactly 1 selects the first address; 0, the value before any Protocol
        /// header is read, selects the second.
        /// </summary>
        private string FileAuthorizeURL {
            get {
                if (Protocol == 1) {
                    return "http://uploads.example/UP/uploadrequest_v200.mvc";
                } else {
                    return "http://uploads.example/UP/uploadrequest.mvc";
                }
            }
        }
        public bool IsAlphaTest { get; set; }
        public Int32 Protocol { get; set; }
        public int Revision { get; set; }
        public string Source { get; set; }
        public string Version { get; set; }
        public string Destination { get; set; }
        /// <summary>
        /// Never null from the getter: a null assigned through the setter is replaced by a new
        /// empty list on the next read.
        /// </summary>
        public List<ManifestRecord> ManifestRecords {
            get {
                if (_ManifestRecords == null) {
                    _ManifestRecords = new List<ManifestRecord>();
                }

                return _ManifestRecords;
            }
            set { _ManifestRecords = value; }
        }
        public Dictionary<UploadAction, UploadTaskAction> Upload_Queue {
            get {
                if (_Upload_Queue == null) {
                    _Upload_Queue = new Dictionary<UploadAction, UploadTaskAction>();
                }

                return _Upload_Queue;
            }
            set { _Upload_Queue = value; }
        }

        public LogManager Log {
            get {
                if (_Log == null) {
                    // Opened before its first write, in the manifest's Log folder.
                    _Log = new LogManager();
                    _Log.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " Manifest");
                }

                return _Log;
            }
        }
        public string ErrorMessage { get; set; }

        #endregion Properties

        /// <summary>
        /// Determines whether [has run command] [the specified part].
        /// </summary>
        /// <param name="upload_name">upload_name.</param>
        /// <returns><c>true</c> if [has run command] [the specified upload name]; otherwise, <c>false</c>.</returns>

        public bool HasRunCommand(UploadAction upload_name) {
            // An action missing from the queue counts as not to run, the same as one queued with
            // any other task action.
            if (Upload_Queue.ContainsKey(upload_name)) {
                if (Upload_Queue[upload_name] == UploadTaskAction.Run) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Trys the read manifest.
        /// </summary>

        public bool TryReadManifest() {
            // Records already present mean the manifest was read before, so the file is not parsed
            // twice. A failed parse clears them and is retried on the next call, and a manifest
            // whose records were all ignored is also read again each time.
            if (ManifestRecords.Count > 0) {
                return true;
            }
            try {
                if (!File.Exists(ApplicationParameters.ManifestPath)) {
                    Log.CopyFileToLog(ApplicationParameters.ManifestPath);
                }

                // Exceptions thrown while parsing, for example when the file can't be opened, end
                // up in ErrorMessage with a false result.
                return TryParseManifest();
            } catch (Exception e) {
                ErrorMessage = e.Message;
            }

            return false;
        }

        /// <summary>
        /// Trys the parse manifest.
        /// </summary>
        /// <returns>bool.</returns>

        public bool TryParseManifest() {
            var manifest = ApplicationParameters.ManifestPath;
            // Reset so that a repeated parse numbers lines from the top again.
            ErrorRowIndex = 1;

            if (File.Exists(manifest)) {
                TextReader textReader = new StreamReader(manifest);
                // parsing the first content
                string line = ReadManifestHeader(textReader);

                // The first non-header line is the first record. An empty line or the end of the
                // file ends the loop, so lines after a blank line are never read.
                while (!string.IsNullOrEmpty(line)) {
                    ManifestRecord manifestRecord = new ManifestRecord();
                    try {
                        // Header values are all known here, because ReadManifestHeader has already
                        // consumed every leading '#' line.
                        manifestRecord.Parse(line, Destination, Revision, ApplicationParameters.UserName);
                    } catch (Exception ex) {
                        textReader.Close();
                        // A failed read keeps no records, so a later read parses the file again.
                        ManifestRecords.Clear();
                        ErrorMessage = ex.Message + " at line " + ErrorRowIndex;
                        return false;
                    }
                    ErrorRowIndex++;

                    // Records carrying the Ignore action are counted for line numbering but not
                    // kept.
                    if (!manifestRecord.HasAction(UploadAction.Ignore)) {
                        ManifestRecords.Add(manifestRecord);
                    }
                    line = textReader.ReadLine();
                }
                // With no queue entries from the headers and a Revision of 0, which is also its
                // value when no Revision header was read, Hero is queued to run. A non-zero
                // Revision leaves the queue empty, so HasRunCommand returns false for every
                // action.
                if (Upload_Queue.Count == 0) {
                    if (Revision == 0) {
                        Upload_Queue.Add(UploadAction.Hero, UploadTaskAction.Run);
                    }
                }
                textReader.Close();

                return true;
            } else {
                ErrorMessage = "System.Manifest.txt was not found " + manifest;
                return false;
            }
        }

        /// <summary>
        /// Reads the manifest header.
        /// </summary>
        /// <param name="textReader">The text reader.</param>
        /// <returns>System.String.</returns>

        private string ReadManifestHeader(TextReader textReader) {
            // A null reader is replaced by one opened on the manifest path.
            if (textReader == null) {
                textReader = new StreamReader(ApplicationParameters.ManifestPath);
            }
            var line = textReader.ReadLine();

            // Stops at the first line not starting with '#' and returns it, so the caller's loop
            // begins with that line; null means the file ended within the headers.
            while (line != null && line.StartsWith(HeaderCharacter)) {
                ErrorRowIndex++;
                // The leading "#" and "-" characters are removed before the line is split on "|".
                // For example, "#--Revision|3" gives ["Revision", "3"], and a value of "1-2" stays
                // "1-2".
                string[] words = line.TrimStart(HeaderCharacter[0], '-').Split(new char[] { ManifestSplitterChar }, StringSplitOptions.RemoveEmptyEntries);
                // Lines that don't split into exactly a name and a value, such as "#Version" or
                // "#a|b|c", are skipped but still counted.
                if (words.Length != 2) {
                    line = textReader.ReadLine();
                    continue;
                }

                // Names are matched case-sensitively. AlphaTest is switched on by any value but
                // "false".
                switch (words[0]) {
                    case AlphaTestHeader:
                        IsAlphaTest = !"false".Equals(words[1].Trim(), StringComparison.OrdinalIgnoreCase);
                        break;

                    case RevisionHeader:
                        int revtemp = 0;
                        // A non-numeric Revision leaves the earlier value, which is 0 unless set
                        // before.
                        if (int.TryParse(words[1], out revtemp)) {
                            Revision = revtemp;
                        }
                        break;

                    case VersionHeader:
                        Version = words[1];
                        break;

                    case SourceHeader:
                        Source = words[1];
                        break;

                    case DestinationHeader:
                        if (words.Count() == 2) {
                            UploadAction upload_action = UploadAction.Hero;
                            // The value names an UploadAction to run. An unknown name is ignored,
                            // and an action already queued keeps its earlier task action.
                            if (Enum.TryParse(words[1], out upload_action)) {
                                if (!Upload_Queue.ContainsKey(upload_action)) {
                                    Upload_Queue.Add(upload_action, UploadTaskAction.Run);
                                }
                            }
                        }
                        break;

                    case ProtocolHeader:
                        Int32 protocol_no = 0;
                        // A non-numeric protocol falls back to 1, so "#Protocol|abc" gives the
                        // same Protocol as "#Protocol|1".
                        if (!int.TryParse(words[1], out protocol_no)) {
                            protocol_no = 1;
                        }
                        Protocol = protocol_no;
                        break;

                    default:
                        // Any other name is tried as an UploadAction paired with an
                        // UploadTaskAction value, as in "#Hero|Run".
                        ReadManifestTask(words[0], words[1]);
                        break;
                }
                line = textReader.ReadLine();
            }

            return line;
        }

        /// <summary>
        /// Reads the manifest task.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="value">The value.</param>

        private void ReadManifestTask(string task, string value) {
            UploadAction upload_action = UploadAction.Hero;
            UploadTaskAction upload_action_task = UploadTaskAction.Run;
            // Both names must parse, and the first entry for an action wins, so a later
            // Destination or task line for the same action changes nothing.
            if (Enum.TryParse(task, out upload_action)) {
                if (Enum.TryParse(value, out upload_action_task)) {
                    if (!Upload_Queue.ContainsKey(upload_action)) {
                        Upload_Queue.Add(upload_action, upload_action_task);
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether [has records] [the specified process kind].
        /// </summary>
        /// <param name="processKind">The process kind.</param>
        /// <returns>bool.</returns>

        public bool HasRecords(ProcessKind processKind) {
            // True when at least one record lists the given process kind, the same answer as
            // CandidateList(processKind).Count > 0.
            List<ManifestRecord> candidates = new List<ManifestRecord>();
            foreach (var record in ManifestRecords) {
                if (record.ProcessList.Contains(processKind)) {
                    candidates.Add(record);
                }
            }

            if (candidates.Count > 0) {
                return true;
            } else
                return false;
        }

        /// <summary>
        /// Logs the manifest reading failure.
        /// </summary>

        public void LogReadingManifestFailed(string errorMessage) {
            // Writes through the lazily created Log, so calling this also opens the log file when
            // nothing else has.
            Log.WriteHeader("Manifest Error", true);
            Log.WriteMessage("Status", errorMessage, true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Candidates the list.
        /// </summary>
        /// <param name="process"></param>
        /// <returns>List{ManifestRecord}.</returns>

        public List<ManifestRecord> CandidateList(ProcessKind process) {
            // Returns a new list in manifest order; adding to or removing from it does not change
            // ManifestRecords.
            List<ManifestRecord> list = new List<ManifestRecord>();
            foreach (var item in ManifestRecords) {
                if (item.ProcessList.Contains(process)) {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Summaries the record.
        /// </summary>
        /// <param name="process"></param>
        /// <returns>ProcessSummary.</returns>

        public ProcessSummary SummaryRecord(ProcessKind process) {
            var summary = new ProcessSummary();
            summary.ProcessKind = process;

            var list = CandidateList(process);
            // Sized from the number of records for the process. The label depends on the kind, and
            // kinds other than the four listed get no label set here.
            summary.Initialize(list.Count);

            switch (process) {
                case ProcessKind.SystemUploadToHero:
                    summary.Label = "Hero Sync";
                    break;

                case ProcessKind.DocumentUploadToHero:
                    summary.Label = "Hero Documents";
                    summary.Initialize(list.Count);
                    break;

                case ProcessKind.DocumentConfirmToHero:
                    summary.Label = "Hero Documents Confirmed";
                    summary.Initialize(list.Count);
                    break;

                case ProcessKind.DocumentSendByEmail:
                    summary.Label = "Email Documents";
                    break;
            }
            return summary;
        }
    }
}
