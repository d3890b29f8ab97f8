/*
 * Tests the Hero task against a HeroServer on free local ports. Each test serves from a subfolder
 * of its temporary folder and writes a manifest with a Hero destination. It starts the program
 * with a user id and password, points the three Hero URL settings at the server and runs the Hero
 * task synchronously. It then inspects the files the server received, the marker files and the
 * Hero and Cleanup logs. The last test instead feeds raw answers to the response parsers and
 * drives OpenSession against a server whose answers are junk and one that is always busy.
 */
using System.IO;
using System.Linq;
using System.Text;
using PM7.Core;
using PublishingManager6;
using Selnorix;
using Xunit;

namespace PublishingManager.Tests
{
    public class HeroTests
    {
        static HeroServer.HeroServer Server(TestFolder folder, string password = "secret")
        {
            // Two free ports are taken separately, and received files land in the folder's hero
            // subfolder, which Received reads.
            var server = new HeroServer.HeroServer(HeroServer.HeroServer.FreePort(), HeroServer.HeroServer.FreePort(), folder.File("hero"), "bob", password);
            server.Start();
            return server;
        }

        /// <summary>
        /// Starts the program on a manifest of the given records with the Hero addresses pointing
        /// at the stand-in, and runs the Hero task as the upload screen does.
        /// </summary>
        static UploadViewModel Run(TestFolder folder, HeroServer.HeroServer server, string password, params string[] records)
        {
            // The password goes both to the server and, as "pw=", to the program; when the two
            // differ, the login fails.
            folder.Start("manifest=" + folder.Manifest(new[] { "#Revision|4", "#Destination|Hero" }.Concat(records).ToArray()),
                "id=bob", "pw=" + password);
            // The three addresses are set after Start and before the view model is built, so the
            // manifest read and the Hero run use this server.
            SetupManager.SetupHelper.SetValue(DefaultSettings.UserAuthorizeURL, server.TokenRequestUrl);
            SetupManager.SetupHelper.SetValue(DefaultSettings.FileAuthorizeURL, server.UploadRequestUrl);
            SetupManager.SetupHelper.SetValue(DefaultSettings.UploadUrlBase, server.FtpUploadBase);
            var upload = new UploadViewModel();
            Assert.True(upload.Manifest.TryReadManifest(), upload.Manifest.ErrorMessage);
            upload.Hero.Run();
            return upload;
        }

        static string Log(TestFolder folder, string name)
        {
            return File.ReadAllText(Directory.GetFiles(folder.File("Log"), "* " + name + " Full Log.txt").Single());
        }

