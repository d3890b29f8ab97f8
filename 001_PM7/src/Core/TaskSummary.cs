using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using PublishingManager6;
using Selnorix;

namespace PM7.Core
{
    /// <summary>
    /// Summary of a task run, with its process summaries and log file.
    /// </summary>
    public class TaskSummary : INotifyPropertyChanged
    {
        private List<ProcessSummary> _Summaries = new List<ProcessSummary>();
        private string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; RaisePropertyChanged(); }
        }


        /// <summary>
        /// Raises no change notification.
        /// </summary>
        public string LogPath { get; set; }
        

        public List<ProcessSummary> Summaries
        {
            get { return _Summaries; }
            // Only replacing the whole list notifies. Adding to or removing from the current list
            // raises nothing.
            set { _Summaries = value; RaisePropertyChanged();  }
        }

        RelayCommand _OpenLogCommand;
        public RelayCommand OpenLogCommand
        {
            get
            {
                // Created once, on first read.
                if (_OpenLogCommand == null)
                {
                    _OpenLogCommand = new RelayCommand(OpenLogFile);
                }
                return _OpenLogCommand;
            }
            set { _OpenLogCommand = value; RaisePropertyChanged(); }
        }
        private void OpenLogFile(object parameter)
        {
            if (!string.IsNullOrEmpty(LogPath))
            {               
                Process.Start("notepad.exe", LogPath);
            }
        }
        #region INotifyPropertyChanged  ------------------------------------------------

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises a change notification for the property whose setter called this method.
        /// </summary>
        public void RaisePropertyChanged()
        {
            if (PropertyChanged != null)
            {
                // Substring(4) strips the "set_" prefix, so set_Caption yields "Caption". This
                // only works when called directly from a property setter. A caller named with
                // fewer than four characters makes Substring throw.
                String itemName = new System.Diagnostics.StackFrame(1).GetMethod().Name.Substring(4); // Gets the name of the property whose setter called this method.
                // Exceptions from handlers are discarded, so a setter never fails because of a
                // listener. The overload taking a name lets them propagate.
                try
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(itemName));
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Raises a change notification for the given property name.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        public void RaisePropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged  ------------END ----------------------------------
    }
}
