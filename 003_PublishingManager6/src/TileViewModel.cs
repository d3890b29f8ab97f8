using PM7.ViewModel;

namespace PublishingManager6
{
    /// <summary>
    /// What every task tile on the upload screen shows: its status and its message.
    /// </summary>
    public class TileViewModel : BaseViewModel
    {
        string _TaskStatus;
        string _Message;

        public string TaskStatus
        {
            get { return _TaskStatus; }
            set
            {
                _TaskStatus = value;
                RaisePropertyChanged();
            }
        }

        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                RaisePropertyChanged();
            }
        }
    }
}
