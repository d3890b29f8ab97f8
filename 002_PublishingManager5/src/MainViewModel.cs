/*
 * Picks the first screen for the main window and exposes the command that closes it. On the first
 * read of Content, a non-empty manifest path in the application parameters leads to an upload view
 * that is started right away. Without that path, an email setup or login view is built instead.
 * CloseCommand is set to the chosen view's close or cancel command, so the window binds to one
 * command whatever view it shows.
 */
namespace PublishingManager5
{
	using PublishingManager5.Tool;
	using System.Collections.Generic;
	using System.Diagnostics;

	public class MainViewModel : BaseViewModel
	{
		private Stack<object> _ViewStack;

		private object _Content;

		private bool _DisableStartWithPause = true;
		private RelayCommand _CloseCommand;

		public Stack<object> ViewStack
		{
			get
			{
				if (this._ViewStack == null)
				{
					this._ViewStack = new Stack<object>();
				}
				return this._ViewStack;
			}
			set
			{
				this._ViewStack = value;
				this.RaisePropertyChanged();
			}
		}

		public object Content
		{
			get
			{
				// The choice runs only while _Content is null; assigning Content later through the
				// setter replaces the view and skips this logic.
				if (this._Content == null)
				{
					if (!this.HasManifestParameter())
					{
						if (!this.SetupEmail())
						{
							EmailSetupViewModel emailSetupViewModel = new EmailSetupViewModel();
							this._Content = emailSetupViewModel;
							this.CloseCommand = emailSetupViewModel.CancelCommand;
						}
						else
						{
							LoginViewModel loginViewModel = new LoginViewModel();
							this.CloseCommand = loginViewModel.UploadViewModel.CloseCommand;
							this._Content = loginViewModel;
						}
					}
					else
					{
						UploadViewModel uploadViewModel = new UploadViewModel();
						this._Content = uploadViewModel;
						this.CloseCommand = uploadViewModel.CloseCommand;
						// While _DisableStartWithPause is true the upload runs regardless of the
						// StartPaused setting.
						if (this._DisableStartWithPause)
						{
							uploadViewModel.Run();
						}
						else if (!SetupManager.Settings.StartPaused)
						{
							uploadViewModel.Run();
						}
					}
				}
				return this._Content;
			}
			set
			{
				this._Content = value;
				this.RaisePropertyChanged();
			}
		}

		public bool HasManifestParameter()
		{
			if (!string.IsNullOrEmpty(ApplicationParameters.ManifestPath))
			{
				return true;
			}
			return false;
		}

		public bool SetupEmail()
		{
			if (Debugger.IsAttached)
			{
				return false;
			}
			return false;
		}

		public RelayCommand CloseCommand
		{
			get
			{
				return this._CloseCommand;
			}
			set
			{
				this._CloseCommand = value;
				this.RaisePropertyChanged();
			}
		}
	}
}
