/*
 * Holds one pipe-delimited manifest line, read either in the revision-4 layout or the older
 * version-0 layout through a shared field cursor. From the parsed values it decides which
 * processing steps the file needs and tracks their completion through empty marker files placed
 * beside the file. It also builds an identity string and an end-of-transmission line back in pipe
 * format. The process list and the file-name parser are both built lazily on first read and then
 * cached. FileName, FilePath and Action must therefore be set before those members are read, and
 * later changes are not reflected in them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Selnorix;
using System.IO;
using PM7.Core;
using PM7.Tools;
using FileTool = Selnorix.FileTool;

namespace PublishingManager6
{
    public class ManifestRecord
    {
        /// <summary>
        /// Read position in _Fields. ReadNextField advances it, and assigning Fields puts it back
        /// to zero.
        /// </summary>
        int _FieldIndex = 0;
        string[] _Fields;
        /// <summary>
        /// Assigning a new array restarts reading at its first element. Both layout parsers assign
        /// Fields before their first ReadNextField, so their reads start at field zero.
        /// </summary>
        public string[] Fields 
        { 
            get { return _Fields; } 
            set 
            { 
                _Fields = value;
                _FieldIndex = 0;
            } 
        }
        public int Revision { get; set; }
        public string ErrorMessage { get; set; }
        public UploadAction Action { get; set; }
        public int UploadServerCode { get; set; }
        public string FileToken { get; set; }
        public string ServerMessage { get; set; }

        /// <summary>
        /// Only the last segment of FilePath. For example, "C:\in\a.pdf" gives "a.pdf".
        /// </summary>
        public string PhysicalFileName
        {
            get
            {
                return Path.GetFileName(FilePath);
            }
        }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string TagSerial { get; set; }
        public string TagId { get; set; }
        public string TagDesc { get; set; }
        public string TagSerialCode { get; set; }
        /// <summary>
        /// Size as written in the manifest. FileModified compares it with the length on disk.
        /// </summary>
        public int FileSize { get; set; }

        public string FileDate { get; set; }
        public string FileTime { get; set; }        
        public string FilePath { get; set; }
        public bool FileRemoved { get; set; }
        public string MailTo { get; set; }
        ProcessList _ProcessList;
        private FileInformationParser _FileInformationParser;

        /// <summary>
        /// Taken from FileName through the parser, not from FilePath.
        /// </summary>
        public string FileExtension 
        { 
            get
            {
                return this.FileInformationParser.FileExtension;
            }
        }
        public string FileUTCDate { get; set; }
        public string FileUTCTime { get; set; }

        public string DisplayName
        {
            get
            {
                return this.FileInformationParser.DisplayName;
            }
        }
        public string DisplayDate
        {
            get
            {
                // When the file name carries no "DT" parameter, FileDate with every '-' removed is
                // used instead. FileDate must then be non-null.
                if (string.IsNullOrEmpty(this.FileInformationParser.DisplayDate))
                {
                    return this.FileDate.Replace("-", ""); 
                }
                return this.FileInformationParser.DisplayDate;
            }
        }

        public string ReservedField { get; set; }

        public string FileId
        {
            get
            {
                // Recomputed on every read, so it follows the current field values.
                return this.GetFileId();
            }
        }

        public ProcessList ProcessList
        {
            get
            {
                // Built only on the first read. A system file gets just SystemUploadToHero.
                // Otherwise the steps are appended in the order Hero upload and confirm, email,
                // then PMW. Action holds a single value, so the Hero and PMW steps never both
                // appear.
                if (_ProcessList == null)
                {
                    _ProcessList = new ProcessList();

                
                    if (this.IsSystemFile)
                    {
                        _ProcessList.Add(ProcessKind.SystemUploadToHero);
                    }
                    else
                    {
                        #region General Process Definition

                        // If Required Hero
                        if (this.IsHeroRequired)
                        {
                            _ProcessList.Add(ProcessKind.DocumentUploadToHero);
                            _ProcessList.Add(ProcessKind.DocumentConfirmToHero);
                        }

                        // If Required Email
                        if (this.IsEmailRequired)
                        {
                            _ProcessList.Add(ProcessKind.DocumentSendByEmail);
                        }

                        // If Required PMW
                        if (this.HasAction(UploadAction.PMW))
                        {
                            _ProcessList.Add(ProcessKind.DocumentUploadPMW);
                        }

                        // If Process Required 
                        // File must Removed Because the process are finished
                        if (_ProcessList.Count() > 0)
                        {
                            _ProcessList.Add(ProcessKind.DocumentRemove);
                        }
                        #endregion
                    }
                
                }
                

                /* IsFileRemoved, have priority to empty the process always on FileRemoved */
                if (this.IsFileRemoved)
                {
                    _ProcessList.Clear();
                }

                return _ProcessList;
            }
        }

        /// <summary>
        /// Process Confirmed will gathering all process to validating all the
        /// flas
        /// the process will pass this stepif all the process oaas file flas exist
        /// </summary>
        public bool ProcessConfirmed()
        {
            // A record with no confirmable step is never reported as confirmed. Every remaining
            // step needs its marker file. A kind with no marker prefix makes ProcessFileExists
            // false and so blocks confirmation.
            ProcessList processList = this.ProcessList.Confirmable();

            if (processList.Count() == 0)
            {
                return false;
            }

            foreach (var process in processList)
            {
                if (!this.ProcessFileExists(process))
                {
                    return false;
                }
            }

            return true;
        }

        public void ResetFileToken()
        {
            // A zero UploadServerCode makes GenerateEOTMessage return an empty string until a new
            // code is set.
            this.FileToken = "";
            this.UploadServerCode = 0;
            this.ServerMessage = "";
        }

        /// <summary>
        /// True when the file no longer exists, or when a non-system file's length differs from
        /// FileSize. System files are checked only for existence. Convert.ToInt32 throws
        /// OverflowException for lengths above int.MaxValue.
        /// </summary>
        public bool FileModified()
        {
            FileInfo fileInfo = new FileInfo(this.FilePath);

            if (FileTool.IsFileExist(this.FilePath))
            {
                if (!IsSystemFile)
                {
                    int fileSize = Convert.ToInt32(fileInfo.Length);
                    if (fileSize != this.FileSize)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return true; 
            }
        }

        /// <summary>
        /// An existing marker counts as success and leaves the message empty. Otherwise an empty
        /// file is created and closed at once so no handle stays open. Kinds with no prefix return
        /// false with an empty message.
        /// </summary>
        public bool TryCreateConfirmationFile(ProcessKind process, out string message)
        {
            message = "";
            string fileName;

            if (this.TryGetProcessFileName(process, out fileName))
            {
                if (File.Exists(fileName))
                {
                    return true;
                }

                try
                {
                    FileStream fileStream = File.Create(fileName);
                    fileStream.Close();
                    message = "Confirmation File Created " + fileName;
                    return true;
                }
                catch (Exception ex)
                {
                    message = "Unable to Create Confirmation File" + ex.Message;
                    return false;
                }
            }
            else {

                return false;
            }
            
        }
        public FileInformationParser FileInformationParser
        {
            get
            {
                // Parsed from FileName once, on first access. Parse dereferences its argument, so
                // FileName must be set first.
                if (this._FileInformationParser == null)
                {
                    this._FileInformationParser = new FileInformationParser();
                    this._FileInformationParser.Parse(this.FileName);
                }
                return _FileInformationParser;
            }
        }
        public bool IsEmailRequired
        {
            get
            {
                // Ignore and Remove suppress email even when MailTo is set. System files never get
                // email.
                if (this.Action == UploadAction.Ignore || this.Action == UploadAction.Remove)
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(this.MailTo) && !this.IsSystemFile)
                {
                    // default its ok for requiring to send by email
                    return true;
                }
                return false;
            }
        }

        public bool IsHeroRequired
        {
            get
            {
                // If Action is Hero then Required to Hero
                if (this.Action == UploadAction.Hero)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsFileRemoved { get; set; }

        public bool HasAction(UploadAction action)
        {
            return this.Action == action;
        }

        public bool IsSystemFile {
            get {
                // Case-sensitive prefix test on FileName, for example "SystemLog.txt". It throws
                // when FileName is null.
                return this.FileName.StartsWith("System");
            }
        }
        public string GetExtensionFilePath(string extensionPrefix)
        {
            // Uses the same naming scheme as the process markers. FilePath "C:\in\a.pdf" with
            // prefix "X" gives "C:\in\X.a.pdf.TXT".
            string fileName = Path.Combine(Path.GetDirectoryName(this.FilePath), extensionPrefix + "." + Path.GetFileName(this.FilePath) + ".TXT");
            return fileName; 
        }

        private string ProcessFileExtension(ProcessKind process)
        {
            // Only these three steps leave a marker. Any other kind, such as the Hero confirm or
            // remove step, maps to "", which callers treat as having no marker.
            switch (process)
            {
                case ProcessKind.DocumentUploadToHero:
                    return ApplicationParameters.HeroCompleteFilePrefix;
                case ProcessKind.DocumentSendByEmail:
                    return ApplicationParameters.EmailCompleteFilePrefix;
                case ProcessKind.DocumentUploadPMW:
                    return ApplicationParameters.PMWCompleteFilePrefix;
                default:
                    return "";
            }
        }

        public bool TryGetProcessFileName(ProcessKind process, out string fileName)
        {
            // Example: a Hero prefix "H" with FilePath "C:\in\a.pdf" gives "C:\in\H.a.pdf.TXT". A
            // kind with no prefix returns false and yields an empty fileName.
            fileName = this.ProcessFileExtension(process);
            if (string.IsNullOrEmpty(fileName))
            {
                return false; 
            }

            fileName = fileName + "." + Path.GetFileName(this.FilePath) + ".TXT";
            string path = Path.GetDirectoryName(this.FilePath);
            fileName = Path.Combine(path, fileName);

            return true; 
        }

        public bool ProcessFileExists(ProcessKind process)
        {
            string fileName;
            if (TryGetProcessFileName(process, out fileName))
            {
                // Only existence matters; the content is never read.
                return File.Exists(fileName);
            }
            return false; 
        }
        

        public string GenerateEOTMessage(string username)
        {
            StringBuilder message = new StringBuilder();

            // Zero means no server result has been stored, so no line is produced.
            if (this.UploadServerCode == 0)
            {
                return "";
            }

            // ******************
            // Version 4
            // ******************
            if (this.Revision == 4)
            {
                // Writes twenty fields: the revision-4 manifest order with the username inserted
                // after ReservedField. Action is written as its enum name, a form
                // ParseActionString accepts. FilePath is written after $ROOT has been replaced.
                message.Append(this.Action + "|");
                message.Append(this.MailTo + "|");
                message.Append(this.ReservedField + "|");
                message.Append(username + "|");
                message.Append(this.FileToken + "|");
                message.Append(this.UploadServerCode + "|");
                message.Append(this.ServerMessage + "|");
                message.Append(this.FileType + "|");
                message.Append(this.TagSerial + "|");
                message.Append(this.TagId + "|");
                message.Append(this.TagDesc + "|");
                message.Append(this.TagSerialCode + "|");
                message.Append(this.FileName + "|");
                message.Append(this.FileDate + "|");
                message.Append(this.FileTime + "|");
                message.Append(this.FileSize + "|");
                message.Append(this.FileUTCDate + "|");
                message.Append(this.FileUTCTime + "|");
                message.Append(this.Revision + "|");            
                message.Append(this.FilePath);
            }

            // ******************
            // Version 0
            // ****************** 
            else 
            {
                // Thirteen fields in the same order ParseVerison0 reads them, username first.
                message.Append(username + "|");
                message.Append(this.FileToken + "|");
                message.Append(this.UploadServerCode + "|");
                message.Append(this.ServerMessage + "|");
                message.Append(this.FileType + "|");
                message.Append(this.TagSerial + "|");
                message.Append(this.TagId + "|");
                message.Append(this.TagDesc + "|");
                message.Append(this.FileName + "|");
                message.Append(this.FileDate + "|");
                message.Append(this.FileTime + "|");
                message.Append(this.FileSize + "|");
                message.Append(this.FilePath);
            }

            return message.ToString();
        }


        public string ReadNextField()
        {
            // Throws IndexOutOfRangeException once the record has fewer fields than the layout
            // reads. Extra trailing fields are ignored.
            string nextField = this.Fields[_FieldIndex];
            _FieldIndex = _FieldIndex + 1;
            return nextField;
        }
        /// <summary>
        /// Reads the current length on disk. A length above int.MaxValue fails TryParse and gives
        /// 0.
        /// </summary>
        public int ActualFileSize()
        {
            int size = 0;
            FileInfo fileInfo = new FileInfo(this.FilePath);
            int.TryParse(fileInfo.Length.ToString(), out size);
            return size; 
        }

        public string GetFileId()
        {

            string fileId;

            /* Old Version */
            fileId = "Type:" + this.FileType + "|RCN:" + this.TagSerial + "|Size:"+this.FileSize + "|Date:"+ this.FileDate + "|Time:"+this.FileTime;

            /* Has Revision Information */
            if (this.Revision > 0)
            {
                // Reading DisplayDate and DisplayName here triggers the lazy parse of FileName.
                fileId = fileId + "|Revision:" + this.Revision + "|DateUTC:" + this.FileUTCDate + "|TimeUTC:" + this.FileUTCTime + "|DisplayDate:" + this.DisplayDate + "|DisplayName:" + this.DisplayName + "|SerialCode:" + this.TagSerialCode;
            }

            fileId = fileId + "|File:" + this.FileName;

            return fileId; 
        }

        public void Parse(string rawData, string destination, int revision, string userName)
        {
            // Sets the given revision first. The layout is chosen from the caller's value, and
            // each sub-parser splits the record again.
            this.Fields = rawData.Split('|');
            this.Revision = revision;
        
            if (this.Revision == 4)
            {
                this.ParseRevision4(rawData);
                // ParseRevision4 overwrites Revision with the value found in the record. A record
                // whose revision field differs from 4, including a non-numeric one read as 0,
                // throws here.
                if (revision != this.Revision)
                {
                    throw new Exception("File revision is not the same with manifest definition");
                }
            }
            else
            {
                this.ParseVerison0(rawData);
            }
        }
        /// <summary>
        /// Reads nineteen fields in a fixed order through ReadNextField, so the position of each
        /// statement is the field's position in the record.
        /// </summary>
        public void ParseRevision4(string record)
        {
            this.Fields = record.Split('|');

            // Action
            this.ParseActionString(this.ReadNextField());
            // MailTo
            this.MailTo = this.ReadNextField();
            this.ReservedField = this.ReadNextField();
            // File Token
            this.FileToken = this.ReadNextField();
            // Server Upload Status
            {
                string serverUploadStatusSource = this.ReadNextField();
                int serverUploadStatus = 0;
                // A non-numeric or empty status becomes 0, which GenerateEOTMessage treats as no
                // result.
                Int32.TryParse(serverUploadStatusSource, out serverUploadStatus);
                this.UploadServerCode = serverUploadStatus;
            }
            // Serve Message
            this.ServerMessage = this.ReadNextField();
            // File Type
            this.FileType = this.ReadNextField();
            // Tag Serial
            this.TagSerial = this.ReadNextField();
            // Tag ID
            this.TagId = this.ReadNextField();
            // Tag Description
            this.TagDesc = this.ReadNextField();
            // Tag Serial Code
            this.TagSerialCode = this.ReadNextField();
            // File Name
            this.FileName = this.ReadNextField();
            this.FileDate = this.ReadNextField();
            this.FileTime = this.ReadNextField();
            {
                string fileSizeSource = this.ReadNextField();
                this.FileSize = this.ParserFileSize(fileSizeSource);
            }
            // File UTC Date
            this.FileUTCDate= this.ReadNextField();
            // File UTC Time
            this.FileUTCTime = this.ReadNextField();
            {
                DateTime utcDate;
                // The UTC date is normalised to yyyy-MM-dd only when DateTime.TryParse accepts it
                // under the current culture. Otherwise it is kept as read. The UTC time is never
                // normalised.
                if (DateTime.TryParse(this.FileUTCDate, out utcDate)){
                    this.FileUTCDate = utcDate.ToString("yyyy-MM-dd");
                }    
            }
            // Revision
            {
                int revision = 0;
                Int32.TryParse(this.ReadNextField(), out revision);
                this.Revision = revision;
                
            }  
            this.FilePath = this.ReadNextField();
            // A "$ROOT" token in the path is replaced by the configured manifest root.
            this.FilePath = StringTool.Replace(this.FilePath, "$ROOT", ApplicationParameters.ManifestRootPath);
        }
        public void ParseVerison0(string record)
        {
            // This layout has no action column, so every version-0 record is a Hero upload.
            this.Action = UploadAction.Hero;
            this.Fields = record.Split('|');
            // The first field is the username. It is read only to move the cursor and is not
            // stored.
            string userName = this.ReadNextField();
            this.FileToken = this.ReadNextField();
            string serverUploadStatusSource = this.ReadNextField();
            int serverUploadStatus = 0;
            Int32.TryParse(serverUploadStatusSource, out serverUploadStatus);
            this.UploadServerCode = serverUploadStatus;
            this.ServerMessage = this.ReadNextField();
            this.FileType = this.ReadNextField();
            this.TagSerial = this.ReadNextField();
            this.TagId = this.ReadNextField();
            this.TagDesc = this.ReadNextField();
            // The layout has no serial code or MailTo. Revision keeps the value passed to Parse,
            // and no $ROOT substitution is done on FilePath.
            this.TagSerialCode = string.Empty;
            this.FileName = this.ReadNextField();
            this.FileDate = this.ReadNextField();
            this.FileTime = this.ReadNextField();
            string fileSizeSource = this.ReadNextField();
            this.FileSize = this.ParserFileSize(fileSizeSource);
            this.FilePath = this.ReadNextField();
        }
        private int ParserFileSize(string sizeAsText)
        {
            int fileSize = 0;
            // Empty or non-numeric text gives 0.
            Int32.TryParse(sizeAsText, out fileSize);
            return fileSize;
        }

        private void ParseActionString(string actionString)
        {
            if(string.IsNullOrEmpty(actionString)){
                this.Action = UploadAction.Hero;
                return;
            }

            UploadAction action = UploadAction.Hero;
            // Enum.TryParse is case-sensitive and also accepts numeric strings. Empty or
            // unrecognised text falls back to Hero.
            if (Enum.TryParse<UploadAction>(actionString, out action)) {
                this.Action = action;
                return;
            }

            this.Action = UploadAction.Hero;
        }
    }
}
