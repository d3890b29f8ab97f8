/*
 * Tests the reading of the manifest. Read writes the given lines to a manifest file, starts the
 * program on it with a user id and password, and requires TryReadManifest to succeed. The tests
 * check header values, which records are kept, the candidate list for each process kind and the
 * run plan. They also cover revision 0 defaults, errors that name their line, records skipped by
 * the plan, marker file paths and the backup copy made while reading.
 */
using System.IO;
using System.Linq;
using PM7.Core;
using PublishingManager6;
using Xunit;
using Manifest = PublishingManager6.Manifest;

namespace PublishingManager.Tests
{
    public class ManifestTests
    {
        static Manifest Read(TestFolder folder, params string[] lines)
        {
            string path = folder.Manifest(lines);
            folder.Start("manifest=" + path, "id=bob", "pw=secret");
            var manifest = new Manifest();
            Assert.True(manifest.TryReadManifest(), manifest.ErrorMessage);
            return manifest;
        }

        static string[] Names(System.Collections.Generic.IEnumerable<ManifestRecord> records)
        {
            return records.Select(r => r.FileName).ToArray();
        }

        [Fact]
        public void Revision4ManifestGivesRecordsKindsCandidatesAndPlan()
        {
            using (var folder = new TestFolder())
            {
                // The expected names show that the Ignore record is left out and that the record
                // after the blank line is not read.
                var manifest = Read(folder, "#Revision|4", "#Version|Launcher 9-2", "#Protocol|1", "#Destination|Hero",
                    "#Email|Run", "#PMW|Run",
                    folder.Document("Hero", "", "System.Users.txt"),
                    folder.Document("Hero", "", "a.pdf"),
                    folder.Document("Hero", "", "b.pdf"),
                    folder.Document("Email", "x@mail.example; y@mail.example", "c.pdf"),
                    folder.Document("PMW", "", "d.pdf"),
                    folder.Document("Ignore", "", "e.pdf"),
                    "",
                    folder.Document("Hero", "", "after-blank.pdf"));

                Assert.Equal(4, manifest.Revision);
                Assert.Equal("Launcher 9-2", manifest.Version);
                Assert.Equal(1, manifest.Protocol);
                Assert.Equal(new[] { "System.Users.txt", "a.pdf", "b.pdf", "c.pdf", "d.pdf" }, Names(manifest.ManifestRecords));
                // FilePath is the document's full path in the test folder; index 1 is a.pdf
                // because the system file comes first.
                Assert.Equal(folder.File("a.pdf"), manifest.ManifestRecords[1].FilePath);
                Assert.Equal(UploadTaskAction.Run, manifest.UploadTaskDefinition[UploadAction.Hero]);
                Assert.Equal(UploadTaskAction.Run, manifest.UploadTaskDefinition[UploadAction.Email]);
                Assert.Equal(UploadTaskAction.Run, manifest.UploadTaskDefinition[UploadAction.PMW]);

                var process = new HeroProcess { Manifest = manifest };
                // System.Users.txt is only a system upload; Hero documents are both uploaded and
                // confirmed; DocumentRemove lists every document record but not the system file.
                Assert.Equal(new[] { "System.Users.txt" }, Names(process.CandidateList(ProcessKind.SystemUploadToHero)));
                Assert.Equal(new[] { "a.pdf", "b.pdf" }, Names(process.CandidateList(ProcessKind.DocumentUploadToHero)));
                Assert.Equal(new[] { "a.pdf", "b.pdf" }, Names(process.CandidateList(ProcessKind.DocumentConfirmToHero)));
                Assert.Equal(new[] { "c.pdf" }, Names(process.CandidateList(ProcessKind.DocumentSendByEmail)));
                Assert.Equal(new[] { "d.pdf" }, Names(process.CandidateList(ProcessKind.DocumentUploadPMW)));
                Assert.Equal(new[] { "a.pdf", "b.pdf", "c.pdf", "d.pdf" }, Names(process.CandidateList(ProcessKind.DocumentRemove)));
                Assert.True(manifest.HasRecords(ProcessKind.DocumentUploadPMW));
                // Reading the manifest also writes one System.Manifest.txt copy into the Log
                // folder.
                Assert.Single(Directory.GetFiles(folder.File("Log"), "* System.Manifest.txt"));

                // 001's manifest reads the same file into the same record class.
                var older = new PM7.Core.Manifest();
                Assert.True(older.TryReadManifest(), older.ErrorMessage);
                Assert.Equal("Launcher 9-2", older.Version);
                Assert.Equal(new[] { "d.pdf" }, Names(older.CandidateList(ProcessKind.DocumentUploadPMW)));
            }
        }

