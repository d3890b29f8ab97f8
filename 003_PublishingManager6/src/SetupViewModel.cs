/*
 * Backs a settings screen. Four choices are copied from SetupManager.Settings into fields when the
 * view model is created, and the bindings edit only those fields. Save writes them back, stores
 * the settings at two config paths and pops the view. Cancel just pops the view, so its edits are
 * discarded. Workspace must be assigned before either command runs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections; 
using Selnorix;
using System.Windows.Controls;
using System.Collections.Generic;
using PM7.ViewModel;
using PM7.Core;


namespace PublishingManager6
{
    public class SetupViewModel :BaseViewModel
    {       

        public override string GetCaption()
        {
            return "Settings";
        }

        #region WorkspaceViewModel
        WorkspaceViewModel _Workspace;

        public WorkspaceViewModel Workspace
        {
            get { return _Workspace; }
            set { _Workspace = value; }
        }
        #endregion        

        WindowState _SelectedStartAs ;
        /// <summary>
        /// Field initialisers read the settings once, at construction. Later changes to the
        /// settings are not picked up.
        /// </summary>
        YesNoOptions _SelectedStartPause = SetupViewModel.BooleanToYesNo(SetupManager.Settings.StartPaused);
        YesNoOptions _BackupUpload = SetupViewModel.BooleanToYesNo(SetupManager.Settings.BackupUploadedFiles);
        YesNoOptions _AutomaticallyCloseProgram = SetupViewModel.BooleanToYesNo(SetupManager.Settings.AutomaticallyCloseProgram);

        public SetupViewModel()
        {
            // An unparseable stored string leaves the default WindowState, Normal.
            Enum.TryParse<WindowState>(SetupManager.Settings.WindowState, out this._SelectedStartAs);
        }
        /// <summary>
        /// Every WindowState value, offered as the selectable choices.
        /// </summary>
        public IEnumerable<WindowState> StartAsValues
        {
            get
            {
                return Enum.GetValues(typeof(WindowState)).Cast<WindowState>();
            }
        }
        public IEnumerable<YesNoOptions> StartPauseValues
        {
            // StartPauseValues and YesNoValues return the same list of every YesNoOptions value.
            get { return Enum.GetValues(typeof(YesNoOptions)).Cast<YesNoOptions>(); }
        }
        public IEnumerable<YesNoOptions> YesNoValues
        {
            get { return Enum.GetValues(typeof(YesNoOptions)).Cast<YesNoOptions>(); }
        }
        public IEnumerable<EnableDisableOptions> EnableDisableValues
        {
            get { return Enum.GetValues(typeof(EnableDisableOptions)).Cast<EnableDisableOptions>(); }
        }

        public WindowState SelectedStartAs
        {
            get
            {
                return this._SelectedStartAs;
            }
            set
            {
                this._SelectedStartAs = value;                
                RaisePropertyChanged();
            }
        }

        public YesNoOptions SelectedStartPause
        {
            get
            {
                return this._SelectedStartPause;
            }
            set
            {
                this._SelectedStartPause = value;
                RaisePropertyChanged();
            }
        }

        public YesNoOptions BackupUpload
        {
            get
            {
                return this._BackupUpload;
            }
            set
            {
                this._BackupUpload = value;
                RaisePropertyChanged();
            }
        }

        public YesNoOptions AutomaticallyCloseProgram
        {
            get
            {
                return this._AutomaticallyCloseProgram;
            }
            set
            {
                this._AutomaticallyCloseProgram = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _SaveCommand;
        /// <summary>
        /// Created on first read and reused afterwards. It is bound to the private Save method.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                if (this._SaveCommand == null)
                {
                    this._SaveCommand = new RelayCommand(this.Save);
                }

                return this._SaveCommand;
            }
            set
            {
                this._SaveCommand = value;
                RaisePropertyChanged();
            }
        }

        private void Save(object parameter)
        {
            // Stored as the enum name, the form the constructor parses back.
            SetupManager.Settings.WindowState = this.SelectedStartAs.ToString();
            SetupManager.Settings.StartPaused = this.YesNoToBoolean(this.SelectedStartPause);
            SetupManager.Settings.BackupUploadedFiles = this.YesNoToBoolean(this.BackupUpload);
            SetupManager.Settings.AutomaticallyCloseProgram = this.YesNoToBoolean(this.AutomaticallyCloseProgram);
            
            // The same settings are written both to the path from GetConfigFilePath and to
            // LocalConfigFilePath.
            SetupManager.Settings.SaveToFile(SetupManager.GetConfigFilePath());
            SetupManager.Settings.SaveToFile(SetupManager.LocalConfigFilePath);

            // Closes this screen by popping it from the workspace. It throws if Workspace was
            // never set.
            this.Workspace.PopView();
        }

        RelayCommand _CancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                if (this._CancelCommand == null)
                {
                    this._CancelCommand = new RelayCommand(this.Cancel);
                }

                return this._CancelCommand;
            }
            set
            {
                this._CancelCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Writes nothing back, so the stored settings keep their earlier values.
        /// </summary>
        private void Cancel(object parameter)
        {
            this.Workspace.PopView(); 
        }

        bool YesNoToBoolean(YesNoOptions option)
        {
            // Only Yes maps to true. Every other option maps to false.
            if (option == YesNoOptions.Yes)
            {
                return true; 
            }
            else
            {
                return false; 
            }
        }
        private static YesNoOptions BooleanToYesNo(bool booleanValue)
        {
            if (booleanValue)
            {
                return YesNoOptions.Yes;
            }
            else
            {
                return YesNoOptions.No;
            }

        }
        /// <summary>
        /// Same mapping as BooleanToYesNo, but for the enable/disable options.
        /// </summary>
        EnableDisableOptions BooleanToEnableDisable(bool booleanValue)
        {
            if (booleanValue)
            {
                return EnableDisableOptions.Enable;
            }
            else
            {
                return EnableDisableOptions.Disable;
            }
        }
        bool EnableDisableToBoolean(EnableDisableOptions option)
        {
            if(option == EnableDisableOptions.Enable){
                return true;
            }else{
                return false; 
            }
        }
     
    }
}
