/*
 * Turns a server reply into a connection outcome. TryParse reads the whole stream as UTF-8 text,
 * splits it on '|', maps the first field to a ConnectionCase, and fills Token, WaitingTime or
 * ErrorMessage, keeping the raw text and a timestamp. Each call starts from ResetData, so values
 * from an earlier reply never carry over into the next one. Callers read the outcome from the
 * public properties after TryParse returns. HasError only shows whether a message was set, and a
 * waiting reply also sets one.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace PublishingManager5.Tool
{
    /// <summary>
    /// Can be used to resolve the reply from the server.
    /// Will return a success when a token is extracted from the reply
    /// </summary>
    public class ConnectionTokenResolver
    {
        private const int _DefaultWaitingTime = 15;

        /// <summary>
        /// Check if the connection is success or fail,determine by tokenpasssfailcode
        /// </summary>
        ///<example>response:[StatusCode|AuthToken|ConnectionCount|DBProcessName|CheckSum]
        ///Another one is sth like this:
        ///=>WAIT|7|Only 1 connection allowed per DB</example>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool TryParse(Stream stream)
        {
            // Clearing first means WaitingTime stays 0 and Token stays empty whenever the reply
            // does not supply them.
            this.ResetData();
            this.CurrntTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            try
            {
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                string resultLine = reader.ReadToEnd();
            this.RawData = resultLine;
            if (string.IsNullOrEmpty(resultLine))
            {
                this.ErrorMessage = "Empty response from server";
                                return false;
            }
            string[] fields = resultLine.Split('|');
            // At least four fields are required because the branches below index up to fields[3].
            // For example, "PASS|x|abc|done" splits into four fields and gives Token "abc".
            if (fields.Length < 4)
            {
                this.ErrorMessage = "The server response is not in correct format.";
                return false;
            }
                    ConnectionCase localTokenPassFailCode;
                    // The trimmed first field is matched against ConnectionCase, and a status that
                    // does not parse gets the same format message as a short reply.
                    if (!Enum.TryParse<ConnectionCase>(fields[0].Trim(), out localTokenPassFailCode))
                    {
                        this.ErrorMessage = "The server response is not in correct format.";
                        return false;
                    }
                    this.TokenPassFailCode = localTokenPassFailCode;
            switch (TokenPassFailCode)
            {
                case ConnectionCase.PASS:
                    this.Token = fields[2].Trim();
                    break;
                // A waiting reply still returns true. Its fourth field goes to ErrorMessage, so
                // HasError becomes true, and a numeric third field such as "7" becomes
                // WaitingTime; a non-numeric one leaves the 0 set by ResetData.
                case ConnectionCase.Waiting:
                    this.ErrorMessage = fields[3].Trim();
                            int waitingTime = 0;
                            if (Int32.TryParse(fields[2].Trim(), out waitingTime))
                            {
                                this.WaitingTime = waitingTime;
                            }
                    break;
                // Any other status returns false with the fourth field as the reason.
                default: //failed or Empty data.
                    this.ErrorMessage = fields[3].Trim();
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading or parsing becomes a false result carrying its
                // message instead of propagating to the caller.
                this.ErrorMessage = ex.Message;
                
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts as EmptyResponse, the same value ResetData restores.
        /// </summary>
        private ConnectionCase _TokenPassFailCode = ConnectionCase.EmptyResponse;
        public ConnectionCase TokenPassFailCode
        {
            get { return _TokenPassFailCode; }
            set { _TokenPassFailCode = value; }
        }
        private HeroLog _HeroLog;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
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
        }
        /// <summary>
        /// Reset all the data to empty
        /// </summary>
        public void ResetData()
        {
            this.Token = "";
            this.RawData = "";
            this.CurrntTime = "";
            this.WaitingTime = 0;
            this.TokenPassFailCode = ConnectionCase.EmptyResponse;
            this.ErrorMessage = "";
        }

        public string CurrntTime { get; set; } //datatime
        /// <summary>
        /// The raw response returned by the server
        /// </summary>
        public string RawData { get; set; }

        private ErrorType _ErrorType = ErrorType.ServerError;
        public ErrorType ErrorType
        {
            get
            {

                return _ErrorType;
            }
            set
            {
                _ErrorType = value;
            }
        }


        
        /// <summary>
        /// Waiting time when status==Waitng
        /// </summary>
        public int WaitingTime { get; set; }

        /// <summary>
        /// preferably to be secure object
        /// </summary>
        public string Token { get; set; } //only upon pass status.

        /// <summary>
        /// True whenever ErrorMessage is non-empty, which covers failed replies, exceptions and
        /// waiting replies alike.
        /// </summary>
        public bool HasError
        {
            get
            {
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    return false;
                }
                else return true;
            }
        }
        private string _ErrorMessage = "";
        public string ErrorMessage
        {
            get {
                return _ErrorMessage;
            } set {
                _ErrorMessage = value;
            } 
        }
    }
}
