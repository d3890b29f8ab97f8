namespace PublishingManager6
{
	#region using directives
	
	using Selnorix;
	using PM7.Core;
	using static PM7.Core.SetupManager;
	using Settings = PM7.Core.DefaultSettings;
	using LogManager = Selnorix.LogManager;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using System.Threading.Tasks;
  #endregion
  /// <summary>
  /// Description : 'Manifest' class [Public]
  /// Purpose     : Root class for Hero Upload Task
  /// </summary>
  public class Manifest
	{
    #region ConstantsAndFields
    const string HeaderCharacter = "#";
    const char ManifestSplitterChar = '|';
    const string AlphaTestHeader = @"AlphaTest";
    const string RevisionHeader = @"Revision";
    const string VersionHeader = @"Version";
    const string SourceHeader = @"Source";
    const string DestinationHeader = @"Destination";
    const string ProtocolHeader = @"Protocol";
    const string BackupFolderFormat = @"yyyy-MM-dd HH-mm-ss";

    private string _HeroUserName;
    List<ManifestRecord> _ManifestRecords;
    Dictionary<UploadAction, UploadTaskAction> _UploadTaskDefinition;
    int ErrorRowIndex = 1;
    LogManager _Log;
    #endregion
    //
    #region Properties
    const string ImageBase = "/PublishingManager6;component/Images/";
    const string UserAuthorizeURL = @"http://uploads.example/UP/tokenrequest.mvc";
    public const string UploadUrlBase = @"ftp://uploads.example/www";

    string HeroUserName
    {
      get
      {
        // The user name is fetched once and cached. An empty value is fetched again on each
        // access.
        if (string.IsNullOrEmpty(_HeroUserName))
        {
          _HeroUserName = ApplicationParameters.UserName;
        }
        return _HeroUserName;
      }
    }

    string HeroPassword
    {
      get
      {
        return ApplicationParameters.Password;
      }
    }
    
    string FileAuthorizeURL
    {
      get
      {
        // Protocol 1 selects the v200 request endpoint. Every other value, including the default
        // 0, uses the older one.
        if (Protocol == 1)
        {
          return "http://uploads.example/UP/uploadrequest_v200.mvc";
        }

        return "http://uploads.example/UP/uploadrequest.mvc";
      }
    }

    public bool IsAlphaTest { get; set; }
    public int Protocol { get; set; }
    public int Revision { get; set; }
    public string Source { get; set; }
    public string Version { get; set; }
    public string Destination { get; set; }

    public List<ManifestRecord> ManifestRecords
    {
      get
      {
        if (_ManifestRecords == null)
        {
          _ManifestRecords = new List<ManifestRecord>();
        }
        return _ManifestRecords;
      }
      set
      {
        _ManifestRecords = value;
      }
    }
    
    public Dictionary<UploadAction, UploadTaskAction> UploadTaskDefinition
    {
      get
      {
        if (_UploadTaskDefinition == null)
        {
          _UploadTaskDefinition = new Dictionary<UploadAction, UploadTaskAction>();
        }
        return _UploadTaskDefinition;
      }
      set
      {
        _UploadTaskDefinition = value;
      }
    }
    PM7.Service.CleanupService _Cleanup;
    /// <summary>
    /// The removal of processed documents from these records: PM7's CleanupService, which checks
    /// the marker of every kind a record requires. One serves the whole run, so it writes one log.
    /// </summary>
    public PM7.Service.CleanupService Cleanup
    {
      get
      {
        if (_Cleanup == null)
        {
          _Cleanup = new PM7.Service.CleanupService();
          _Cleanup.Manifest = new PM7.Core.Manifest();
          _Cleanup.Manifest.ManifestRecords = ManifestRecords;
        }
        return _Cleanup;
      }
    }

    public LogManager Log
    {
      get
      {
        if (_Log == null)
        {
          // Opened before its first write, in the manifest's Log folder.
          _Log = new LogManager();
          _Log.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " Manifest");
        }
        return _Log;
      }
    }

    public string ErrorMessage { get; set; }
    #endregion

    #region CreateTask
    /// <summary>
    /// Copy "system.manifest.txt" to the log and read its settings
    /// </summary>
    public bool TryReadManifest()
    {
      // A manifest is read only once per instance. A second call returns false without rereading,
      // and ErrorMessage is left unchanged.
      if (ManifestRecords.Count > 0)
      {
        return false;
      }
      try
      {
        Log.CopyFileToLog(ApplicationParameters.ManifestPath);
        return TryParseManifest();
      }
      catch (Exception ex)
      {
        this.ErrorMessage = ex.Message;
      }
      return false;
    }

    /// <summary>
    /// Read settings from "system.manifest.txt"
    /// </summary>
    public bool TryParseManifest()
    {
      string manifestPath = ApplicationParameters.ManifestPath;

      if (System.IO.File.Exists(manifestPath))
      {
        ErrorRowIndex = 1;
        var textReader = new StreamReader(manifestPath);
        // The header consumes every leading line that starts with '#'. The first line that does
        // not start with '#' is returned and becomes the first record line, so header lines must
        // come before all records.
        string inputLine = ReadManifestHeader(textReader);

        ManifestRecord mRecord;

        // Reading stops at the first empty line or at end of file. Record lines after a blank line
        // are never parsed.
        while (!string.IsNullOrEmpty(inputLine))
        {
          mRecord = new ManifestRecord();
          try
          {
            // Destination and Revision must already be set from the header here, because each
            // record is parsed with those values.
            mRecord.Parse(inputLine, Destination, Revision, ApplicationParameters.UserName);
          }
          catch (Exception ex)
          {
            // Handle the exception to close the file
            textReader.Close();
            // ErrorRowIndex is the record's line in the file, header lines included.
            this.ErrorMessage = ex.Message + " at line " + ErrorRowIndex;
            return false;
          }

          ErrorRowIndex++;

          // do not add ignored records to the processing list
          if (mRecord.Action != UploadAction.Ignore)
          {
            ManifestRecords.Add(mRecord);
          }

          // always read next line regardless of process type
          inputLine = textReader.ReadLine();
        }

        // add hero as a record
        if (UploadTaskDefinition.Count == 0)
        {
          if (Revision == 0)
          {
            UploadTaskDefinition.Add(UploadAction.Hero, UploadTaskAction.Run);
          }
        }

        textReader.Close();

        // Backup runs after the reader is closed and only for records that were kept. Ignored
        // records are never copied.
        bool isBackup = SetupHelper.Load<bool, Settings>(Settings.BackupUpload);

        if (isBackup)
        {
          // create backup folders
          string baseFolder = System.IO.Path.GetDirectoryName(manifestPath);
          string backupFolder = System.IO.Path.Combine(baseFolder, "Backup");
          // One folder per run, named by local time to the second, for example "Backup/2024-03-05
          // 14-07-09" beside the manifest. Two runs in the same second share that folder.
          string destinationFolder = System.IO.Path.Combine(backupFolder, System.DateTime.Now.ToString(BackupFolderFormat));

          if (!System.IO.Directory.Exists(backupFolder))
          {
            System.IO.Directory.CreateDirectory(backupFolder);
          }
          if (!System.IO.Directory.Exists(destinationFolder))
          {
            System.IO.Directory.CreateDirectory(destinationFolder);
          }

          string filePath, destinationFile;
          // create backup files
          foreach (var record in ManifestRecords)
          {
            filePath = record.FilePath;
            // Only the file name is kept. Records with the same name from different folders
            // overwrite each other in the backup, and the last one wins.
            destinationFile = System.IO.Path.Combine(destinationFolder, System.IO.Path.GetFileName(filePath));
            // Missing source files are skipped without an error.
            if (System.IO.File.Exists(filePath))
            {
              System.IO.File.Copy(filePath, destinationFile, true);
            }
          }
        }

        return true;
      }
      else
      {
        this.ErrorMessage = "System.Manifest.txt was not found " + manifestPath;
        return false;
      }
    }

    /// <summary>
    /// read manifest header information
    /// </summary>
    string ReadManifestHeader(TextReader textReader)
    {
      if (textReader == null)
      {
        textReader = new StreamReader(ApplicationParameters.ManifestPath);
      }
      string inputLine = textReader.ReadLine();

      while (inputLine != null && inputLine.StartsWith(HeaderCharacter))
      {
        ErrorRowIndex++;
        // The leading '#' and '-' characters are removed before splitting on '|', so a line like
        // "#--Revision|12" yields {"Revision","12"}. A dash or '#' inside a value is kept, and
        // a line that does not split into exactly two non-empty parts is skipped.
        string[] headerRecord = inputLine.TrimStart(HeaderCharacter[0], '-').Split(new char[] { ManifestSplitterChar }, System.StringSplitOptions.RemoveEmptyEntries);
        // at least a pair
        if (headerRecord.Length != 2)
        {
          // do nothing
        }
        else
        {
          switch (headerRecord[0])
          {
            // Any value but "false" enables alpha test.
            case AlphaTestHeader:
              this.IsAlphaTest = !"false".Equals(headerRecord[1].Trim(), StringComparison.OrdinalIgnoreCase);
              break;
            case RevisionHeader:
              int recordRevision = 0;
              // An unparsable Revision value is ignored, and the previous value (0 by default)
              // stays.
              if (int.TryParse(headerRecord[1], out recordRevision))
              {
                this.Revision = recordRevision;
              }
              break;
            case VersionHeader:
              this.Version = headerRecord[1];
              break;
            case SourceHeader:
              this.Source = headerRecord[1];
              break;
            case DestinationHeader:
              if (headerRecord.Count() == 2)
              {
                UploadAction destination = UploadAction.Hero;
                // Enum.TryParse is case-sensitive here and also accepts numeric strings. Duplicate
                // destinations keep their first entry.
                if (Enum.TryParse(headerRecord[1], out destination))
                {
                  if (!UploadTaskDefinition.ContainsKey(destination))
                  {
                    UploadTaskDefinition.Add(destination, UploadTaskAction.Run);
                  }
                }
              }
              break;
            case ProtocolHeader:
              int protocol = 0;
              // An unparsable Protocol value falls back to 1, but a header with no Protocol line
              // leaves Protocol at 0.
              if (!int.TryParse(headerRecord[1], out protocol))
              {
                protocol = 1;
              }
              this.Protocol = protocol;
              break;
            default:
              // Process is not part Manifest
              // try read Options
              ReadManifestTask(headerRecord[0], headerRecord[1]);
              break;
          }
        }
        inputLine = textReader.ReadLine();
      }
      return inputLine;
    }

    /// <summary>
    /// Unknown header keys are treated as task settings when both the key and the value name enum
    /// members. Otherwise they are ignored silently, and the first setting for an action wins.
    /// </summary>
    void ReadManifestTask(string task, string value)
    {
      UploadAction uploadAction = UploadAction.Hero;
      UploadTaskAction uploadTaskAction = UploadTaskAction.Run;
      
      if (Enum.TryParse(task, out uploadAction))
      {
        if (Enum.TryParse(value, out uploadTaskAction))
        {
          if (!UploadTaskDefinition.ContainsKey(uploadAction))
          {
            UploadTaskDefinition.Add(uploadAction, uploadTaskAction);
          }
        }
      }
    }
    #endregion

    #region HelperMethods
   
    /// <summary>
    /// true if any manifest record contains the given process kind
    /// </summary>
    public bool HasRecords(ProcessKind processKind)
    {
      // This is true when at least one kept record lists the process kind. It is false when there
      // are no records.
      List<ManifestRecord> records = new List<ManifestRecord>();
      foreach (var record in ManifestRecords)
      {
        if (record.ProcessList.Contains(processKind))
        {
          records.Add(record);
        }
      }
      if (records.Count > 0)
      {
        return true;
      }
      return false;
    }
    #endregion

    #region LogManager
    /// <summary>
    /// Write application title, version, and revision to log file
    /// </summary>
    public void LogProgramInfo()
    {
      // write time
      Log.LogDateTime(true);
      // write program info
      Log.WriteMessage("Publisher", ApplicationConstant.ApplicationTitle, true); // Application Name
      Log.WriteMessage("Initiated By", Version, true); // Application Version File
      Log.WriteMessage("Manifest Revision", Revision.ToString(), true); // Project Revision
      Log.WriteMessage("Manifest Location", ApplicationParameters.ManifestPath, true); // Work File Location
      Log.WriteLineBreak(true);
    }

    public void LogHeroServerInfo(string heroUserName, string userAuthorizeURL, string fileAuthorizeURL, string uploadUrlBase)
    {
      // write server settings
      Log.WriteLineBreak(true);
      Log.WriteHeader("Hero Settings", true);
      Log.WriteMessage("Process User Name", heroUserName, true); // Hero User Name
      Log.WriteMessage("Process Request URL", userAuthorizeURL, true);
      Log.WriteMessage("File Request URL", fileAuthorizeURL, true);
      Log.WriteMessage("File Transfer URL", uploadUrlBase, true);
      Log.WriteLineBreak(true);
    }

    public void LogReadingManifestFailed(string errorMessage)
    {
      Log.WriteHeader("Manifest Error", true);
      Log.WriteMessage("Status", errorMessage, true); // Status
      Log.WriteLineBreak(true);
    }
    #endregion
  }

  /// <summary>
  /// A set, so each process kind appears at most once per record.
  /// </summary>
  public class ProcessList : HashSet<ProcessKind>
  {
    #region HelperMethods

    /// <summary>
    /// returns true if this process is to be handled by the confirmation process
    /// </summary>
    static bool IsConfirmable(ProcessKind process)
    {
      // Only email sending and upload to Hero go through confirmation. Every other kind is
      // excluded.
      switch (process)
      {
        case ProcessKind.DocumentSendByEmail:
        case ProcessKind.DocumentUploadToHero:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Returns a new <code>ProcessList</code> containing handled processes
    /// </summary>
    public ProcessList Confirmable()
    {
      ProcessList list = new ProcessList();
      foreach (var process in this)
      {
        if (IsConfirmable(process))
        {
          list.Add(process);
        }
      }
      return list;
    }
    #endregion
  }
}
