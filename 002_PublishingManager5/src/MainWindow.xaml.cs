using System;
using System.ComponentModel;
using System.Windows;
using PM7.Core;
using PM7.Selnorix;
using PublishingManager6;
using ViewService = PM7.Service.ViewService;

namespace PublishingManager5.MainForm
{
    /// <summary>
    /// The one window: it shows the workspace, whose current screen stands in MainContainer.
    /// </summary>
    public partial class MainWindow : Window
    {
        WorkspaceViewModel _Workspace = new WorkspaceViewModel();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = _Workspace;

            // The window starts in the state the settings hold.
            WindowState state;
            if (Enum.TryParse(SetupManager.Settings.WindowState, out state))
            {
                WindowState = state;
            }

            // The dialog service navigates through the same workspace.
            ServiceLocator.Current.GetInstance<ViewService>().RegisterMainViewModel(_Workspace);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _Workspace.Run();
        }

        /// <summary>
        /// Closing is the workspace's to decide: its CloseCommand asks, and exits the program
        /// itself when the close goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            _Workspace.CloseCommand.Execute(null);
        }
    }
}