        static string[] Received(HeroServer.HeroServer server)
        {
            // Contents rather than file names are compared, because each test document's text
            // names its file.
            return Directory.GetFiles(server.UploadFolder).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void HeroUploadsConfirmsMarksAndRemovesTheDocuments()
        {
            using (var folder = new TestFolder())
            using (var server = Server(folder, "se&cr+t="))
            {
                // The server answers the first request with "Waiting" and no wait time; the run
                // has to retry and carry on.
                server.BusyRequests = 1;
                server.BusyMinutes = 0;
                var upload = Run(folder, server, "se&cr+t=",
                    folder.Document("Hero", "", "System.Users.txt"), folder.Document("Hero", "", "a.pdf"), folder.Document("Hero", "", "b.pdf"));

                string[] received = Received(server);
                Assert.Contains("Content of System.Users.txt", received);
                Assert.Contains("Content of a.pdf", received);
                Assert.Contains("Content of b.pdf", received);
                // One received file carries a pipe-separated line naming a.pdf, so confirmation
                // data is sent as well as the documents.
                Assert.Contains(received, text => text.Contains("|Statement|{SC-7}|a.pdf|"));
                // The System.eot.txt file appears in the folder once the upload has finished.
                Assert.True(File.Exists(folder.File("System.eot.txt")));
                // After a successful run, a.pdf is removed and the cleanup deletes its XHRO marker
                // (listed in the Cleanup log), and b.pdf's marker is gone too. System.Users.txt
                // stays.
                Assert.False(File.Exists(folder.File("a.pdf")));
                Assert.False(File.Exists(folder.File("XHRO.b.pdf.TXT")));
                Assert.True(File.Exists(folder.File("System.Users.txt")));
                Assert.Contains("XHRO.a.pdf.TXT", Log(folder, "Cleanup"));
                Assert.Contains(server.FtpUploadBase, Log(folder, "Hero"));
                Assert.True(upload.Hero.IsProcessComplete());
                Assert.Equal(ParallelProcessState.Completed.ToString(), upload.Hero.TaskStatus);
            }
        }

        [Fact]
        public void WrongPasswordStopsWithTheServersMessageAndUploadsNothing()
        {
            using (var folder = new TestFolder())
            using (var server = Server(folder))
            {
                var upload = Run(folder, server, "wrong", folder.Document("Hero", "", "a.pdf"));

                Assert.Empty(Received(server));
                Assert.True(File.Exists(folder.File("a.pdf")));
                // The server's own reason goes to the Hero log, while the task's Message is a
                // fixed text.
                Assert.Contains("The user name or password is wrong", Log(folder, "Hero"));
                Assert.Equal("Unable connect to Hero Server", upload.Hero.Message);
            }
        }

        [Fact]
        public void FileTheServerAlreadyHasIsMarkedWithoutUploadingAgain()
        {
            using (var folder = new TestFolder())
            using (var server = Server(folder))
            {
                // The record line is kept and used again. The first run removes a.pdf, so Document
                // writes it again before the second run.
                string record = folder.Document("Hero", "", "a.pdf");
                Run(folder, server, "secret", record);
                folder.Document("Hero", "", "a.pdf");

                Run(folder, server, "secret", record);

                // The server already holds a.pdf and answers "Received and processed", so there is
                // one copy only, and the second run still marks and removes the file.
                Assert.Single(Received(server), "Content of a.pdf");
                Assert.False(File.Exists(folder.File("a.pdf")));
                Assert.Contains("Received and processed", Log(folder, "Hero"));
            }
        }

        static MemoryStream Answer(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void ShortOrJunkAnswersAreNotTakenAndTheSessionRequestEnds()
        {
            var session = new HeroSessionResponse();
            // A three-field session answer counts as empty. A four-field answer that is not PASS
            // or FAIL is refused. A four-field FAIL is parsed and yields its fourth field as the
            // error message.
            Assert.False(session.TryParse(Answer("PASS|x|token")));
            Assert.Equal(ConnectionCase.EmptyResponse, session.TokenPassFailCode);
            Assert.False(session.TryParse(Answer("<html>|busy|page|</html>")));
            Assert.True(session.TryParse(Answer("FAIL|x||Locked out")));
            Assert.Equal("Locked out", session.ErrorMessage);

            var file = new HeroFileResponse();
            // File answers are refused when empty (EmptyResponse) or when their code is unknown
            // (99 gives JunkResponse). A code-2 answer is refused but keeps its fourth field as
            // the error message.
            Assert.False(file.TryParse(Answer("")));
            Assert.Equal(FileTokenCase.EmptyResponse, file.FileTokenCode);
            Assert.False(file.TryParse(Answer("99|x")));
            Assert.Equal(FileTokenCase.JunkResponse, file.FileTokenCode);
            Assert.False(file.TryParse(Answer("2|x||Invalid session token")));
            Assert.Equal("Invalid session token", file.ErrorMessage);

            // A server whose every answer is junk: the session request gives up after its tries.
            using (var folder = new TestFolder())
            using (var junk = new PMWServer.PMWServer(PMWServer.PMWServer.FreePort(), folder.File("junk"), "e", "t"))
            {
                junk.Start();
                folder.Start("manifest=" + folder.Manifest("#Revision|4", "#Destination|Hero", folder.Document("Hero", "", "a.pdf")), "id=bob", "pw=secret");
                // The session request goes to the PMWServer document address, whose answers are
                // not in the form the session parser takes.
                SetupManager.SetupHelper.SetValue(DefaultSettings.UserAuthorizeURL, junk.BaseAddress + "/documents/raw?email=e&token=t&name=n");
                var manifest = new PublishingManager6.Manifest();
                Assert.True(manifest.TryReadManifest());
                var process = new HeroProcess { Manifest = manifest };
                process.Log.Open(ApplicationParameters.LogPath, "Junk");

                Assert.False(process.HeroManager.OpenSession(process));
                Assert.Equal(99, process.HeroManager.HTTPConnectionRetry);

                // A server that answers "Waiting" with no wait, again and again: each answer is a try.
                using (var busy = Server(folder))
                {
                    // A server that always answers "Waiting" with no wait makes each answer count
                    // as a try. OpenSession therefore returns false, and the 60-second limit turns
                    // an endless loop into a test failure instead of a hang.
                    busy.BusyRequests = int.MaxValue;
                    busy.BusyMinutes = 0;
                    SetupManager.SetupHelper.SetValue(DefaultSettings.UserAuthorizeURL, busy.TokenRequestUrl);
                    process = new HeroProcess { Manifest = manifest };
                    process.Log.Open(ApplicationParameters.LogPath, "Busy");
                    var opening = System.Threading.Tasks.Task.Run(() => process.HeroManager.OpenSession(process));
                    Assert.True(opening.Wait(60000));
                    Assert.False(opening.Result);
                }
            }
        }
    }
}
