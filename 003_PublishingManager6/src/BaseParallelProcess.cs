/*
 * Shared groundwork for the upload processes that run on the ParallelProcess machinery: it selects
 * manifest records by process kind, builds a ProcessSummary for each pass, reports per-file
 * progress through a TaskSummary callback and appends finished summaries to Summary. Manifest must
 * be assigned before any of this is used, because record selection, the plan checks and
 * LogProgramInfo all read it directly. Derived classes override InternalRun, open Log, then drive
 * passes that call CandidateList, SummaryRecord and UpdateUploadProcess. RemoveProcessedFiles is
 * one such pass: it deletes a document only once the marker file for each of its required channels
 * exists, then deletes those markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Selnorix;
using PM7.Core;


namespace PublishingManager6
{
    public class BaseParallelProcess : ParallelProcess
    {
        /// <summary>
        /// Header text written before each per-file entry of the removal pass by the WriteRemove
        /// log methods.
        /// </summary>
        protected const string RemoveHeader = "Cleanup";

        Manifest _Manifest;
        /// <summary>
        /// Collects the ProcessSummary of each finished pass; a derived class can post the whole
        /// object through DoManifestProgressCallBack.
        /// </summary>
        public ManifestSummary Summary = new ManifestSummary();
        public Manifest Manifest { get => _Manifest; set => _Manifest = value; }

        /// <summary>
        /// Gets the Manifest entries.
        /// </summary>
        /// <value>The manifest records.</value>
        public List<ManifestRecord> ManifestRecords
        {
            get
            {
                // Throws instead of returning null, so CandidateList and every caller of it fail
                // at once when Manifest has not been set.
                if (Manifest != null)
                    return Manifest.ManifestRecords;
                else
                    throw new Exception("Manifest is null");
            }
        }

        /// <summary>
        /// Returns a new list, in manifest order, of the records whose ProcessList includes the
        /// given kind; a record listed for several kinds appears in each kind's list.
        /// </summary>
        public List<ManifestRecord> CandidateList(ProcessKind process)
        {
            List<ManifestRecord> records = new List<ManifestRecord>();
            foreach (ManifestRecord record in ManifestRecords)
            {
                if (record.ProcessList.Contains(process))
                {
                    records.Add(record);
                }
            }
            return records;
        }

        /// <summary>
        /// Reads State through the locked Status getter of the base class, so it is a snapshot that
        /// can change as soon as the worker moves on.
        /// </summary>
        public ParallelProcessState UploadingState
        {
            get
            {
                return this.Status.State;
            }
        }


        /// <summary>
        /// Only derived classes give a real body; running this class itself throws, and the run
        /// methods of the base class record that failure in Status.
        /// </summary>
        protected override void InternalRun()
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Gate at the start of a pass: when the plan does not mark the action as Run, the summary
        /// skips the remaining records and the caller's candidate list is emptied in place, so a
        /// following loop over it does nothing. When the action is Run, nothing changes.
        /// </summary>
        public void CheckUploadAction(UploadAction action, List<ManifestRecord> candidates, ProcessSummary summary)
        {
            if (!HasRunAction(action))
            {
                // Set tally of processed, failed, skipped
                summary.SkipRemaining();
                candidates.Clear(); // because we're not processing them
                return;
            }
        }

        private bool HasRunAction(UploadAction action)
        {
            // A missing key and any value other than Run both give false, so an action absent from
            // the plan counts as not requested.
            bool foundInPlan = this.Manifest.UploadTaskDefinition.ContainsKey(action);
            if (foundInPlan == false)
            {
                return false;
            }

            UploadTaskAction value = this.Manifest.UploadTaskDefinition[action];
            if (value == UploadTaskAction.Run)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a TaskSummary from the running counts and posts it through FileProgressCallback;
        /// the overload below does the same and also sets WaitingTime.
        /// </summary>
        public void UpdateUploadProcess(ProcessKind processKind, TaskStatus taskStatus, string message, ProcessSummary summary)
        {
            TaskSummary taskSummary = new TaskSummary();
            taskSummary.ProcessKind = processKind;
            taskSummary.Status = taskStatus.ToString();
            taskSummary.Message = message;
            // With no candidates the progress text stays empty instead of showing 0/0; with 3 of
            // 10 processed it reads 3/10.
            if (summary.Total == 0)
            {
                taskSummary.ProgressText = "";
            }
            else
            {
                taskSummary.ProgressText = summary.Processed + "/" + summary.Total;
            }

            taskSummary.CompletePercentage = summary.PercentCompleted();
            DoFileProgressCallBack(taskSummary);
        }

        public void UpdateUploadProcess(ProcessKind processKind, TaskStatus taskStatus, string message, ProcessSummary summary, int waitingSeconds)
        {
            TaskSummary taskSummary = new TaskSummary();
            taskSummary.ProcessKind = processKind;
            taskSummary.Status = taskStatus.ToString();
            taskSummary.Message = message;
            taskSummary.WaitingTime = waitingSeconds;

            if (summary.Total == 0)
            {
                taskSummary.ProgressText = "";
            }
            else
            {
                taskSummary.ProgressText = summary.Processed + "/" + summary.Total;
            }
            taskSummary.CompletePercentage = summary.PercentCompleted();
            DoFileProgressCallBack(taskSummary);
        }

        /// <summary>
        /// Creates a fresh ProcessSummary sized to the current candidate count for the kind; each
        /// call re-reads the manifest, so the total reflects ProcessList at that moment.
        /// </summary>
        public ProcessSummary SummaryRecord(ProcessKind process)
        {
            ProcessSummary summary = new ProcessSummary();
            summary.ProcessKind = process;
            List<ManifestRecord> candidates = CandidateList(process);
            summary.Initialize(candidates.Count);

            // Kinds not listed here keep whatever Label ProcessSummary starts with, which the log
            // headers then use as their prefix.
            switch (process)
            {
                case ProcessKind.SystemUploadToHero:
                    summary.Label = "Hero Sync";
                    break;

                case ProcessKind.DocumentUploadToHero:
                    summary.Label = "Hero Documents";
                    summary.Initialize(candidates.Count);
                    break;

                case ProcessKind.DocumentConfirmToHero:
                    summary.Label = "Hero Documents Confirmed";
                    summary.Initialize(candidates.Count);

                    break;

                case ProcessKind.DocumentSendByEmail:
                    summary.Label = "Email Documents";
                    break;

                case ProcessKind.DocumentRemove:
                    summary.Label = "Removed Documents";
                    break;
            }


            return summary;
        }

        ParallelCallback<TaskSummary> _FileProgressCallback;
        /// <summary>
        /// Created on first access and bound to this process, so all file progress goes through one
        /// callback object; the manifest callback below follows the same pattern.
        /// </summary>
        public ParallelCallback<TaskSummary> FileProgressCallback { get { if (_FileProgressCallback == null) { _FileProgressCallback = new ParallelCallback<TaskSummary>(); _FileProgressCallback.Process = this; } return _FileProgressCallback; } }


        ParallelCallback<ManifestSummary> _ManifestProgressCallback;
        public ParallelCallback<ManifestSummary> ManifestProgressCallback { get { if (_ManifestProgressCallback == null) { _ManifestProgressCallback = new ParallelCallback<ManifestSummary>(); _ManifestProgressCallback.Process = this; } return _ManifestProgressCallback; } }

        public void DoFileProgressCallBack(TaskSummary fileSummary)
        {
            FileProgressCallback.PostCallback(fileSummary);
        }

        public void DoManifestProgressCallBack(ManifestSummary ManifestSummary)
        {
            ManifestProgressCallback.PostCallback(ManifestSummary);
        }


        /// <summary>
        /// Writes into Log, so a derived class must open Log first, and it dereferences Manifest,
        /// which must already be set.
        /// </summary>
        public void LogProgramInfo()
        {
            Log.LogDateTime(true);
            Log.WriteMessage("Publisher", ApplicationConstant.ApplicationTitle, true);
            Log.WriteMessage("Initiated By", this.Manifest.Version, true);
            Log.WriteMessage("Manifest Revision", this.Manifest.Revision.ToString(), true);
            Log.WriteMessage("Manifest Location", ApplicationParameters.ManifestPath, true);
            Log.WriteLineBreak(true);
        }


        /// <summary>
        /// Removal pass over records flagged for DocumentRemove; records whose markers are missing
        /// or whose deletion throws count as Skipped, not Failed, and progress is posted after
        /// every record.
        /// </summary>
        protected void RemoveProcessedFiles()
        {
            string fileStatusMessage = "Cleaning up confirmed files";
            ProcessKind process = ProcessKind.DocumentRemove;
            List<ManifestRecord> candidates = CandidateList(process);
            ProcessSummary summary = SummaryRecord(process);
            summary.Label = "Removed Documents";

            // With no candidates the pass writes nothing to the log and adds no summary to
            // Summary.Summaries.
            if (candidates.Count == 0)
            {
                return;
            }


            LogStartOfProcess(summary);
            summary.Initialize(candidates.Count);


            foreach (ManifestRecord record in candidates)
            {
                string warningMessage = "";

                // Only a successful removal sets IsFileRemoved; a skipped record keeps its files
                // and its flag.
                if (TryRemoveConfirmedFile(record, out warningMessage))
                {
                    record.IsFileRemoved = true;
                    summary.Increment(ProcessOutcome.Processed);
                    WriteRemoveSucceededLog(record, "Removed");

                }
                else
                {
                    summary.Increment(ProcessOutcome.Skipped);
                    WriteRemoveSkipLog(record, warningMessage);
                }

                // Update file progress
                UpdateUploadProcess(ProcessKind.DocumentRemove, TaskStatus.Processing, fileStatusMessage, summary);

            }

            // File progress done
            LogProcessSummary(summary);
            Summary.Summaries.Add(summary);
        }


        /// <summary>
        /// Removes the confirmed file.
        /// </summary>
        /// <param name="record">The <see cref="ManifestRecord"/></param>
        /// <param name="warningMessage">If there is a reason why this file should not be deleted, provide a warning message</param>
        /// <remarks>
        /// If there is no reason not to delete the file, return true and do not provide a warning Message.
        /// If not all required response files are present, return false and provide a warning message as to why.
        /// </remarks>
        public bool TryRemoveConfirmedFile(ManifestRecord record, out string warningMessage)
        {
            warningMessage = "";


            List<string> requiredFiles = new List<string>();


            // Both flags need both markers and one flag needs its own. With neither flag the list
            // stays empty and the document is deleted without any check.
            if (record.IsEmailRequired && record.IsHeroRequired)
            {
                requiredFiles.Add(ApplicationParameters.EmailCompleteFilePrefix);
                requiredFiles.Add(ApplicationParameters.HeroCompleteFilePrefix);
            }
            else if (record.IsHeroRequired)
            {
                requiredFiles.Add(ApplicationParameters.HeroCompleteFilePrefix);
            }
            else if (record.IsEmailRequired)
            {
                requiredFiles.Add(ApplicationParameters.EmailCompleteFilePrefix);
            }

            // Stops at the first missing marker and names its path; for a record needing email and
            // Hero with only the Hero marker present, the email marker path is reported and
            // nothing is deleted.
            foreach (string prefix in requiredFiles)
            {
                string prefixFilepath = record.GetExtensionFilePath(prefix);
                bool exists = File.Exists(prefixFilepath);
                if (exists == false)
                {
                    warningMessage = "File not fully processed (" + record.GetExtensionFilePath(prefix) + ")";
                    return false;
                }
            }

            // Can we delete the file?
            try
            {
                // The document is deleted before its markers, so a document that cannot be
                // deleted keeps them and a later pass tries it again.
                File.Delete(record.FilePath);
                // If a marker deletion throws after the document is gone, the method still returns
                // false with the exception message, so the caller counts the record as Skipped.
                foreach (string prefix in requiredFiles)
                {
                    string prefixFilepath = record.GetExtensionFilePath(prefix);
                    File.Delete(prefixFilepath);
                }

                return true;
            }
            catch (Exception e)
            {
                warningMessage = e.Message;
                return false;
            }
        }



        /// <summary>
        /// Opens a pass block in the log with the label, time and candidate count;
        /// LogProcessSummary closes the pass with a matching block.
        /// </summary>
        public void LogStartOfProcess(ProcessSummary summary)
        {


            //Log an extra linebreak for unclosed div and h3 tags
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " start", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteLineBreak(true);
        }


        public void LogProcessSummary(ProcessSummary summary)
        {
            //Log an extra linebreak for unclosed div and h3 tags
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " summary", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteMessage("Processed", summary.Count(ProcessOutcome.Processed).ToString(), true);
            Log.WriteMessage("Failed", summary.Count(ProcessOutcome.Failed).ToString(), true);
            Log.WriteMessage("Skipped", summary.Count(ProcessOutcome.Skipped).ToString(), true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Unlike the skip and failed entries below, every call here passes false as the second
        /// argument.
        /// </summary>
        public void WriteRemoveSucceededLog(ManifestRecord record, string action)
        {
            Log.WriteHeader(RemoveHeader, false);
            Log.LogDateTime(false);
            Log.WriteMessage("File", record.PhysicalFileName, false);
            Log.WriteMessage("Status", "Confirmed", false);
            Log.WriteMessage("Action", action, false);
            Log.WriteLineBreak(false);
        }
        public void WriteRemoveFailedLog(ManifestRecord record, string message)
        {
            Log.WriteHeader(RemoveHeader, true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.PhysicalFileName, true);
            Log.WriteMessage("Status", message, true);
            Log.WriteLineBreak(false);
        }
        public void WriteRemoveSkipLog(ManifestRecord record, string message)
        {
            Log.WriteHeader(RemoveHeader, true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.PhysicalFileName, true);
            Log.WriteMessage("Status", message, true);
            Log.WriteLineBreak(false);
        }
    }


}
