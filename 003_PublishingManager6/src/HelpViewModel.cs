/*
 * Backs a help screen whose back command calls PopView on the assigned workspace. The workspace
 * must be set before the command runs.
 */
using Selnorix;
using System.Windows;
using System.ComponentModel;        // CancelEventArgs
using PM7.ViewModel;


namespace PublishingManager6
{
    /// <summary>
    /// Represents the collection of Help.
    /// </summary>
    public class HelpViewModel : BaseViewModel
    {
        #region Private Fields

        private WorkspaceViewModel _Workspace;
        private RelayCommand _BackCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the main Window workspace VM.
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get { return _Workspace; }
            set { _Workspace = value; }
        }

        public RelayCommand BackCommand
        {
            get
            {
                if (_BackCommand == null)
                {
                    // The command is created on the first read and the same instance is returned
                    // afterwards.
                    _BackCommand = new RelayCommand(Back);
                }
                return _BackCommand; 
            }

            set
            {
                _BackCommand = value;
                // Only replacing the command notifies bindings; the lazy creation in the getter
                // does not.
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Command Procedures

        void Back(object parameter)
        {
            // If Workspace was never assigned, this line throws NullReferenceException.
            Workspace.PopView();
        }

        #endregion
    }

}
