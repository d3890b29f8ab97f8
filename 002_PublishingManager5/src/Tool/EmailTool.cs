/*
 * Email helpers: splitting an address list, checking an address's form with a regular expression,
 * and probing an SMTP server over a raw TCP socket. The probe resolves the host name and connects
 * to the first address returned. It expects a 220 greeting, sends HELO with the local host name
 * and expects a 250 reply. The using block closes the socket on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using PM7.Tools;

namespace PublishingManager5.Tool
{
    public class EmailTool
    {
        public static List<string> ParseEmailList(string text)
        {
            // Null or empty text gives an empty list.
            List<string> lst = new List<string>();
            if (string.IsNullOrEmpty(text))
            {
                return lst;
            }
            char[] delimit = new char[]{',',';'};
            lst = text.Split(delimit, StringSplitOptions.RemoveEmptyEntries).ToList();
            StringTool.ListTrimAll(lst);
            return lst;
        }

        /// <summary>
        /// The match ignores case. The local part is either quoted, or starts and ends with a
        /// letter or digit and never has two dots in a row. The domain is either a bracketed
        /// dotted-number literal or dot-separated labels ending in a 2 to 17 character label. A
        /// regex exception gives false.
        /// </summary>
        public static bool IsValidEmail(string strIn)
        {
            if (string.IsNullOrEmpty(strIn)) return false;

            try
            {
                return Regex.IsMatch(strIn, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                    @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$", RegexOptions.IgnoreCase);
            }
            catch (Exception)
            {
              return false;
            }
         }
        
        /// <summary>
        /// DNS and connect exceptions are not caught and reach the caller. Only an unexpected reply
        /// code returns false.
        /// </summary>
        public static bool TestEmailServerConnection(string smtpServerAddress, int port)
        {
            IPHostEntry ipHostInfo = Dns.GetHostEntry(smtpServerAddress);
            IPEndPoint remoteEndPoint = new IPEndPoint(ipHostInfo.AddressList[0], port);
            using (Socket socket = new Socket(remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.Connect(remoteEndPoint);
                if (!CheckResponse(socket, 220))
                {
                    return false ;
                }
                // Send HELO and Receive No.250
                SendData(socket, string.Format("HELO {0}\r\n", System.Net.Dns.GetHostName()));
                if (!CheckResponse(socket, 250))
                {
                    return false;
                }
            }
             return true;
        }

        static void SendData(Socket socket, string data)
        {
            // Commands are sent as ASCII, and the caller supplies the CRLF terminator.
            byte[] dataArray = Encoding.ASCII.GetBytes(data);
            socket.Send(dataArray, 0, dataArray.Length, SocketFlags.None);
        }

        /// <summary>
        /// Waits in 100 ms steps until data arrives, and fails when the server closes the
        /// connection or sends nothing for 30 seconds. Only the first three characters are parsed
        /// as the reply code. Anything beyond 1024 bytes is not read.
        /// </summary>
        static bool CheckResponse(Socket socket, int expectedCode)
        {
            int waited = 0;
            while (socket.Available == 0)
            {
                // A closed connection reads as ready with nothing to read.
                if (++waited > 300 || (socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0))
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            Byte[] responseArray = new Byte[1024];
            // Receives up to 1024 bytes, or fewer if fewer are waiting. The whole buffer is
            // decoded, so the code must be the first three characters: "220 ready" gives 220.
            socket.Receive(responseArray, 0, Math.Min(socket.Available, responseArray.Length), SocketFlags.None);
            string responseData = Encoding.ASCII.GetString(responseArray);
            int responseCode = Convert.ToInt32(responseData.Substring(0, 3));
            if (responseCode == expectedCode)
            {
                return true;
            }
          return false;
        }
    }
}
