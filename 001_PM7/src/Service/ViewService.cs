/*
 * Serves as the window's dialog service: it shows message boxes and maps their results to
 * UserDecision values, and it routes view changes to the registered workspace view model's push
 * and pop navigation. RegisterMainViewModel has to be called before ChangeView, because ChangeView
 * dereferences the stored view model for every parameter type it recognises.
 */
using PM7.ViewModel;
using System;
using System.Windows.Controls;
using PM7.Views;
using PM7.Core;
using PublishingManager6;
using WorkingStatusView = PublishingManager5.Views.UploadView;

namespace PM7.Service
{
    public class ViewService : IDialogService
    {
        private ContentControl _MainContainer;
        private WorkingStatusView _MainView;
        private WorkspaceViewModel _MainViewModel;

        /// <summary>
        /// The parameter's runtime type picks the step: a manager or a settings model is pushed and
        /// an upload view model pops. A parameter of any other type, or null, changes nothing.
        /// </summary>
        public void ChangeView(Object parameters)
        {
            // The window has one navigation, the workspace's: a task's summary and the settings are
            // pushed on it, where the window shows them as SummaryView and EmailSetupView, and the
            // upload view is the one they go back to.
            if (parameters is BaseManager)
            {

                BaseManager service = parameters as BaseManager;
                _MainViewModel.PushView(service);
                return;

            }

            if (parameters is UploadViewModel)
            {
                _MainViewModel.PopView();

                return;
            }

            if (parameters is SettingsViewModel)
            {
                SettingsViewModel settingsModel = parameters as SettingsViewModel;

                _MainViewModel.PushView(settingsModel);
            }


        }

        public UserDecision ShowYesNoDialog(String title, String message)
        {
            System.Windows.MessageBoxResult results = System.Windows.MessageBox.Show(message, title, System.Windows.MessageBoxButton.YesNo);
            
            // Any result other than Yes is reported as No.
            if (results == System.Windows.MessageBoxResult.Yes)
            {
                return UserDecision.Yes;
            }

            return UserDecision.No;
            
        }

        public UserDecision ShowYesNoCancelDialog(String title, String message)
        {
            System.Windows.MessageBoxResult results = System.Windows.MessageBox.Show(message, title, System.Windows.MessageBoxButton.YesNoCancel);

            switch (results)
            {
                case System.Windows.MessageBoxResult.Yes:
                    return UserDecision.Yes;

                case System.Windows.MessageBoxResult.No:
                    return UserDecision.No;

                case System.Windows.MessageBoxResult.Cancel:
                    return UserDecision.Cancel;
            }

            // Reached only for results outside the three cases, and these are also treated as
            // Cancel.
            return UserDecision.Cancel;

        }


        public void ShowConfirmDialog(String title, String message)
        {
            System.Windows.MessageBox.Show(message, title, System.Windows.MessageBoxButton.OK);      
        }

        public void RegisterMainContainer(ContentControl container)
        {
            _MainContainer = container;
        }

        /// <summary>
        /// A control of any other type is ignored, and the previously registered view is kept.
        /// </summary>
        public void RegisterMainView(UserControl control)
        {
            WorkingStatusView view = control as WorkingStatusView;

            if (view != null)
            {
                _MainView = view;
            }

        }

        public void RegisterMainViewModel(WorkspaceViewModel viewmodel)
        {
            _MainViewModel = viewmodel;
        }

        public WorkspaceViewModel GetMainViewModel()
        {
            return _MainViewModel;
        }

    }

}
