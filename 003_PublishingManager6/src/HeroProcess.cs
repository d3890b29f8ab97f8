/*
 * Runs the Hero upload and confirmation passes. InternalRun opens a log named with the start time
 * and the Hero prefix, then writes program and server details. When the plan marks Hero as Run, it
 * uses two separate HeroManager sessions: the first uploads SystemUploadToHero and then
 * DocumentUploadToHero candidates, and the second confirms DocumentConfirmToHero candidates.
 * Manifest cleanup runs after each session that opened. The accumulated Summary is posted through
 * the manifest callback at the end.
 */
using System;
using System.Xml.XPath;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using PM7.Core;

namespace PublishingManager6
{
    public class HeroProcess : BaseParallelProcess
    {
        private string _LogPrefix = "Hero";

        string _HeroUserName;
        /// <summary>
        /// Cached from ApplicationParameters.UserName on the first read that finds it non-empty;
        /// while it is empty, each read tries again.
        /// </summary>
        string HeroUserName
        {
            get
            {
                if (string.IsNullOrEmpty(_HeroUserName))
                {
                    _HeroUserName = ApplicationParameters.UserName;
                }
                return _HeroUserName;
            }
        }
        string HeroPassword
        {
            get
            {
                return ApplicationParameters.Password;
            }
        }

        HeroManager _HeroManager;
        /// <summary>
        /// Credentials and Process are copied in only when the manager is created, so later changes
        /// to ApplicationParameters do not reach an existing manager.
        /// </summary>
        public HeroManager HeroManager
        {
            get
            {
                if (_HeroManager == null)
                {
                    _HeroManager = new HeroManager();
                    _HeroManager.HeroUserName = HeroUserName;
                    _HeroManager.HeroPassword = HeroPassword;
                    _HeroManager.Process = this;
                }
                return _HeroManager;
            }
            set
            {
                _HeroManager = value;
            }
        }
        bool HeroRequested
        {
            get
            {
                if (this.Manifest.UploadTaskDefinition.ContainsKey(UploadAction.Hero))
                {
                    if (this.Manifest.UploadTaskDefinition[UploadAction.Hero] == UploadTaskAction.Run)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private bool _SkipConnection;
        public bool SkipConnection { get => _SkipConnection; set => _SkipConnection = value; }

        protected override void InternalRun()
        {
            Log.CreateErrorLog = false;
            Log.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " " + _LogPrefix);
            LogProgramInfo();
            // LogHeroServerInfo reads HeroManager, so the manager is created here, before the plan
            // is checked.
            LogHeroServerInfo();

            try
            {
                if (HeroRequested)
                {
                    // A session that fails to open skips its uploads and cleanup, but the
                    // confirmation session below is still attempted.
                    if (HeroManager.OpenSession(this))
                    {
                        try
                        {
                            HeroManager.UploadCandidatesToHero(this, ProcessKind.SystemUploadToHero);
                            HeroManager.UploadCandidatesToHero(this, ProcessKind.DocumentUploadToHero);
                        }
                        finally
                        {
                            // Closing in finally ends the session even when an upload throws; the
                            // cleanup after the block is then skipped because the exception leaves
                            // the method.
                            HeroManager.CloseSession(this);
                        }

                        //Cleanup the ones that were proccessed
                        Manifest.Cleanup.Run();
                    }

                    if (HeroManager.OpenSession(this))
                    {
                        try
                        {
                            HeroManager.ConfirmUploadCandidatesToHero(this, ProcessKind.DocumentConfirmToHero);
                        }
                        finally
                        {
                            HeroManager.CloseSession(this);
                        }

                        //Cleanup the ones that were processed
                        Manifest.Cleanup.Run();
                    }
                }


                // Posted even when Hero was not requested, but not when an exception escaped.
                DoManifestProgressCallBack(Summary);
            }
            catch (Exception e)
            {
                Log.LogException(e);
                throw e;
            }
            finally
            {
                Log.Close();
            }
        }



        public void LogHeroServerInfo()
        {
            //Log an extra linebreak for unclosed div and h3 tags
            Log.WriteLineBreak(true);
            Log.WriteHeader("Hero Settings", true);
            Log.WriteMessage("Process User Name", HeroUserName, true);
            Log.WriteMessage("Process Request URL", HeroManager.UserAuthorizeURL, true);
            Log.WriteMessage("File Request URL", HeroManager.FileAuthorizeURL, true);
            Log.WriteMessage("File Transfer URL", HeroManager.UploadUrlBase, true);
            Log.WriteLineBreak(true);
        }
    }
}
