using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
namespace PublishingManager6
{
    /// <summary>
    /// Use to generate summary from the Manifest tasks
    /// </summary>
    public struct ManifestSummary
    {
        /// <summary>
        /// Header of the summary
        /// </summary>
        private string _Header;
        public string Header
        {
            get { return _Header; }
            set { _Header = value; }
        }
        /// <summary>
        /// Subheader of the summary
        /// </summary>
        private string _SubHeader;
        public string SubHeader
        {
            get { return _SubHeader; }
            set { _SubHeader = value; }
        }

        private ObservableCollection<ProcessSummary> _Summaries;

        /// <summary>
        /// List of ProcessSummary for display on the window
        /// </summary>
        public ObservableCollection<ProcessSummary> Summaries
        {
            // A struct's default value has a null field, so the collection is created on first
            // read; copies made before that read do not share it.
            get {
                if (_Summaries == null) {
                    _Summaries = new ObservableCollection<ProcessSummary>();
                }
                return _Summaries; }
        }

        /// <summary>
        /// The tasks of the manifest
        /// </summary>
        public ObservableCollection<TaskViewModel> TaskList { get; set; }
    }
}
