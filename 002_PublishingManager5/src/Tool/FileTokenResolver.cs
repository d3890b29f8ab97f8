/*
 * Parses the pipe-delimited text a server returns for an upload authorization request. TryParse
 * reads the whole stream into RawData and maps its leading numeric field onto a FileTokenCase. On
 * success it stores the token in FileToken, and any failure text goes back through the out
 * parameter. HasError and ShortRawData are worked out on each read from ErrorMessage and RawData.
 * HeroLog is created on first read if none was assigned.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace PublishingManager5.Tool
{
    /// <summary>
    /// Allows for reading the server
    /// response for an authorization token.
    /// </summary>
    public class FileTokenResolver
    {
        private const char ParseSplitter = '|';

        HeroLog _HeroLog;
        public FileTokenCase FileTokenCode { get; set; }
        public HeroLog HeroLog
        {
            get
            {
                if (_HeroLog == null)
                {
                    _HeroLog = new HeroLog();
                }
                return _HeroLog;
            }
            set { _HeroLog = value; }
        }
        string _ErrorMessage = "";
        public string FileToken { get; set; }
        /// <summary>
        /// TryParse reports through its out parameter and never writes ErrorMessage, so HasError
        /// stays false unless ErrorMessage is assigned elsewhere.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    return false;
                }
                return true;
            }
        }
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }

        /// <summary>
        /// Returns the trimmed text after the last colon; for RawData "Error: denied" this gives
        /// "denied", and with no colon it gives the whole text trimmed.
        /// </summary>
        public string ShortRawData
        {
            get
            {
                if (!string.IsNullOrEmpty(RawData))
                {
                    var splitted = RawData.Split(new string[] {":"}, StringSplitOptions.RemoveEmptyEntries);
                    return splitted.LastOrDefault().Trim();
                }
                return "";
            }
        }
        public string ServerMessage { get; set; }
        public string RawData { get; set; }
        public bool TryParse(Stream rawData, out string errorMessage)
        {
            errorMessage = "";
            var code = 0;
            try
            {
                FileTokenCase tokenCase;
                StreamReader reader = new StreamReader(rawData, Encoding.UTF8);
                
                // The whole response is kept in RawData before any check, so even rejected
                // responses stay available through RawData and ShortRawData.
                RawData = reader.ReadToEnd();

                if (string.IsNullOrEmpty(RawData))
                {
                    errorMessage = "Empty response from server";
                    FileTokenCode = FileTokenCase.EmptyResponse;
                    return false;
                }
                var fields = RawData.Split(ParseSplitter);
                // Four fields are the minimum because the switch below reads up to fields[3];
                // "c|a|tok|msg" splits into exactly four.
                if (fields.Length < 4)
                {
                    errorMessage = "The server response is not in correct format." + RawData;
                    FileTokenCode = FileTokenCase.JunkResponse;
                    return false;
                }
                // code is forced to int because of enum type
                if (!int.TryParse(fields[0].Trim(), out code))
                {
                    // This path returns false without setting FileTokenCode, so it keeps whatever
                    // value it had before.
                    errorMessage = "Cannnot resolve upload authorization token - the server's response contains non-numeric data or response is empty";
                    return false;
                }
                if (!Enum.TryParse<FileTokenCase>(code.ToString(), out tokenCase))
                {
                    errorMessage = "The server response is not in correct format." + RawData;
                    FileTokenCode = FileTokenCase.JunkResponse;
                    return false;
                }
                FileTokenCode = tokenCase;

                switch (FileTokenCode)
                {
                    case FileTokenCase.PASS:
                        FileToken = fields[2].Trim();
                        return true;
                    // ReceivedAndProcessed counts as success but returns the server text in
                    // errorMessage and sets no FileToken.
                    case FileTokenCase.ReceivedAndProcessed:
                        errorMessage = fields[3].Trim();
                        return true;
                    default:
                        errorMessage = fields[3].Trim();
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a stream read failure, becomes a false result carrying
                // the exception message.
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
