using System.Linq;
using Selnorix;
using PM7.ViewModel;
using PM7.Core;
using Settings = PM7.Core.DefaultSettings;

namespace PublishingManager6
{
	/// <summary>
	/// Login screen state. UserName, Password and ManifestPath fall back to ApplicationParameters,
	/// so values entered earlier show again when this view is reused from the upload wizard.
	/// </summary>
	public class LoginViewModel : BaseViewModel
	{	
		private string _UserName;
		private string _Password;
		private string _ManifestPath;
		private string _ErrorMessage="";
		private RelayCommand _LoginCommand;
		private UploadViewModel _UploadViewModel;
        private WorkspaceViewModel workspace;
        public WorkspaceViewModel Workspace { get => workspace; set => workspace = value; }
        public string UserName 
        { 
            get
            {
                if (string.IsNullOrEmpty(_UserName))
                {
                    _UserName = ApplicationParameters.UserName;//UserName could be set when editing wizard from uploading viewmodel
                }
                return _UserName;
            }
            set 
            {
                _UserName = value;
                ApplicationParameters.UserName = value;//when UserName is set, if it is called from the uploadvieModel editing wizard
                //we need keep the values in the ApplicationParamters
                RaisePropertyChanged();
            }
        }
        public string Password 
        { 
            get
            {
                if (string.IsNullOrEmpty(_Password))
                {
                    _Password = ApplicationParameters.Password;//Password could be set when editing wizard from uploading viewmodel
                }
                return _Password;
            }
            set 
            {
                _Password = value;
                ApplicationParameters.Password = value;//as UserName, the upload process authenticates with it
                RaisePropertyChanged();
            }
        }
        public string ManifestPath 
        { 
            get
            {
                if (string.IsNullOrEmpty(_ManifestPath))
                {
                    _ManifestPath = ApplicationParameters.ManifestPath;//ManifestPath could be set when editing wizard from uploading viewmodel
                }
                return _ManifestPath;
            }
            set
            {
                _ManifestPath = value;
                ApplicationParameters.ManifestPath = value;//when ManifestPath is set, if it is called from the uploadvieModel editing wizard
                //we need keep the values in the ApplicationParamters
                RaisePropertyChanged();
            }
        }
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

		/// <summary>
		/// Created on first use and then kept, so every successful login pushes the same
		/// UploadViewModel instance.
		/// </summary>
		public UploadViewModel UploadViewModel { 
			get{ if (_UploadViewModel == null) {
					_UploadViewModel = new UploadViewModel();
					_UploadViewModel.Workspace = Workspace;
				}
			return _UploadViewModel;
			}
			set { 
				_UploadViewModel = value;
				RaisePropertyChanged ();
			}
		}

        /// <summary>
        /// Checks run in order (credentials, then manifest) and only the first failure is shown. On
        /// success any earlier message is cleared before navigating.
        /// </summary>
        private void Login(object parmameter)
        {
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
                // The view is pushed whether or not StartPaused is set. When it is set, the view
                // is shown but Run is not called.
                Workspace.PushView(this.UploadViewModel);
                var startPaused = SetupManager.SetupHelper.Load<bool,Settings>(Settings.StartPaused);
                if (!startPaused)
                {
                    this.UploadViewModel.Run();
                }
            }
        }		
	}
}
