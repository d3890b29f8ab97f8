/*
 * View model for the help screen, offering one back command that asks SiteService to return to the
 * previous view; the command is created on first read.
 */
using PublishingManager5.Tool;

namespace PublishingManager5
{
    public class HelpViewModel : BaseViewModel
    {
        private RelayCommand _BackCommand;
        public RelayCommand BackCommand
        {
            get
            {
                // The setter can replace the command and raises change notification.
                if (_BackCommand == null)
                {
                    _BackCommand = new RelayCommand(Back);
                }
                return _BackCommand;
            }
            set
            {
                _BackCommand = value;
                RaisePropertyChanged();
            }
        }
        private void Back(object parameter)
        {
            SiteService.BackView();
        }
    }
}
