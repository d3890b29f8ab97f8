/*
 * Holds the display state of one task tile. Each setter stores its value and raises a change
 * notification so that bound views refresh. Label is not stored independently: it is recomputed
 * from TaskType each time it is read.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using PublishingManager5.Tool;

namespace PublishingManager5
{
    public class TaskViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _ImagePath = "";
        string _Label;
        TaskType _TaskType;
        int _CompletePercentage;
        string _ProgressText;
        string _TaskStatus;
        bool _IsOn = false;
        /// <summary>
        /// Until set, this is the default Color value with all channels, including alpha, at zero.
        /// </summary>
        Color _TileColor;
        string _TileMessage;
  
        public string ImagePath
        {
            get
            {
                return _ImagePath;
            }
            set
            {
                _ImagePath = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The getter overwrites _Label with the text SplitUpperCaseText returns for the current
        /// TaskType. A value assigned through the setter is therefore replaced on the next read,
        /// and only its change notification has any effect.
        /// </summary>
        public string Label
        {
            get
            {
                _Label = this.TaskType.SplitUpperCaseText<TaskType>();
                return _Label;
            }
            set
            {
                _Label = value;
                RaisePropertyChanged();
            }
        }

        public TaskType TaskType
        {
            get
            {
                return _TaskType;
            }
            set
            {
                _TaskType = value;
                RaisePropertyChanged();
                // Label is worked out from TaskType.
                RaisePropertyChanged("Label");
            }
        }

        /// <summary>
        /// The value is stored as given, with no check that it stays between 0 and 100.
        /// </summary>
        public int CompletePercentage
        {
            get
            {
                return _CompletePercentage;
            }
            set
            {
                _CompletePercentage = value;
                RaisePropertyChanged();
            }
        }

        public string ProgressText
        {
            get
            {
                return _ProgressText;
            }
            set
            {
                _ProgressText = value;
                RaisePropertyChanged();
            }
        }

        public string TaskStatus
        {
            get
            {
                return _TaskStatus;
            }
            set
            {
                _TaskStatus = value;
                RaisePropertyChanged();
            }
        }

        public bool IsOn
        {
            get
            {
                return _IsOn;
            }
            set
            {
                _IsOn = value;
                RaisePropertyChanged();
            }
        }

        public Color TileColor
        {
            get
            {
                return _TileColor;
            }
            set
            {
                _TileColor = value;
                RaisePropertyChanged();
            }
        }

        public string TileMessage
        {
            get
            {
                return _TileMessage;
            }
            set
            {
                _TileMessage = value;
                RaisePropertyChanged();
            }
        }
    }
}