        [Fact]
        public void Revision0RecordsAreHeroUploadsAndHeroRunsByDefault()
        {
            using (var folder = new TestFolder())
            {
                folder.Write("a.pdf", "12345");
                // With no #Revision line the row is read as revision 0. Its size field of 5
                // matches the five bytes written to a.pdf; it gets the Hero action, and the Hero
                // task runs by default.
                var manifest = Read(folder, "#Version|Launcher 9",
                    "bob||||pdf|RCN1|1|Statement|a.pdf|2024-01-02|10:00:00|5|" + folder.File("a.pdf"));

                ManifestRecord record = manifest.ManifestRecords.Single();
                Assert.Equal(UploadAction.Hero, record.Action);
                Assert.Equal(5, record.FileSize);
                Assert.Contains(ProcessKind.DocumentUploadToHero, record.ProcessList);
                Assert.Equal(UploadTaskAction.Run, manifest.UploadTaskDefinition[UploadAction.Hero]);
            }
        }

        [Fact]
        public void ShortOrMismatchedRowStopsTheReadWithItsLine()
        {
            using (var folder = new TestFolder())
            {
                folder.Start("manifest=" + folder.Manifest("#Revision|4", folder.Document("Hero", "", "a.pdf"), "Hero|x|y"));
                var manifest = new Manifest();
                Assert.False(manifest.TryReadManifest());
                Assert.EndsWith("at line 3", manifest.ErrorMessage);

                folder.Manifest("#Revision|4", folder.Document("Hero", "", "a.pdf").Replace("|4|$ROOT", "|0|$ROOT"));
                manifest = new Manifest();
                Assert.False(manifest.TryReadManifest());
                Assert.Equal("File revision is not the same with manifest definition at line 2", manifest.ErrorMessage);
            }
        }

        [Fact]
        public void RecordsOfAnActionThePlanDoesNotRunAreSkipped()
        {
            using (var folder = new TestFolder())
            {
                var manifest = Read(folder, "#Revision|4", "#Destination|Hero", "#Email|Skip",
                    folder.Document("Email", "x@mail.example", "c.pdf"));
                var process = new EmailProcess { Manifest = manifest };
                var candidates = process.CandidateList(ProcessKind.DocumentSendByEmail);
                var summary = process.SummaryRecord(ProcessKind.DocumentSendByEmail);

                // With the Email plan set to Skip, CheckUploadAction empties the candidate list
                // and counts each dropped record as skipped in the summary.
                process.CheckUploadAction(UploadAction.Email, candidates, summary);

                Assert.Empty(candidates);
                Assert.Equal(1, summary.Count(ProcessOutcome.Skipped));
            }
        }

        [Fact]
        public void MarkerFilesStandBesideTheDocument()
        {
            using (var folder = new TestFolder())
            {
                var record = Read(folder, "#Revision|4", folder.Document("PMW", "x@mail.example", "d.pdf")).ManifestRecords.Single();
                string message;

                // A marker is the prefix, a dot, the file name and ".TXT", in the document's
                // folder: XPMW for PMW and XEML for email.
                Assert.Equal(folder.File("XPMW.d.pdf.TXT"), record.GetExtensionFilePath(ApplicationParameters.PMWCompleteFilePrefix));
                Assert.True(record.TryCreateConfirmationFile(ProcessKind.DocumentUploadPMW, out message));
                Assert.True(File.Exists(folder.File("XPMW.d.pdf.TXT")));
                // ProcessFileExists looks only at the marker of the kind asked for, so the PMW
                // marker does not count for email.
                Assert.True(record.ProcessFileExists(ProcessKind.DocumentUploadPMW));
                Assert.False(record.ProcessFileExists(ProcessKind.DocumentSendByEmail));
                Assert.Equal(folder.File("XEML.d.pdf.TXT"), record.GetExtensionFilePath(ApplicationParameters.EmailCompleteFilePrefix));
            }
        }

        [Fact]
        public void BackupCopiesTheListedFilesIntoATimeStampedFolder()
        {
            using (var folder = new TestFolder())
            {
                string path = folder.Manifest("#Revision|4", folder.Document("Hero", "", "a.pdf"), folder.Document("Email", "x@mail.example", "c.pdf"));
                folder.Start("manifest=" + path);
                // Backup is switched on and saved before reading. Reading then copies every listed
                // document, Hero and Email alike, into one new subfolder of Backup.
                SetupManager.Settings.BackupUploadedFiles = true;
                SetupManager.Settings.SaveToFile("");

                Assert.True(new Manifest().TryReadManifest());

                string stamped = Directory.GetDirectories(folder.File("Backup")).Single();
                Assert.Equal(new[] { "a.pdf", "c.pdf" }, Directory.GetFiles(stamped).Select(Path.GetFileName).OrderBy(n => n).ToArray());
                Assert.Equal("Content of a.pdf", File.ReadAllText(Path.Combine(stamped, "a.pdf")));
            }
        }
    }
}
