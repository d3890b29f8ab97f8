using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
namespace PublishingManager5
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

        private ObservableCollection<SummaryReport> _Summaries;

        /// <summary>
        /// List of SummaryReport for display on the window
        /// </summary>
        public ObservableCollection<SummaryReport> Summaries
        {
            // A struct's default value has a null field, so the collection is created on first
            // read; copies made before that read do not share it.
            get {
                if (_Summaries == null) {
                    _Summaries = new ObservableCollection<SummaryReport>();
                }
                return _Summaries; }
        }

        /// <summary>
        /// The tasks of the manifest
        /// </summary>
        public ObservableCollection<TaskViewModel> TaskList { get; set; }
    }
}
