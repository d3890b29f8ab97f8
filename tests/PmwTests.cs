/*
 * Tests the PMW task against the in-process PMWServer that Program.cs also runs from the command
 * line. Each test builds a server for a fixed user and token, and Run starts it. Run also starts
 * the program with pmwuser and pmwtoken arguments, points PMWDocumentURL at the server's
 * /documents/raw address and runs the PMW task. The tests check the files the server saved, the
 * XPMW markers, the PMW log and what Cleanup removes afterwards.
 */
using System.IO;
using System.Linq;
using PM7.Core;
using PublishingManager6;
using Xunit;

namespace PublishingManager.Tests
{
    public class PmwTests
    {
        /// <summary>
        /// Starts the PMW stand-in for user u@mail.example with token tok, writes a manifest of the
        /// given records, starts the program on it and points the PMW address at the stand-in.
        /// </summary>
        static UploadViewModel Run(TestFolder folder, PMWServer.PMWServer server, string user, string token, params string[] records)
        {
            // Run starts the server itself, so Server only constructs it and each server is
            // started once.
            server.Start();
            string manifest = folder.Manifest(new[] { "#Revision|4", "#PMW|Run" }.Concat(records).ToArray());
            folder.Start("manifest=" + manifest, "pmwuser=" + user, "pmwtoken=" + token);
            // The address is set after Start and before the view model is built, so the task posts
            // to this server.
            SetupManager.SetupHelper.SetValue(DefaultSettings.PMWDocumentURL, server.BaseAddress + "/documents/raw");
            var upload = new UploadViewModel();
            Assert.True(upload.Manifest.TryReadManifest(), upload.Manifest.ErrorMessage);
            upload.PMW.Run();
            return upload;
        }

        static PMWServer.PMWServer Server(TestFolder folder, string token = "tok")
        {
            return new PMWServer.PMWServer(PMWServer.PMWServer.FreePort(), folder.File("pmw"), "u@mail.example", token);
        }

        static string Log(TestFolder folder)
        {
            return File.ReadAllText(Directory.GetFiles(folder.File("Log"), "* PMW Full Log.txt").Single());
        }

        [Fact]
        public void PmwDocumentsAreUploadedMarkedAndThenRemoved()
        {
            // The token holds +, / and =, and one file name holds &, # and spaces; the saved
            // copies show both arrive intact.
            using (var folder = new TestFolder())
            using (var server = Server(folder, "t0k+/=="))
            {
                var upload = Run(folder, server, "u@mail.example", "t0k+/==",
                    folder.Document("PMW", "", "d1.pdf"), folder.Document("PMW", "", "d2.pdf"), folder.Document("Hero", "", "h.pdf"),
                    folder.Document("PMW", "", "Rent & Fees #2.pdf"));

                Assert.Equal("Content of d1.pdf", File.ReadAllText(folder.File("pmw/d1.pdf")));
                Assert.Equal("Content of Rent & Fees #2.pdf", File.ReadAllText(folder.File("pmw/Rent & Fees #2.pdf")));
                Assert.Equal("Content of d2.pdf", File.ReadAllText(folder.File("pmw/d2.pdf")));
                // The Hero record in the same manifest is not sent to PMW and is left in place by
                // the cleanup.
                Assert.False(File.Exists(folder.File("pmw/h.pdf")));
                Assert.True(File.Exists(folder.File("XPMW.d1.pdf.TXT")));
                Assert.Contains("Document d2.pdf uploaded", Log(folder));
                Assert.True(upload.PMW.IsProcessComplete());

                // Cleanup removes the uploaded documents together with their XPMW markers.
                upload.Manifest.Cleanup.Run();

                Assert.False(File.Exists(folder.File("d1.pdf")));
                Assert.False(File.Exists(folder.File("XPMW.d1.pdf.TXT")));
                Assert.True(File.Exists(folder.File("h.pdf")));
            }
        }

        [Theory]
        [InlineData("", "tok", "Username is required")]
        [InlineData("u@mail.example", "", "token is required")]
        public void MissingUserOrTokenEndsTheTaskWithItsMessage(string user, string token, string message)
        {
            using (var folder = new TestFolder())
            using (var server = Server(folder))
            {
                var upload = Run(folder, server, user, token, folder.Document("PMW", "", "d1.pdf"));

                Assert.Contains(message, upload.PMW.Message);
                Assert.True(upload.PMW.IsProcessComplete());
                Assert.False(File.Exists(folder.File("pmw/d1.pdf")));
            }
        }

        [Fact]
        public void RefusedDocumentStaysUnmarkedWithTheServersMessageInTheLog()
        {
            using (var folder = new TestFolder())
            using (var server = Server(folder))
            {
                // A wrong token makes the server refuse the document; its reason goes to the log
                // and no marker is written.
                Run(folder, server, "u@mail.example", "wrong", folder.Document("PMW", "", "d1.pdf"));

                Assert.False(File.Exists(folder.File("XPMW.d1.pdf.TXT")));
                Assert.Contains("The e-mail or token is not valid.", Log(folder));
            }
        }

        [Fact]
        public void MarkedDocumentIsNotUploadedAgainAndUnmarkedOneIsNotRemoved()
        {
            using (var folder = new TestFolder())
            using (var server = Server(folder))
            {
                // An existing marker makes d1.pdf count as uploaded already. The wrong token makes
                // d2.pdf fail, so the cleanup removes only the marked d1.pdf.
                folder.Write("XPMW.d1.pdf.TXT", "");
                var upload = Run(folder, server, "u@mail.example", "wrong",
                    folder.Document("PMW", "", "d1.pdf"), folder.Document("PMW", "", "d2.pdf"));

                Assert.Contains("File aleady uploaded", Log(folder));
                upload.Manifest.Cleanup.Run();

                Assert.False(File.Exists(folder.File("d1.pdf")));
                Assert.True(File.Exists(folder.File("d2.pdf")));
            }
        }
    }
}
