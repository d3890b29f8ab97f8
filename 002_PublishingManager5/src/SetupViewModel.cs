/*
 * Backs the setup screen. Its fields start from the values in SetupManager.Settings, with booleans
 * shown as Yes/No choices and the window state parsed from its stored name. Bound properties hold
 * the user's edits until a command runs. Save writes the edits back to Settings, persists them
 * with SaveToFile and returns to the previous view. Cancel returns without touching Settings, so
 * the edits are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PublishingManager5.Tool;

namespace PublishingManager5
{
    public class SetupViewModel : BaseViewModel
    {
        WindowState _WindowState;
        /// <summary>
        /// Field initializers run before the constructor body and read Settings each time a view
        /// model is built, so a reopened screen shows the last saved values.
        /// </summary>
        YesNoOptions _StartPause = BooleanToYesNo(SetupManager.Settings.StartPaused);
        YesNoOptions _SelectedKeepConnectionAlive = BooleanToYesNo(SetupManager.Settings.KeepFTPConnection);
        YesNoOptions _BackupUpload = BooleanToYesNo(SetupManager.Settings.BackupUploadedFiles);
        RelayCommand _SaveCommand;
        RelayCommand _CancelCommand;

        public SetupViewModel()
        {
            // If the stored text does not parse, TryParse leaves _WindowState at its default of
            // WindowState.Normal. A numeric string such as "2" also parses, to Maximized.
            Enum.TryParse(SetupManager.Settings.WindowState, out _WindowState);
        }

        /// <summary>
        /// Lists every WindowState member for a picker; the sequence is rebuilt on every read.
        /// </summary>
        public IEnumerable<WindowState> StartAsValues
        {
            get { return Enum.GetValues(typeof(WindowState)).Cast<WindowState>(); }
        }

        /// <summary>
        /// Returns the same sequence as YesNoValues.
        /// </summary>
        public IEnumerable<YesNoOptions> StartPauseValues
        {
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
   
        public WindowState WindowState
        {
            get
            {
                return _WindowState;
            }
            set
            {
                _WindowState = value;
                RaisePropertyChanged();
            }
        }

        public YesNoOptions StartPause
        {
            get
            {
                return _StartPause;
            }
            set
            {
                _StartPause = value;
                RaisePropertyChanged();
            }
        }

        public YesNoOptions SelectedKeepConnectionAlive
        {
            get
            {
                return _SelectedKeepConnectionAlive;
            }
            set
            {
                _SelectedKeepConnectionAlive = value;
                RaisePropertyChanged();
            }
        }

        public YesNoOptions BackupUpload
        {
            get
            {
                return _BackupUpload;
            }
            set
            {
                _BackupUpload = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Builds the command on first read, so the view always gets a usable command. Assigning
        /// one replaces it and notifies the view.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                if (_SaveCommand == null)
                    _SaveCommand = new RelayCommand(Save);
                return _SaveCommand;
            }
            set
            {
                _SaveCommand = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new RelayCommand(Cancel);
                return _CancelCommand;
            }
            set
            {
                _CancelCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// WindowState.ToString() stores the member name, for example "Maximized", which the
        /// constructor's TryParse reads back on the next open. Settings are persisted before the
        /// view changes.
        /// </summary>
        private void Save(object parameter)
        {
            SetupManager.Settings.StartPaused = YesNoToBoolean(_StartPause);
            SetupManager.Settings.KeepFTPConnection = YesNoToBoolean(_SelectedKeepConnectionAlive);
            SetupManager.Settings.BackupUploadedFiles = YesNoToBoolean(_BackupUpload);
            SetupManager.Settings.WindowState = WindowState.ToString();
            SetupManager.Settings.SaveToFile("");
            SiteService.BackView();
        }

        /// <summary>
        /// The edits live only in this view model's fields, so leaving here keeps Settings as they
        /// were.
        /// </summary>
        private void Cancel(object parameter)
        {
            SiteService.BackView();
        }

        /// <summary>
        /// Only Yes maps to true; No or any other value maps to false.
        /// </summary>
        bool YesNoToBoolean(YesNoOptions option)
        {
            if (option == YesNoOptions.Yes)
                return true;

            return false;
        }

        /// <summary>
        /// Static because the field initializers call it, and an initializer cannot call instance
        /// members.
        /// </summary>
        static YesNoOptions BooleanToYesNo(bool booleanValue)
        {
            if (booleanValue)
                return YesNoOptions.Yes;

            return YesNoOptions.No;
        }

        EnableDisableOptions BooleanToEnableDisable(bool booleanValue)
        {
            if (booleanValue)
                return EnableDisableOptions.Enable;

            return EnableDisableOptions.Disable;
        }
        /// <summary>
        /// Only Enable maps to true; any other value maps to false.
        /// </summary>
        bool EnableDisableToBoolean(EnableDisableOptions option)
        {
            if (option == EnableDisableOptions.Enable)
                return true;
            return false;
        }
    }
}
