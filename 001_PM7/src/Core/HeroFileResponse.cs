/*
 * Reads a server reply stream as UTF-8 text and turns it into a status code plus an upload token
 * or a message. The reply is split on '|', with the first field read as a number and mapped to
 * FileTokenCase. A PASS reply takes its token from the third field; every other code takes its
 * message from the fourth. TryParse returns true only for PASS and ReceivedAndProcessed. It
 * reports failures through ErrorMessage and FileTokenCode instead of throwing.
 */
using System;
using System.Linq;
using System.Text;

namespace PM7.Core
{
    public class HeroFileResponse
    {
        private const char ParseSplitter = '|';
        public string ErrorMessage { get; set; }
        public FileTokenCase FileTokenCode { get; set; }
        public string FileToken { get; set; }
        public string RawData { get; set; }
        /// <summary>
        /// Returns the trimmed text after the last colon, with empty pieces dropped, so "Error:
        /// bad" gives "bad" and "a:" gives "a".
        /// </summary>
        public string ShortRawData
        {
            get
            {
                if (!String.IsNullOrEmpty(RawData))
                {
                    var parts = RawData.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    return (parts.LastOrDefault() ?? "").Trim();
                }
                return "";
            }
        }

        public bool TryParse(System.IO.Stream rawData)
        {
            int fileTokenCase = 0;
            try
            {
                var reader = new System.IO.StreamReader(rawData, Encoding.UTF8);
                RawData = reader.ReadToEnd();
                
                if (String.IsNullOrEmpty(RawData))
                {
                    ErrorMessage = "Empty response from server";
                    FileTokenCode = FileTokenCase.EmptyResponse;
                    return false;
                }
                var tokens = RawData.Split(ParseSplitter);
                // Four fields are needed so that tokens[2] and tokens[3] below are always in
                // range.
                if (tokens.Length < 4)
                {
                    ErrorMessage = "The server response is not in correct format." + RawData;
                    FileTokenCode = FileTokenCase.JunkResponse;
                    return false;
                }

                // A non-numeric first field sets only ErrorMessage and leaves FileTokenCode at its
                // previous value.
                if (!int.TryParse(tokens[0].Trim(), out fileTokenCase))
                {
                    ErrorMessage = "Cannnot resolve upload authorization token - the server's response contains non-numeric data or response is empty. ";
                    return false;
                }
                FileTokenCase fileTokenCaseEnum;
                if (!Enum.TryParse(fileTokenCase.ToString(), out fileTokenCaseEnum))
                {
                    ErrorMessage = "The server response is not in correct format." + RawData;
                    FileTokenCode = FileTokenCase.JunkResponse;
                    return false;
                }
                FileTokenCode = fileTokenCaseEnum;
                switch (FileTokenCode)
                {
                    case FileTokenCase.PASS:
                        FileToken = tokens[2].Trim();
                        return true;
                    // Counts as success, but the fourth field goes into ErrorMessage, so callers
                    // may find text there even when true is returned.
                    case FileTokenCase.ReceivedAndProcessed:
                        ErrorMessage = tokens[3].Trim();
                        return true;
                    default:
                        ErrorMessage = tokens[3].Trim();
                        return false;
                }
            }
            catch(Exception ex)
            {
                // Any exception from reading the stream lands here, and FileTokenCode is left at
                // whatever was set before it.
                ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
