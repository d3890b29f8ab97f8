/*
 * Performs the network calls to the Hero server. One is an HTTP form POST that hands its response
 * stream back to the caller; the other is an FTP upload of a local file using the stored
 * credential. The POST keeps its request and response in fields, so CloseWebConnection can release
 * them after the caller has read the stream; one instance therefore tracks one POST at a time.
 * Neither call throws on failure: each returns false and writes the details through the HeroLog
 * created on first use.
 */
using System;
using System.IO;
using System.Text;
using System.Net;

namespace PublishingManager5
{
  public class HeroServerManager
  {
      private HeroLog _HeroLog;

      public NetworkCredential FTPNetwokCredential { get; set; }
      /// <summary>
      /// Created on first access and then reused, so every entry from this instance goes through
      /// one HeroLog.
      /// </summary>
      public HeroLog HeroLog
      {
          get { 
              if (_HeroLog == null)
              {
                  _HeroLog = new HeroLog();
              }
              return _HeroLog; 
          }
      }

      public bool ConfirmProcess { get;  set ;}

      HttpWebRequest _WebRequest = null;
      HttpWebResponse _WebResponse = null;

      /// <summary>
      /// Sends inputData as a UTF-8 form body with a two-minute timeout (120000 ms). On success
      /// ResponseStream is left open, and the caller should call CloseWebConnection once it has
      /// read it. On any exception, errorMessage takes the exception's message, the error is
      /// logged, and ResponseStream keeps its previous value.
      /// </summary>
      public virtual bool TryConnectWebServer(string url, string inputData, ref Stream ResponseStream, out string errorMessage)
      {
          errorMessage = "";
          try
          {
              _WebRequest = (HttpWebRequest)WebRequest.Create(url);
              
              _WebRequest.Timeout = 120000;
              _WebRequest.Method = "POST";

              //Convert data string to byte array
              byte[] inputBytes = Encoding.UTF8.GetBytes(inputData);

              //Set the content type of the data being posted.
              _WebRequest.ContentType = "application/x-www-form-urlencoded";
              //Set the content length of the string being posted.
              _WebRequest.ContentLength = inputBytes.Length;

              // The body has to be fully written and the stream closed before GetResponse sends
              // the request.
              Stream RequestStream = _WebRequest.GetRequestStream();
              RequestStream.Write(inputBytes, 0, inputBytes.Length);
              RequestStream.Close();

              _WebResponse = (HttpWebResponse)_WebRequest.GetResponse();
              ResponseStream = _WebResponse.GetResponseStream();
              return true;
          }
          catch (Exception exception)
          {
              errorMessage = exception.Message;
              this.HeroLog.WriteWebConnectionError(url, exception);
              return false;
          }
      }

      /// <summary>
      /// Every exception is swallowed here, including the NullReferenceException raised when no
      /// POST has been made yet.
      /// </summary>
      public void CloseWebConnection()
      {
          try
          {
              _WebRequest.Abort();
              _WebResponse.Close();
          }
          catch (Exception)
          {
          }
      }

      /// <summary>
      /// Streams the file to the FTP URL in passive mode with no proxy and returns true only after
      /// the server's reply has been received. On failure the request is aborted, the error is
      /// logged with the attempt text, and false is returned. ftpResponse is still null at that
      /// point if GetResponse never returned.
      /// </summary>
      public virtual bool TryFTPFile(string Url, string filePath, string fileId, string attempt)
      {
          FtpWebResponse ftpResponse = null;
          FtpWebRequest ftpRequest = null;

          try
          {

              // Buffer for the Input/Output Stream
              int bufferLength = 4096;
              // The file is read into this 4096-byte buffer, and each read is written out until
              // Read returns 0 at end of file.
              byte[] buffer = new byte[bufferLength];
              int readBytes = 0;

              // get Inputstream (file to upload)
              FileInfo fi = new FileInfo(filePath);
              using FileStream fs = fi.OpenRead();

              // Create FTPRequest
              ftpRequest = (FtpWebRequest)WebRequest.Create(Url);

              ftpRequest.Credentials = FTPNetwokCredential;
              ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;
              ftpRequest.UsePassive = true;
              ftpRequest.Proxy = null;
              // KeepAlive follows the KeepFTPConnection setting.
              ftpRequest.KeepAlive = SetupManager.Settings.KeepFTPConnection;
              using Stream requestStream = ftpRequest.GetRequestStream();

              // copy inputstream to ftp outputstrem
              do
              {
                  readBytes = fs.Read(buffer, 0, bufferLength);
                  if (readBytes > 0)
                  {
                      requestStream.Write(buffer, 0, readBytes);
                  }
              } while (readBytes > 0);

              // cleanup
              requestStream.Close();
              fs.Close();
                
              // This waits for the server's final reply to the upload. An error reply throws a
              // WebException and ends up in the catch block.
              ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
          
              ftpResponse.Close();       
              ftpRequest.Abort();
              return true;
          }
          catch (Exception exception)
          {
              if (ftpRequest != null)
              {
                  ftpRequest.Abort();
              }
              this.HeroLog.WriteFTPConnectionError(Url, fileId, ftpResponse, exception, attempt);
               
           }
          return false;
      }
  
  }
}
