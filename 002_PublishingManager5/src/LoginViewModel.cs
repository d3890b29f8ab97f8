/*
 * Backs the login screen: it holds the user name, password and manifest path, and validates them
 * when the login command runs. Each of the three fields falls back to ApplicationParameters while
 * its own value is null or empty. On success it clears the error, switches SiteService to an
 * upload view model and may start it straight away. ErrorMessage is the only feedback a failed
 * login gives, and it holds just one message at a time.
 */
using PublishingManager5.Tool;

namespace PublishingManager5
{
    public class LoginViewModel : BaseViewModel
    {
        private string _UserName;
        public string UserName
        {
            get
            {
                // An empty value counts as unset, so assigning "" makes the next read return the
                // stored ApplicationParameters value again.
                if (string.IsNullOrEmpty(_UserName))
                {
                    _UserName = ApplicationParameters.UserName;
                }
                return _UserName;
            }
            set
            {
                _UserName = value;
                // The new value is also written to the shared parameters, so the next new
                // LoginViewModel will start with it.
                ApplicationParameters.UserName = value;
                RaisePropertyChanged();
            }
        }

        private string _Password;
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(_Password))
                {
                    _Password = ApplicationParameters.Password;
                }
                return _Password;
            }
            set
            {
                // Unlike UserName and ManifestPath, the password is read from
                // ApplicationParameters but never written back to it.
                _Password = value;
                RaisePropertyChanged();
            }
        }

        private string _ManifestPath;
        public string ManifestPath
        {
            get
            {
                if (string.IsNullOrEmpty(_ManifestPath))
                {
                    _ManifestPath = ApplicationParameters.ManifestPath;
                }
                return _ManifestPath;
            }
            set
            {
                _ManifestPath = value;
                ApplicationParameters.ManifestPath = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts empty so a bound message area shows nothing until a login attempt fails.
        /// </summary>
        private string _ErrorMessage = "";
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                _ErrorMessage = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand _LoginCommand;
        public RelayCommand LoginCommand
        {
            get
            {
                if (_LoginCommand == null)
                {
                    _LoginCommand = new RelayCommand(Login);
                }
                return _LoginCommand;
            }
            set
            {
                _LoginCommand = value;
                RaisePropertyChanged();
            }
        }

        private UploadViewModel _UploadViewModel;
        public UploadViewModel UploadViewModel
        {
            get
            {
                // Created once and reused, so repeated logins hand SiteService the same upload
                // view model instance.
                if (_UploadViewModel == null)
                {
                    _UploadViewModel = new UploadViewModel();
                }
                return _UploadViewModel;
            }
            set
            {
                _UploadViewModel = value;
                RaisePropertyChanged();
            }
        }

        private void Login(object parmameter)
        {
            // Credentials are checked before the manifest path, so a user missing both sees only
            // the credentials message.
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(Password))
            {
                ErrorMessage = "Please enter username and passowrd";
            }
            else if (string.IsNullOrEmpty(ManifestPath))
            {
                ErrorMessage = "Please select a manifest file";
            }
            else
            {
                ErrorMessage = "";
                SiteService.ChangeView(UploadViewModel);
                // The view switches in either case; only the start of the upload depends on the
                // StartPaused setting.
                if (!SetupManager.Settings.StartPaused)
                {
                    UploadViewModel.Run();
                }
            }
        }

    }
}
