/*
 * Turns the text of an HTTP response into a status code plus a token, a waiting time or an error
 * message. TryParse clears earlier results through ResetData, reads the whole stream as UTF-8,
 * splits it on '|' and fills the properties according to the status named in the first field.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace PM7.Core {
    public class HeroSessionResponse : Object {
        private const char _Seperator = '|';
        private const Int32 _DefaultWaitingTime = 15;

        private ConnectionCase _TokenPassFailCode;
        private string _ErrorMessage;
        private string _RawData;
        private Int32 _WaitingTime;
        private string _Token;
        public ConnectionCase TokenPassFailCode {
            get { return _TokenPassFailCode; }
            set { _TokenPassFailCode = value; }
        }
        public string ErrorMessage {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }
        public string RawData {
            get { return _RawData; }
            set { _RawData = value; }
        }
        /// <summary>
        /// Empty fields are dropped before the last one is taken, so "FAIL|1|2|Bad login|" gives
        /// "Bad login"; an empty RawData gives an empty string.
        /// </summary>
        public string ShortRawData {
            get {
                if (!string.IsNullOrEmpty(RawData)) {
                    var list = RawData.Split(new char[] { _Seperator }, StringSplitOptions.RemoveEmptyEntries);
                    return (list.LastOrDefault() ?? "").Trim();
                } else
                    return "";
            }
        }
        public Int32 WaitingTime {
            get { return _WaitingTime; }
            set { _WaitingTime = value; }
        }
        public string Token {
            get { return _Token; }
            set { _Token = value; }
        }

        /// <summary>
        /// Parsing the result stream from upload
        /// </summary>
        /// <param name="stream">Stream from http response</param>

        public bool TryParse(Stream stream) {
            ConnectionCase caseResponse;
            // Set before parsing so every early false return keeps this message; the PASS and
            // Waiting cases clear it, and the default case replaces it.
            ErrorMessage = "Invalid response from server.";
            ResetData();

            try {
                StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                RawData = sr.ReadToEnd();
                if (string.IsNullOrEmpty(RawData)) {
                    return false;
                }
                var raws = RawData.Split(new char[] { _Seperator });
                // At least four fields are required even though PASS and Waiting read only fields
                // 0 and 2, so "PASS|x|abc" fails while "PASS|x|abc|" gives Token "abc".
                if (raws.Length < 4) {
                    return false;
                }
                // The status name is matched case-sensitively against ConnectionCase; an unknown
                // name ends the parse with the default message.
                if (!Enum.TryParse<ConnectionCase>(raws[0].Trim(), out caseResponse)) {
                    return false;
                }

                TokenPassFailCode = caseResponse;
                switch (TokenPassFailCode) {
                    case ConnectionCase.PASS:
                        Token = raws[2].Trim();
                        ErrorMessage = "";
                        break;

                    case ConnectionCase.Waiting:
                        int timeout = 0;
                        // A non-numeric field leaves WaitingTime at the 0 set by ResetData, and
                        // the call still returns true.
                        if (int.TryParse(raws[2].Trim(), out timeout)) {
                            WaitingTime = timeout;
                        }
                        ErrorMessage = "";
                        break;

                    // Any other recognised status still returns true, with the server's text from
                    // field 3 as ErrorMessage.
                    default:
                        ErrorMessage = raws[3].Trim();
                        break;
                }
            } catch (Exception ex) {
                ErrorMessage = ex.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// ErrorMessage is left untouched here; TryParse sets it itself just before calling this.
        /// </summary>
        public void ResetData() {
            Token = "";
            RawData = "";
            WaitingTime = 0;
            TokenPassFailCode = ConnectionCase.EmptyResponse;
        }
    }
}
