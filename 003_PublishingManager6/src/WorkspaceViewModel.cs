/*
 * Top-level view model that shows one screen at a time in ViewContent and keeps earlier screens on
 * ViewStack. PushView stacks the current screen and shows a new one, and PopView brings back the
 * previous one or closes the program when none remain. Run picks the first screen: a debug screen
 * when a debugger is attached, email setup in stand-alone mode, and otherwise the upload screen,
 * which it starts unless the StartPaused setting is set. Pushing a screen over a running upload
 * pauses it and sets _PausedForView, so returning to the upload screen resumes it.
 */
using Selnorix;
using PublishingManager6;
using static PM7.Core.SetupManager;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using PM7.ViewModel;
using PM7.Core;
using Settings = PM7.Core.DefaultSettings;

namespace PublishingManager6
{
    public class WorkspaceViewModel:BaseViewModel
    {

        public void Run() 
        {
            if (Debugger.IsAttached)
            {
                DebugViewModel debugViewModel = new DebugViewModel();
                debugViewModel.Workspace = this;
                PushView(debugViewModel);
            }
            else if (ApplicationParameters.IsStandAlone)
            {
                PushView(EmailSetupViewModel);
            }
            else
            {
                PushView(UploadViewModel);
                if (IsSetAutomaticallyRun)
                {
                    UploadViewModel.Run();
                }
                
            }
        }

        private bool IsSetAutomaticallyRun
        {
            // The setting means "start paused", so it is negated: a stored true gives false and
            // the upload waits for the user.
            get { return !SetupHelper.Load<bool, Settings>(Settings.StartPaused); }
        }



        public string Title
        {
            get { return ApplicationConstant.ApplicationTitle; }
            
        }

        /// <summary>
        /// Shown only until the first PushView, which replaces it with the pushed screen's Caption.
        /// </summary>
        private string _Header = "Welcome to Publishing Manager";
        
        public string Header
        {
            get 
            { 
                return _Header; 
            }
            set 
            { 
                _Header = value;
                this.RaisePropertyChanged();
            }
        }

        private string _SubHeader = "Click Start to begin processing";
        public string SubHeader
        {
            get { return _SubHeader; }
            set 
            { 
                _SubHeader = value;
                this.RaisePropertyChanged();
            }
        }

        private Stack<BaseViewModel> _ViewStack;
        public Stack<BaseViewModel> ViewStack
        {
            get 
            {
                // The stack is created on first use, so PushView and PopView never see null.
                if (_ViewStack == null)
                {
                    _ViewStack = new Stack<BaseViewModel>();
                }
                return _ViewStack; 
            }
            set 
            { 
                _ViewStack = value;
                RaisePropertyChanged();
            }
        }

        
        private UploadViewModel _UploadViewModel;
        public UploadViewModel UploadViewModel
        {
            get 
            {
                // Created once and linked back to this workspace. Run, PushView's pause check and
                // ResuemProcess all use this same instance, so the process that gets paused is the
                // one that gets resumed.
                if (_UploadViewModel == null)
                {
                    _UploadViewModel = new UploadViewModel();
                    _UploadViewModel.Workspace = this;
                }
                return _UploadViewModel; 
            }
        }

        private EmailSetupViewModel _EmailSetupViewModel;
        public EmailSetupViewModel EmailSetupViewModel
        {
            get 
            {
                if (_EmailSetupViewModel == null)
                {
                    _EmailSetupViewModel = new EmailSetupViewModel();
                    _EmailSetupViewModel.Workspace = this;
                }
                return _EmailSetupViewModel; 
            }
        }

        

        private BaseViewModel _ViewContent;
        public BaseViewModel ViewContent
        {
            get 
            {
                return _ViewContent; 
            }
            set 
            { 
                _ViewContent = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand _CloseCommand;
        public RelayCommand CloseCommand
        {
            get 
            {
                if (_CloseCommand == null)
                {
                    _CloseCommand = new RelayCommand(CloseProgram);
                }
                return _CloseCommand; 
            }
            set 
            { 
                _CloseCommand = value;
                RaisePropertyChanged();
            }
        }

        private void CloseProgram(object parameter)
        {
            // The close request goes to the current screen's own close or cancel command. With any
            // other screen the program exits only while a debugger is attached; otherwise nothing
            // happens.
            if (ViewContent is UploadViewModel)
            {
                UploadViewModel viewModel = ViewContent as UploadViewModel;
                viewModel.CloseCommand.Execute(null);
            }
            else if (ViewContent is EmailSetupViewModel)
            {
                EmailSetupViewModel viewModel = ViewContent as EmailSetupViewModel;
                viewModel.CancelCommand.Execute(null);
            }
            else if (Debugger.IsAttached)
            {
                Environment.Exit(0);
            }
            
        }

        public void PushView(BaseViewModel viewModel)
        {
            this.Header = viewModel.Caption;
             // Reading UploadViewModel here creates it if needed, even when the first screen
             // pushed is email setup or debug.
             if (this.UploadViewModel.Hero.HeroProcess.UploadingState==ParallelProcessState.Running)
            {
                this.UploadViewModel.Hero.HeroProcess.Pause();
                _PausedForView = true;
            }
            
            // The first push finds ViewContent null, so nothing is stacked, and popping from that
            // first screen closes the program.
            if (ViewContent != null)
            {
                this.ViewStack.Push(ViewContent);
            }

            this.ViewContent = viewModel;
            this.SubHeader = "";

        }

        public void PopView()
        {
            this.SubHeader = "";
            // With an empty stack there is no earlier screen, so this close behaves like the close
            // command.
            if (this.ViewStack.Count > 0)
            {
                this.ViewContent = this.ViewStack.Pop();
                this.Header = this.ViewContent.Caption;
                // Runs after ViewContent is restored, because the resume check looks at the type
                // of the screen now shown.
                ResuemProcess();
            }
            else
            {
                this.CloseProgram(null);
            }

            
        }

        /// <summary>
        /// True while the upload is paused because another screen was pushed over it.
        /// </summary>
        private bool _PausedForView;

        /// <summary>
        /// Resumes only when the upload screen is shown again and PushView paused its process; a
        /// pause the user made is left as it is.
        /// </summary>
        private void ResuemProcess()
        {
            if (ViewContent is UploadViewModel)
            {
                UploadViewModel uploadViewModel = ViewContent as UploadViewModel;
                if (_PausedForView)
                {
                    // Example: the upload is running, A is pushed (pause, flag set), then B is
                    // pushed. Popping back to A resumes nothing because A is not the upload
                    // screen. Popping back to the upload screen resumes it and clears the flag, so
                    // later pops do not resume again.
                    _PausedForView = false;
                    uploadViewModel.Hero.HeroProcess.Resume();
                }
                
            }
        }
    }
}
