/*
 * Uploads the files of the manifest's PMW candidates to a document server over HTTP and records
 * each outcome in a shared process summary and in the log. Run takes the candidate list and
 * summary for its process kind and stops early when there are no candidates or when the username
 * or token setting is empty. Otherwise it hands each record in turn to UploadFileHttpWebRequest.
 * That method returns 1 only after a completed upload, and Run creates a confirmation only for
 * those records. IsRunning is set true at the start and reset before each of Run's returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PM7.ViewModel;
using PM7.Core;
using System.IO;

using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using PublishingManager6;

namespace PM7.Service
{
    public class PMWService : BaseManager
    {
        /// <summary>
        /// Shown and logged both when there is nothing to upload and when the upload loop finishes.
        /// </summary>
        private const String PWM_COMPLETE_MESSAGE = "Transfer to PWM Server Complete";

        private String _Tester = "tester@mail.example";
        private String _TestToken = "YOUR_PMW_TOKEN";
        
        /// <summary>
        /// Base address for uploads, read from the stored settings with a built-in default when
        /// none is saved; each upload appends its query parameters to it.
        /// </summary>
        private String _DocumentURL = SetupManager.SetupHelper.Load<String, DefaultSettings>(DefaultSettings.PMWDocumentURL, "https://api.connect.mypmw.com/documents/raw");

        /// <summary>
        /// Selects which manifest candidates and which summary record Run works on.
        /// </summary>
        private ProcessKind _Kind = ProcessKind.DocumentUploadPMW;
        
        public PMWService()
        {
             ServiceKind = ServiceKinds.PMW;

             TaskSummary.Caption = "PMW Detail";
 
             Image = "pmw.png"; //assign an image to this service
        }

        public override void Run()
        {
            TaskSummary.LogPath = Log.GetFullLogPath();

            this.IsRunning = true;

            UpdateMessage("Uploaing files to PMW");

            List<ManifestRecord> candidateList = this.Manifest.CandidateList(_Kind);

            ProcessSummary summary = Manifest.SummaryRecord(_Kind);
           
            // The summary is attached to the task summary before any early return, so even an
            // empty or rejected run shows an entry.
            TaskSummary.Summaries.Add(summary);

            // An empty list ends the run before LogStartOfProcess, so no start header is written
            // in that case.
            if (candidateList.Count == 0)
            {
                Log.WriteStatus(PWM_COMPLETE_MESSAGE, false);
                Log.WriteMessage("Message", "No candidate exists", false);               

                UpdateMessage(PWM_COMPLETE_MESSAGE);

                IsRunning = false;

                return;
            }
    
            // The start header is written before the parameter checks, so a run missing its
            // username or token still logs its candidate count and a closing summary.
            LogStartOfProcess(summary);

            String statusMessage;

            //Check parms
            if (String.IsNullOrEmpty(ApplicationParameters.PMWUserName))
            {
                statusMessage = "Unable to upload to PMW. Username is required";
                UpdateMessage(statusMessage);

                Log.WriteMessage("Error", statusMessage,false);

                LogProcessSummary(summary);

                IsRunning = false;

                return;
            }

            if (String.IsNullOrEmpty(ApplicationParameters.PMWToken))
            {
                statusMessage = "Unable to upload to PMW.PMW token is required";
                UpdateMessage(statusMessage);

                Log.WriteMessage("Error", statusMessage,false);

                LogProcessSummary(summary);

                IsRunning = false;

                return;
            }

            int index;

            foreach (ManifestRecord record in candidateList)
            {
                // One-based position for the progress text; for example, the third of five records
                // shows "Uploading files (3/5)".
                index = candidateList.IndexOf(record) + 1;

                UpdateMessage("Uploading files (" + index + "/" + candidateList.Count + ")");
                UpdateProcessed(index, candidateList.Count);

                int webStatus = UploadFileHttpWebRequest(record, summary);
                if (webStatus == 1)
                {
                    CreateConfirmFile(record,ProcessKind.DocumentUploadPMW);
                }

            }

                LogProcessSummary(summary);

                UpdateMessage(PWM_COMPLETE_MESSAGE);

                IsRunning = false;
            

        }

        /// <summary>
        /// Posts the record's file as a multipart form part named "pdf" through HttpClient,
        /// blocking on each asynchronous call; a missing file returns at once, and a non-success
        /// status logs the response body before returning.
        /// </summary>
        public void UploadFilePMW(ManifestRecord record, ProcessSummary summary)
        {
            if (!File.Exists(record.FilePath))
            {
                return;
            }

            //strip { and }
            string tagSerialCode = record.TagSerialCode.Trim(new char[] { '{', '}' });

            string formattedCurrentTime = DateTime.Now.ToString("yyyy-MM-dd");

            String params1 = "objectType=" + record.FileType.ToLower()
                           + "&sourceObjectID=" + tagSerialCode
                           + "&sourceID=15" + "&date=" + formattedCurrentTime;

            String url = _DocumentURL + "?email=" + _Tester + "&token=" + _TestToken;
            String fileType = record.FileType.ToLower();


            url = url + "&name=OWNER.PK.15.Monthly Owner Statement--PUB-DT20131110.pdf"
            + "&objectType=" + fileType;   

            url += "&ObjectID=15";
            url += "&objectSourceID=6847C944-29D7-493C-B4A8-D2135C6F7D2D";

            using (var backupClient = new HttpClient())
            {
                backupClient.DefaultRequestHeaders.Add("User-Agent", "Miravel");
                using (var form = new MultipartFormDataContent())
                {

                    var rawData = this.ReadFile(record.FilePath);

                    var fileContent = new ByteArrayContent(rawData);

                    fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(@"application/pdf");

                    form.Add(fileContent, "pdf", "OWNER.PK.15.Monthly Owner Statement--PUB-DT20131110.pdf");

  
                    HttpResponseMessage message = backupClient.PostAsync(url, form).Result;

                    if (!message.IsSuccessStatusCode)
                    {
                        Stream errorResponse = message.Content.ReadAsStreamAsync().Result;
                        string responseMessage = ReadStream(errorResponse); //get detail

                        Log.WriteMessage("Error", responseMessage, false);

                        return;
                    }

                    Stream serverResponse = message.Content.ReadAsStreamAsync().Result;
                    string serverResponseMessage = ReadStream(serverResponse);
                }
            }
        }

        /// <summary>
        /// Uploads one record's file and reports the outcome: 0 when the file is missing, is
        /// already marked as uploaded for this process kind, or the request fails with a
        /// WebException; 1 after the server has answered. Each of these paths increments exactly
        /// one outcome in the summary, Skipped or Processed.
        /// </summary>
        private int UploadFileHttpWebRequest(ManifestRecord record, ProcessSummary summary)
        {
            Log.WriteHeader("PMW Uploading", false);
            Log.LogDateTime(true);

            UpdateMessage("Uploading " + record.FileName + " (" + summary.Processed + "/" + summary.Total + ")");

            if (!File.Exists(record.FilePath))
            {
                Log.WriteMessage("Skipped", "File does not exist " + record.FilePath, false);
                Log.WriteLineBreak(false);

                summary.Increment(ProcessOutcome.Skipped);

                return 0;
            }

            // Checked after the existence test, so a missing file is reported as missing even if
            // it was uploaded before.
            if (record.ProcessFileExists(ProcessKind.DocumentUploadPMW))
            {
                Log.WriteMessage("Skipped", "File aleady uploaded " + record.FilePath, false);
                Log.WriteLineBreak(false);

                summary.Increment(ProcessOutcome.Skipped);

                return 0;
            }

            // Each value is escaped, so spaces, '&' or '#' in it stay inside its own parameter.
            String token = Uri.EscapeDataString(ApplicationParameters.PMWToken);
            String url = _DocumentURL + "?email=" + Uri.EscapeDataString(ApplicationParameters.PMWUserName) + "&token=" + token;

            // Only whitespace is trimmed here; any braces in the tag serial code stay in the
            // escaped value.
            String tagSerialCode = record.TagSerialCode.Trim();

            String fileType = record.FileType.ToLower();

            url = url + "&name=" + Uri.EscapeDataString(record.FileName) + "&objectType=" + Uri.EscapeDataString(fileType);

            url = url + "&objectSourceID=" + Uri.EscapeDataString(tagSerialCode);

            // The whole file is read before the request so ContentLength can be set to its exact
            // size; this read sits outside the try block, so only WebException failures are
            // counted as skipped.
            byte[] fileBytes = File.ReadAllBytes(record.FilePath);

            // Masks the token in its escaped form, which is how it appears in the URL; for
            // example, a token "a b" is in the URL as "a%20b", and the log shows "&token=****".
            Log.WriteMessage("Server URL", url.Replace("&token=" + token, "&token=****"), false);

            try
            {

                // The body is the file's bytes alone, not a multipart form, and is sent with a
                // fixed PDF content type whatever the record's file type.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.UserAgent = "Miravel";
                request.Method = "POST";
                request.ContentLength = fileBytes.Length;
                request.ContentType = @"application/pdf";


                using Stream requestStream = request.GetRequestStream();

                requestStream.Write(fileBytes, 0, fileBytes.Length);

                // The request stream has to be closed before GetResponse so the body is complete;
                // the using declaration alone would only dispose it at the end of the try block.
                requestStream.Close();
                using HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                using StreamReader sr = new StreamReader(response.GetResponseStream());
                string returnvalue = sr.ReadToEnd();


                // GetResponse throws WebException for error statuses, so the code logged here is
                // normally a success code.
                int statusCode = (int)response.StatusCode;


                Log.WriteMessage("Status Code", statusCode.ToString(), false);
                Log.WriteMessage("Server Response", returnvalue, false);


                Log.WriteLineBreak(false);

                sr.Close();

                summary.Increment(ProcessOutcome.Processed);
            }

            catch (WebException exception)
            {
                string responseMessage;

                // Without a response, for example after a connection or name-resolution failure,
                // only the exception text is logged; otherwise the server's error body is read for
                // detail.
                if (exception.Response == null)
                {
                    responseMessage = exception.Message;
                }
                else
                {
                    using WebResponse errorResponse = exception.Response;
                    using StreamReader sr = new StreamReader(errorResponse.GetResponseStream());
                    responseMessage = sr.ReadToEnd(); //get detail
                }

                Log.WriteMessage("Error", responseMessage, false);
                Log.WriteLineBreak(false);

                summary.Increment(ProcessOutcome.Skipped);

                return 0;
            }

            return 1;
        }

        private string ReadStream(Stream rawData)
        {
            StreamReader sr = new StreamReader(rawData, System.Text.Encoding.UTF8);
            
            //the contents of the message
            String response = sr.ReadToEnd();

            return response;
        }


        /// <summary>
        /// Reads the whole file into a buffer sized from the stream length. Read may return fewer
        /// bytes than asked, so the loop continues at offset sum until it returns 0; for example, a
        /// 10-byte file read as 6 and then 4 bytes ends with sum at 10.
        /// </summary>
        public byte[] ReadFile(string filePath)
        {
            byte[] buffer;
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

            try
            {
                int length = (int)fileStream.Length;  // get file length
                buffer = new byte[length];            // create buffer
                int count;                            // actual number of bytes read
                int sum = 0;                          // total number of bytes read

                // read until Read method returns 0 (end of the stream has been reached)
                while ((count = fileStream.Read(buffer, sum, length - sum)) > 0)
                    sum += count;  // sum is a buffer offset for next reading
            }

            finally
            {
                fileStream.Close();
            }

            return buffer;
        }


        /// <summary>
        /// Writes the run header: the username in plain text, the token as "****" when set or empty
        /// when not, and the candidate total taken from the summary.
        /// </summary>
        public void LogStartOfProcess(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);

            Log.WriteHeader(summary.Label + " start", true);
            Log.LogDateTime(true);

            Log.WriteMessage("Username", ApplicationParameters.PMWUserName, false);
            Log.WriteMessage("Token", String.IsNullOrEmpty(ApplicationParameters.PMWToken) ? "" : "****", false);

            Log.WriteMessage("Candidates", summary.Total.ToString(), true);

            Log.WriteLineBreak(true);
        }
    }
}
