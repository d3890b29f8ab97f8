using PM7.Core;
using PM7.ViewModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PublishingManager6;

namespace PM7.Service
{
    public class CleanupService : BaseManager
    {
        #region Constructor
        public CleanupService()
            : base()
        {
            ServiceKind = PM7.ViewModel.ServiceKinds.Cleanup;


            TaskSummary.Caption = "Cleanup Files";
            Image = "cleanup.png";
        }
        #endregion Constructor

        #region Constants
        const string CLEANUP_COMPLETE_MESSAGE = "Cleanup Server Complete";
        #endregion Constants

        #region Implementation
        #region Public methods
        /// <summary>
        /// Deletes the document of each record, then its confirmation files. A record is
        /// deleted only when every confirmation file it lists is present.
        /// </summary>
        public override void Run()
        {

            TaskSummary.LogPath = Log.GetFullLogPath();

            IsRunning = true;

            ProcessSummary ps = new ProcessSummary();
            TaskSummary.Summaries.Add(ps);

            // Only non-system records with at least one process are counted. The summary total is
            // this record count.
            List<ManifestRecord> records = new List<ManifestRecord>();
            foreach (ManifestRecord r in Manifest.ManifestRecords)
            {
                if (!r.IsSystemFile && r.ProcessList.Count > 0)
                {
                    records.Add(r);
                }
            }

            ps.Initialize(records.Count);



            Log.WriteStatus("Start cleanup files", false);

            foreach (ManifestRecord r in records)
            {

                if (!r.IsSystemFile)
                {
                    string candidate = "";
                    string skippedP = "";
                    Log.WriteHeader("Delete confirm files", false);

                    Log.LogDateTime(false);
                    foreach (ProcessKind pk in r.ProcessList)
                    {
                        // These kinds have no marker of their own, so they are excluded from both
                        // the existence check and the deletion.
                        if (pk == ProcessKind.DocumentConfirmToHero || pk == ProcessKind.DocumentRemove) continue;

                        candidate += pk.ToString() + " ";
                        if (!r.ProcessFileExists(pk))
                        {
                            string skf = "";
                            r.TryGetProcessFileName(pk, out skf);
                            skippedP += skf + "; ";
                        }
                    }

                    Log.WriteMessage("Candidate", candidate, false);

                    // A single missing file skips the whole record: nothing of it is deleted, and
                    // it counts once as Skipped.
                    if (!string.IsNullOrEmpty(skippedP))
                    {
                        Log.WriteMessage("Skipped", skippedP, false);
                        Log.WriteLineBreak(false);
                        ps.Increment(ProcessOutcome.Skipped);
                    }
                    else
                    {
                        bool hasError = false;
                        try
                        {
                            // The document goes first, so a document that cannot be deleted keeps
                            // its confirmation files and a later cleanup tries it again.
                            File.Delete(r.FilePath);
                            Log.WriteMessage("Delete", r.FilePath, false);

                            foreach (ProcessKind pk in r.ProcessList)
                            {
                                if (pk == ProcessKind.DocumentConfirmToHero || pk == ProcessKind.DocumentRemove) continue;

                                string p = "";
                                r.TryGetProcessFileName(pk, out p);
                                File.Delete(p);
                                Log.WriteMessage("Delete", p, false);
                            }
                            // Marked only now, because a removed record lists no processes.
                            r.IsFileRemoved = true;
                            // Processed is counted once per record, as the total is.
                            ps.Increment(ProcessOutcome.Processed);
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be deleted fails its record only; cleanup goes on.
                            Log.WriteMessage("Error", ex.Message, false);
                            ps.Increment(ProcessOutcome.Failed);
                        }
                        Log.WriteLineBreak(false);

                    }
                }
            }
            IsRunning = false;
            LogProcessSummary(ps);
            UpdateMessage(CLEANUP_COMPLETE_MESSAGE);
        }
        #endregion Public methods

        #endregion Implementation

       
    }
}
