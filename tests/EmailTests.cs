/*
 * Runs the email task end to end and checks its results. Each test writes a manifest of Email
 * records into a temporary folder and points the SMTP settings at a netDumbster server on the
 * loopback address. It then builds the upload view model, runs its Email task and checks three
 * things: what the server received, which XEML marker files exist beside the documents, and what
 * the email full log says. Start must come first, because it saves the settings and reads the
 * manifest. Tests that change SetupManager.Settings after Start rely on Run reading the settings
 * when it sends.
 */
using System;
using System.IO;
using System.Linq;
using netDumbster.smtp;
using PM7.Core;
using PublishingManager6;
using Xunit;

namespace PublishingManager.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// Starts the program on a manifest of the given records, with the SMTP settings naming
        /// the test's server on this machine, SSL and authorization off.
        /// </summary>
        static UploadViewModel Start(TestFolder folder, int port, params string[] records)
        {
            // The revision 4 header and the Email Run plan line come before the given records, so
            // they are read as revision 4 rows and the email task is planned to run.
            folder.Start("manifest=" + folder.Manifest(new[] { "#Revision|4", "#Email|Run" }.Concat(records).ToArray()));
            var settings = SetupManager.Settings;
            settings.SMTPServer = "127.0.0.1";
            settings.Port = port;
            settings.EnableSSL = false;
            settings.SMTPAuthorization = false;
            settings.EmailAddress = "pm@mail.example";
            settings.Subject = "Your statement";
            settings.Body = "Please find it attached.";
            settings.CCMode = "CC to additional recipients";
            settings.AdditionalRecipients = "cc@mail.example";
            settings.ReplyTo = "";
            settings.EmailBatch = 10;
            settings.SaveToFile("");
            var upload = new UploadViewModel();
            // The manifest's ErrorMessage is the assertion message, so a manifest that fails to
            // read shows its reason in the test output.
            Assert.True(upload.Manifest.TryReadManifest(), upload.Manifest.ErrorMessage);
            return upload;
        }

        /// <summary>An SMTP server on a free port of this machine.</summary>
        static SimpleSmtpServer Smtp()
        {
            // Each test gets its own server on the loopback address and a random port; the tests
            // read that port back through server.Configuration.Port.
            return Configuration.Configure().WithAddress(System.Net.IPAddress.Loopback).WithRandomPort().Build();
        }

        static string Log(TestFolder folder)
        {
            // Single() fails the test if the run wrote no email full log or more than one; the
            // pattern matches whatever comes before " Email Full Log.txt".
            return File.ReadAllText(Directory.GetFiles(folder.File("Log"), "* Email Full Log.txt").Single());
        }

        static string[] Addresses(System.Collections.Generic.IEnumerable<EmailAddress> addresses)
        {
            // Sorting makes the comparison independent of the order in which the server lists the
            // recipients.
            return addresses.Select(a => a.Address).OrderBy(a => a).ToArray();
        }

        [Fact]
        public void EmailDocumentsAreSentWithTheirAttachmentsMarkedAndPausedByBatch()
        {
            using (var folder = new TestFolder())
            using (var server = Smtp())
            {
                // One record separates its addresses with a comma and the other with a semicolon;
                // both are expected to split into two recipients.
                var upload = Start(folder, server.Configuration.Port,
                    folder.Document("Email", "a@mail.example, b@mail.example", "c.pdf"),
                    folder.Document("Email", "x@mail.example;y@mail.example", "d.pdf"));
                // With a batch of one message and a one-second pause, the run pauses after each
                // batch and the log records this as EMAIL PAUSED.
                SetupManager.Settings.EmailBatch = 1;
                SetupManager.Settings.PausedSeconds = 1;

                upload.Email.Run();

                Assert.Equal(2, server.ReceivedEmailCount);
                // The two messages are found by attachment name, not by arrival order.
                var first = server.ReceivedEmail.Single(m => m.Data.Contains("name=c.pdf"));
                Assert.Equal(new[] { "a@mail.example", "b@mail.example" }, Addresses(first.ToAddresses));
                Assert.Equal("cc@mail.example", first.Headers["Cc"]);
                Assert.Equal("Your statement", first.Headers["Subject"]);
                // The attachment appears base64-encoded in the raw message, so the expected
                // document text is encoded the same way before it is searched for.
                Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Content of c.pdf")), first.Data);
                var second = server.ReceivedEmail.Single(m => m.Data.Contains("name=d.pdf"));
                Assert.Equal(new[] { "x@mail.example", "y@mail.example" }, Addresses(second.ToAddresses));
                // An XEML.<name>.TXT file beside each document marks it as sent.
                Assert.True(File.Exists(folder.File("XEML.c.pdf.TXT")));
                Assert.True(File.Exists(folder.File("XEML.d.pdf.TXT")));
                Assert.Contains("EMAIL PAUSED", Log(folder));
                Assert.True(upload.Email.IsProcessComplete());
            }
        }

        [Fact]
        public void SentRecordIsSkippedAndInvalidAddressFails()
        {
            using (var folder = new TestFolder())
            using (var server = Smtp())
            {
                // An empty XEML marker that exists before the run makes c.pdf count as sent
                // already, so it is skipped rather than sent.
                folder.Write("XEML.c.pdf.TXT", "");
                var upload = Start(folder, server.Configuration.Port,
                    folder.Document("Email", "a@mail.example", "c.pdf"),
                    folder.Document("Email", "not-an-address", "d.pdf"));

                upload.Email.Run();

                Assert.Equal(0, server.ReceivedEmailCount);
                Assert.False(File.Exists(folder.File("XEML.d.pdf.TXT")));
                string log = Log(folder);
                Assert.Contains("email sent already", log);
                // The log text is matched exactly as the program writes it; an address without a
                // valid form is reported with this message and counted as failed.
                Assert.Contains("email adddress is empty", log);
                // Summary lines right-align their label to 25 characters and follow it with ": "
                // and the count, e.g. "Skipped" gets 18 leading spaces.
                Assert.Contains("Skipped".PadLeft(25) + ": 1", log);
                Assert.Contains("Failed".PadLeft(25) + ": 1", log);
            }
        }

        [Fact]
        public void MessageTheServerRefusesFailsWithTheReason()
        {
            using (var folder = new TestFolder())
            {
                // Nothing is started on this free port, so the connection fails; the run still
                // completes, logs the failure and writes no marker.
                int port = PMWServer.PMWServer.FreePort();
                var upload = Start(folder, port, folder.Document("Email", "a@mail.example", "c.pdf"));

                upload.Email.Run();

                Assert.False(File.Exists(folder.File("XEML.c.pdf.TXT")));
                Assert.Contains("Failure sending mail", Log(folder));
                Assert.True(upload.Email.IsProcessComplete());
            }
        }

        [Fact]
        public void SendOnlyModeReplacesTheRecipientsAndReplyToIsSet()
        {
            using (var folder = new TestFolder())
            using (var server = Smtp())
            {
                var upload = Start(folder, server.Configuration.Port, folder.Document("Email", "a@mail.example", "c.pdf"));
                // In send-only mode the record's own address is replaced by the additional
                // recipients and no Cc header is sent.
                SetupManager.Settings.CCMode = "Send only to additional recipients";
                SetupManager.Settings.ReplyMode = "Reply to email";
                SetupManager.Settings.ReplyTo = "office@mail.example";
                // With an empty subject, the subject becomes the document name without its
                // extension, so "c.pdf" gives "c".
                SetupManager.Settings.Subject = "";

                upload.Email.Run();

                var message = server.ReceivedEmail.Single();
                Assert.Equal(new[] { "cc@mail.example" }, Addresses(message.ToAddresses));
                Assert.Null(message.Headers["Cc"]);
                Assert.Contains("office@mail.example", message.Headers["Reply-To"]);
                Assert.Equal("c", message.Headers["Subject"]);
            }
        }

        [Fact]
        public void QuotaWindowIsKeptAndWhatIsLeftIsSaved()
        {
            using (var folder = new TestFolder())
            using (var server = Smtp())
            {
                var upload = Start(folder, server.Configuration.Port,
                    folder.Document("Email", "a@mail.example", "c.pdf"), folder.Document("Email", "b@mail.example", "d.pdf"));
                // The quota is 5 with none remaining and the window ends in 2 seconds, so the run
                // must wait for the window to end. The new window gives 5 sends; two messages
                // leave 3, and the new end time is saved more than 30 minutes ahead.
                SetupManager.Settings.EmailQuota = 5;
                SetupManager.Settings.RemaingQutoa = 0;
                SetupManager.Settings.EmailQuotaExprireationDateTime = DateTime.Now.AddSeconds(2);
                DateTime start = DateTime.Now;

                upload.Email.Run();

                // 1.5 seconds rather than 2 leaves room for timing slack while still proving the
                // run waited.
                Assert.True(DateTime.Now - start >= TimeSpan.FromSeconds(1.5));
                Assert.Equal(2, server.ReceivedEmailCount);
                Assert.Equal(3, SetupManager.SetupHelper.Load<int, DefaultSettings>(DefaultSettings.RemaingQutoa));
                Assert.True(SetupManager.SetupHelper.Load<DateTime, DefaultSettings>(DefaultSettings.EmailQuotaExprireationDateTime) > DateTime.Now.AddMinutes(30));
            }
        }
    }
}
