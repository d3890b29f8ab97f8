/*
 * Formats log entries for the Hero web service and its FTP upload step on top of the base log
 * helper. Summary and connection methods write server URLs together with local and UTC times.
 * Exception entries go through WriteExpection, which looks into a WebException's HTTP response for
 * its headers, status and body. Per-file outcomes start with WriteFileTokenConnectionResult for
 * HeroManager.FileAuthorizeURL and then add the file token and an upload URL built from
 * UploadProcess.UploadUrlBase. The FTP error entry combines the retry attempt, the FTP response
 * when one exists, and the exception details.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;

namespace PublishingManager5
{
    public class HeroLog : BaseLogHelper
    {

        public void WriteHeroServerSummary(string heroUserName,string userAuthorizeURL,string fileAuthorizeURL,string uploadUrlBase)
        {
            WriteLineBreak(true);
            WriteHeader("Hero Settings", true);
            WriteMessage("Process User Name", heroUserName, true);
            WriteMessage("Process Request URL", userAuthorizeURL, true);
            WriteMessage("File Request URL", fileAuthorizeURL, true);
            WriteMessage("File Transfer URL", uploadUrlBase, true);
            WriteLineBreak(true);
        }

        /// <summary>
        /// errorMessage defaults to the empty string, and the Error line is written only when it is
        /// not empty. The server response line is written whatever it holds.
        /// </summary>
        public void WriteUserTokenConnectionResult(string UserAuthorizeURL, string responseFromServer, string errorMessage="")
        {
            WriteLineBreak(true);
            WriteHeader("User Token Request",true);
            WriteMessage("Server URL", UserAuthorizeURL, true);
            WriteMessage("Server Response", responseFromServer, true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat), true);
            if (errorMessage != "")
            {
                WriteMessage("Error", errorMessage, true);
            }
            WriteLineBreak(true);
        }

        public void WriteWebConnectionError(string UserAuthorizeURL,Exception exception)
        {
            WriteLineBreak(true);
            WriteHeader("Web Connection Error", true);
            WriteMessage("Server URL", UserAuthorizeURL, true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat), true);
            WriteMessage("Error Type", "Connection Error", true);
            WriteMessage("Error", exception.Message, true);
            WriteExpection(exception);
            WriteLineBreak(true);
        }

        /// <summary>
        /// The addressing and time lines go through WriteErrorMessage and the rest through
        /// WriteMessage. ftpWebResponse may be null; WriteFTPResponse then adds nothing, and only
        /// the exception details follow.
        /// </summary>
        public void WriteFTPConnectionError(string uploadURL, string fileId, FtpWebResponse ftpWebResponse,Exception exception,string attempt)
        {
            WriteHeader("Hero upload", true);
            WriteUploadRetryMessage(attempt);
            WriteErrorMessage("FTP Server URL", uploadURL);
            WriteErrorMessage("FTP Token Request", fileId);
            WriteErrorMessage("Time", System.DateTime.Now.ToString(DateTimeFormat));
            WriteErrorMessage("UTC Time", System.DateTime.UtcNow.ToString(DateTimeFormat));
            WriteMessage("Error Type", "Connection Error", true);
            WriteFTPResponse(ftpWebResponse);
            WriteExpection(exception);
        }

        /// <summary>
        /// The exception type, message and stack trace are written for every exception. For a
        /// WebException that carries an HttpWebResponse, the response headers, protocol, HTTP
        /// status and body are written as well. The WebException's own Status, such as
        /// ProtocolError or Timeout, comes after them under the same "Status Code" label, so both
        /// can appear in one entry.
        /// </summary>
        private void WriteExpection(Exception exception)
        {
            WriteMessage("Exception Type", exception.GetType().ToString(),true);
            if (exception is WebException)
            {
                var ex = exception as WebException;
                if (ex.Response != null)
                {
                    var resp = ex.Response as HttpWebResponse;
                    if (resp != null)
                    {
                        WriteMessage("Response Header", resp.Headers.ToString(), true);
                        WriteMessage("Protocol", resp.ProtocolVersion.ToString(), true);
                        WriteMessage("Status Code", resp.StatusCode.ToString(), true);
                        WriteMessage("Status Description", resp.StatusDescription.ToString(), true);

                        using StreamReader sr = new StreamReader(resp.GetResponseStream(),Encoding.UTF8);
                        // The body is decoded as UTF-8. The using declaration above disposes the
                        // reader when the inner block ends.
                        var data = sr.ReadToEnd();
                        WriteMessage("Server Response",data,true);
                    }
                }
                WriteMessage("Status Code", ex.Status.ToString(), true);
             
            }
            WriteMessage("Error", exception.Message, true);
            WriteMessage("Stack Trace", exception.StackTrace, true);
            // The entry ends with a blank line written through LogTool rather than WriteLineBreak.
            LogTool.WriteMessage("", true);
        }

        private void WriteFTPResponse(FtpWebResponse ftpWebResponse)
        {
            if (ftpWebResponse != null)
            {
                WriteMessage("Response Header", ftpWebResponse.Headers.ToString().Trim(), true);
                WriteMessage("Banner Message", ftpWebResponse.BannerMessage, true);
                WriteMessage("Welcome Message", ftpWebResponse.WelcomeMessage, true);
                WriteMessage("Status Code", ftpWebResponse.StatusCode.ToString(), true);
                WriteMessage("Status Description", ftpWebResponse.StatusDescription, true);
            }
        }

        /// <summary>
        /// Writes the same HTTP fields as WriteExpection, without the exception part, and closes
        /// with a line break. A null response writes nothing.
        /// </summary>
        private void WriteWebResponse(HttpWebResponse webResponse)
        {
            if (webResponse != null)
            {
                    WriteMessage("Response Header", webResponse.Headers.ToString(), true);
                    WriteMessage("Protocol", webResponse.ProtocolVersion.ToString(), true);
                    WriteMessage("Status Code", webResponse.StatusCode.ToString(), true);
                    WriteMessage("Status Description", webResponse.StatusDescription, true);

                    StreamReader sr = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8);
                    var data = sr.ReadToEnd();
                    WriteMessage("Server Response", data, true);
                    WriteLineBreak(true);
            }
        }

        public void FTPSucceeded(string url, string message)
        {
             WriteMessage("Server URL", url, false);
            
             WriteLineBreak(false);
        }

        public override void WriteSucceededFile(UploadRecord record , string message)
        {
            WriteFileTokenConnectionResult(HeroManager.FileAuthorizeURL, record, record.ServerMessage, false, "");
            WriteMessage("File Token", record.UploadServerAuthorization,false);
            WriteMessage("Upload URL", UploadProcess.UploadUrlBase + "//" + record.UploadServerAuthorization, false);
            WriteMessage("FTP", message, false);
            WriteLineBreak(false);
        }

        public override void WriteSkippedFile(UploadRecord record, string message)
        {
            WriteFileTokenConnectionResult(HeroManager.FileAuthorizeURL, record, record.ServerMessage, false, "");
            WriteMessage("Skipped", message, false);
        }

        /// <summary>
        /// Failures pass true to WriteFileTokenConnectionResult, unlike success and skip entries.
        /// The token and URL lines appear only when a token was issued, that is when
        /// UploadServerAuthorization is non-empty.
        /// </summary>
        public override void WriteFailedFile(UploadRecord record, string message)
        {
            WriteFileTokenConnectionResult(HeroManager.FileAuthorizeURL, record, record.ServerMessage, true, "");
            if (!string.IsNullOrEmpty(record.UploadServerAuthorization))
            {
                WriteMessage("File Token", record.UploadServerAuthorization, false);
                WriteMessage("Upload URL", UploadProcess.UploadUrlBase + "//" + record.UploadServerAuthorization, false);
            }
            WriteMessage("Error", message, true);
            WriteLineBreak(true);
        }

        /// <summary>
        /// The header and message lines pass true, but the closing line break passes false.
        /// </summary>
        public void WriteFailedEOT(string message)
        {
            WriteHeader("Unable to create End of Tranmission file",true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("Failed", message, true);
            WriteLineBreak(false);
        }


        /// <summary>
        /// The attempt is written exactly as the caller formatted it.
        /// </summary>
        public  void WriteUploadRetryMessage(string attempt)
        {
             WriteMessage("Connection Retry", attempt,true);
        }
    }
}
