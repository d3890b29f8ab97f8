/*
 * Tests the workspace's first screen, the email setup screen, the close flow and the pausing,
 * resuming and cancelling of a parallel process. Most tests start the program through Start, which
 * reads launcher arguments and settings through TestFolder, saves the settings, installs
 * HeldContext and runs a WorkspaceViewModel. The tests share static state: SetupManager.Settings,
 * ApplicationParameters, ServiceLocator.Current and the current thread's synchronization context.
 * They rely on the assembly attribute in StartTests.cs that turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PM7.Core;
using PM7.Selnorix;
using PM7.ViewModel;
using PublishingManager6;
using Xunit;

namespace PublishingManager.Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Holds back what a view model posts to its thread, so a test sees what happens up to
        /// its next await, and the program's exit after a close never runs.
        /// </summary>
        class HeldContext : SynchronizationContext
        {
            /// <summary>
            /// The callback is dropped rather than queued, so nothing posted here ever runs later.
            /// Send is not overridden and keeps the base behaviour of calling the delegate at once.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }

        /// <summary>A running task that records what the close asks of it.</summary>
        class RecordingTask : BaseViewModel, IViewModelState
        {
            /// <summary>
            /// Holds the calls in the order they arrive, so a test can compare the whole sequence,
            /// such as pause then resume.
            /// </summary>
            public List<string> Calls = new List<string>();
            public void LogCloseProgram() { Calls.Add("log"); }
            /// <summary>
            /// Answers true on every call, so the close always finds this task running.
            /// </summary>
            public bool IsParallelProcessRunning() { return true; }
            public void PauseProcess() { Calls.Add("pause"); }
            public void ResumeProcess() { Calls.Add("resume"); }
            /// <summary>
            /// This is the task CancelProcessAsync hands back. Replacing it with one that never
            /// completes holds the close at its wait, and a completed one lets the close go on.
            /// </summary>
            public Task Cancelling = Task.CompletedTask;
            public Task CancelProcessAsync() { Calls.Add("cancel"); return Cancelling; }
        }

        /// <summary>A process whose worker reports until it is stopped, as a task's worker does.</summary>
        class ReportingProcess : Selnorix.ParallelProcess
        {
            /// <summary>
            /// Sends a status report about every 100 ms until ProcessTerminated is set. The sleep
            /// keeps the loop from spinning between reports.
            /// </summary>
            protected override void InternalRun()
            {
                while (!ProcessTerminated)
                {
                    DoStatusCallback();
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, and then returns without failing.
        /// The caller's assert after it decides the result.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Each dialog method counts the call in Asked. The yes/no methods return Answer, so a test
        /// picks the user's reply before the close asks.
        /// </summary>
        class AnsweringDialog : IDialogService
        {
            public UserDecision Answer;
            public int Asked;
            public UserDecision ShowYesNoDialog(string title, string message) { Asked++; return Answer; }
            public UserDecision ShowYesNoCancelDialog(string title, string message) { Asked++; return Answer; }
            public void ShowConfirmDialog(string title, string message) { Asked++; }
        }

        /// <summary>
        /// folder.Start clears the synchronization context, so HeldContext must be installed after
        /// it and before the WorkspaceViewModel is built. StartPaused is saved before Run, which
        /// reads it.
        /// </summary>
        static WorkspaceViewModel Start(TestFolder folder, bool startPaused, params string[] args)
        {
            folder.Start(args);
            SetupManager.Settings.StartPaused = startPaused;
            SetupManager.Settings.SaveToFile("");
            SynchronizationContext.SetSynchronizationContext(new HeldContext());
            var workspace = new WorkspaceViewModel();
            workspace.Run();
            return workspace;
        }

        [Fact]
        public void FirstScreenIsEmailSetupStandAloneAndTheRunningUploadWithAManifest()
        {
            using (var folder = new TestFolder())
            {
                // With no arguments the program runs stand-alone, and the email setup screen comes
                // first.
                var workspace = Start(folder, false);
                Assert.IsType<EmailSetupViewModel>(workspace.ViewContent);
                Assert.Equal("Email Settings", workspace.Header);

                // Started paused with a manifest, the upload screen shows its Start button and
                // holds no tasks yet.
                workspace = Start(folder, true, "manifest=" + folder.Manifest("#Revision|4"));
                Assert.Same(workspace.UploadViewModel, workspace.ViewContent);
                Assert.True(workspace.UploadViewModel.ShowStart);
                Assert.Empty(workspace.UploadViewModel.Tasks);

                // Not paused, the manifest task is added to the upload screen's tasks at once.
                workspace = Start(folder, false, "manifest=" + folder.Manifest("#Revision|4"));
                var upload = workspace.UploadViewModel;
                Assert.Same(upload, workspace.ViewContent);
                Assert.False(upload.ShowStart);
                Assert.Contains(upload.ManifestViewModel, upload.Tasks);
                // The manifest is read on a worker thread; the test waits for it before it ends.
                for (int i = 0; i < 100 && upload.Manifest.Revision != 4; i++)
                {
                    Thread.Sleep(50);
                }
                Thread.Sleep(200);
                Assert.Equal(4, upload.Manifest.Revision);
            }
        }

        [Fact]
        public void EmailSetupSaveStoresWhatItShowsAndCancelStoresNothing()
        {
            using (var folder = new TestFolder())
            {
                var workspace = Start(folder, true, "manifest=" + folder.Manifest("#Revision|4"));
                // Pushing the setup screen over the upload screen lets the test check that save
                // and cancel pop back to it.
                var setup = new EmailSetupViewModel { Workspace = workspace };
                workspace.PushView(setup);
                setup.SMTPServer = "127.0.0.1";
                setup.SMTPPort = 2525;
                setup.EmailAddress = "pm@mail.example";
                setup.Password = "secret";
                setup.ReplytoValue = EmailSetupViewModel.ReplyandOverwrite;
                setup.EmailFrequency = TimeFrequency.Daily;

                // After the save, the password is checked twice: a new EmailSetupViewModel reads
                // it back plain, and the stored value only matches after decryption.
                setup.SaveCommand.Execute(true);

                Assert.Same(workspace.UploadViewModel, workspace.ViewContent);
                Assert.True(SetupManager.TryReadingConfigFile());
                var settings = SetupManager.Settings;
                Assert.Equal("127.0.0.1", settings.SMTPServer);
                Assert.Equal(2525, settings.Port);
                Assert.Equal(EmailSetupViewModel.ReplyandOverwrite, settings.ReplyMode);
                Assert.Equal(TimeFrequency.Daily, settings.TimeFrequency);
                Assert.Equal("secret", new EmailSetupViewModel().Password);
                Assert.Equal("secret", PM7.Tools.StringTool.DecryptString(SetupManager.SetupHelper.Load<string, DefaultSettings>(DefaultSettings.Password)));

                // A second save with a null parameter also returns to the upload screen, and its
                // server becomes the stored value.
                setup = new EmailSetupViewModel { Workspace = workspace };
                workspace.PushView(setup);
                setup.SMTPServer = "smtp.mail.example";
                setup.SaveCommand.Execute(null);
                Assert.Same(workspace.UploadViewModel, workspace.ViewContent);

                setup = new EmailSetupViewModel { Workspace = workspace };
                workspace.PushView(setup);
                setup.SMTPServer = "other.mail.example";
                // Cancel leaves the file alone, so rereading it still gives the server from the
                // second save.
                setup.CancelCommand.Execute(null);

                Assert.Same(workspace.UploadViewModel, workspace.ViewContent);
                SetupManager.TryReadingConfigFile();
                Assert.Equal("smtp.mail.example", SetupManager.Settings.SMTPServer);
            }
        }

        /// <summary>
        /// Answering No pauses and then resumes the task and keeps the document. Answering Yes
        /// pauses and cancels, and only once the cancel completes does it log and delete the
        /// document and its XEML file.
        /// </summary>
        [Fact]
        public void CloseAsksWhileTasksRunAndNoResumesThemWhileYesCancelsRemovesAndLogs()
        {
            using (var folder = new TestFolder())
            {
                var workspace = Start(folder, true, "manifest=" + folder.Manifest("#Revision|4", "#Email|Run",
                    folder.Document("Email", "a@mail.example", "c.pdf")));
                // This companion file is written so the test can check that it is removed along
                // with the document.
                folder.Write("XEML.c.pdf.TXT", "");
                var upload = workspace.UploadViewModel;
                Assert.True(upload.Manifest.TryReadManifest());
                // The main log is opened here because a confirmed close writes to it.
                upload.MainLog.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " Main");
                var task = new RecordingTask();
                upload.Tasks.Add(task);
                var dialog = new AnsweringDialog { Answer = UserDecision.No };
                // A fresh container makes this dialog the one the close finds.
                ServiceLocator.Current = new ServiceContainer();
                ServiceLocator.Current.RegisterService<IDialogService>(dialog);

                workspace.CloseCommand.Execute(null);

                Assert.Equal(1, dialog.Asked);
                Assert.Equal(new[] { "pause", "resume" }, task.Calls);
                Assert.True(File.Exists(folder.File("c.pdf")));

                // Nothing is removed while the tasks are still being cancelled.
                task.Calls.Clear();
                dialog.Answer = UserDecision.Yes;
                // This cancel task never completes, and the 300 ms sleep gives the close time to
                // run anything it would do before that wait.
                task.Cancelling = new TaskCompletionSource<bool>().Task;
                workspace.CloseCommand.Execute(null);
                Thread.Sleep(300);
                Assert.Equal(new[] { "pause", "cancel" }, task.Calls);
                Assert.True(File.Exists(folder.File("c.pdf")));

                task.Calls.Clear();
                task.Cancelling = Task.CompletedTask;
                workspace.CloseCommand.Execute(null);

                Assert.Equal(new[] { "pause", "cancel", "log" }, task.Calls);
                // The files are removed off the test's thread, so the test polls before asserting.
                WaitFor(() => !File.Exists(folder.File("XEML.c.pdf.TXT")));
                Assert.False(File.Exists(folder.File("c.pdf")));
                Assert.False(File.Exists(folder.File("XEML.c.pdf.TXT")));
            }
        }

        /// <summary>
        /// A Pause followed at once by Resume, before the worker pauses, leaves it Running. A later
        /// Pause takes hold, and Cancel moves the paused worker to Cancelled.
        /// </summary>
        [Fact]
        public void ResumeBeforeTheWorkerPausesWithdrawsThePauseAndCancelReleasesAPausedWorker()
        {
            SynchronizationContext.SetSynchronizationContext(new HeldContext());
            var process = new ReportingProcess();
            // The status callback ignores the reports, because the test reads process.Status
            // instead.
            process.Run(status => { }, true);

            process.Pause();
            process.Resume();
            WaitFor(() => process.Status.State == Selnorix.ParallelProcessState.Running);
            Assert.Equal(Selnorix.ParallelProcessState.Running, process.Status.State);

            process.Pause();
            WaitFor(() => process.Status.State == Selnorix.ParallelProcessState.Paused);
            Assert.Equal(Selnorix.ParallelProcessState.Paused, process.Status.State);
            process.Cancel();
            WaitFor(() => process.Status.State == Selnorix.ParallelProcessState.Cancelled);
            Assert.Equal(Selnorix.ParallelProcessState.Cancelled, process.Status.State);
        }
    }
}
