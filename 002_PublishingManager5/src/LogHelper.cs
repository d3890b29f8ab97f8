/*
 * Writes run-level entries: a header describing the program build and the loaded manifest, a
 * status line, and start and summary blocks built from a SummaryReport. Every line passes true,
 * and every block ends with a line break. Each block carries the local time, and all but the
 * status block also carry UTC.
 */
using System;

namespace PublishingManager5
{
    public class LogHelper : BaseLogHelper
    {
       
        public void WriteLogHeader(ManifestManager manifestManager,int heroNumber,int emailNumber)
        {
            // The version text is a fixed string in this code.
            WriteMessage("Program Version", "Publishing Manager 5 2015.4 Build 9", true);
            WriteMessage("Launched From", manifestManager.Version, true);
            WriteMessage("Manifest Revision", manifestManager.Revision.ToString(), true);
            WriteMessage("Manifest", manifestManager.FilePath, true);
            WriteMessage("Hero Candidates", heroNumber.ToString(), true);
            WriteMessage("Email Candidates", emailNumber.ToString(), true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat), true);
            WriteLineBreak(true);
        }

        public void WriteStatus(string status)
        {
            WriteHeader(status,true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat),true);
            WriteLineBreak(true);
        }

        public  void WriteStartProcess(SummaryReport summary)
        {
            WriteLineBreak(true);
            WriteHeader(summary.Label + " start",true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat), true);
            WriteMessage("Candidates", summary.TotalNumber.ToString(), true);
            WriteLineBreak(true);
        }

        /// <summary>
        /// Succeeded, Error and Skipped are printed as stored, without checking that they add up to
        /// Candidates.
        /// </summary>
        public  void LogTaskSummary(SummaryReport summary)
        {
            WriteLineBreak(true);
            WriteHeader(summary.Label + " summary", true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat), true);
            WriteMessage("Candidates", summary.TotalNumber.ToString(), true);
            WriteMessage("Succeeded", summary.SucceededNumber.ToString(), true);
            WriteMessage("Error", summary.ErrorNumber.ToString(), true);
            WriteMessage("Skipped", summary.SkipNumber.ToString(), true);
            WriteLineBreak(true);
        }
    }
}
