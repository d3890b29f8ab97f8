/*
 * Sets up the application at startup and catches unhandled UI-thread exceptions. Startup turns the
 * command-line arguments into ApplicationParameters, creates log files, reads and logs the
 * configuration file and registers the dialog service. With no arguments it enters email setup
 * mode. Unhandled exceptions are shown with their stack trace instead of ending the app.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

using PublishingManager5.MainForm;
using PublishingManager5.Tool;
using PM7.Core;
using PM7.Selnorix;
using PublishingManager6;
using ViewService = PM7.Service.ViewService;

namespace PublishingManager5
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {

            // Arguments are parsed first, before any later step reads ApplicationParameters such
            // as ManifestPath.
            ApplicationParameters.ReadApplicationParameters(e.Args);

            PublishingManager5.Tool.LogTool Log = new Tool.LogTool();


            // Setup Crash and log file
           
            Log.TryCreateLogFiles(ApplicationParameters.ManifestPath);

            SetupManager.TryReadingConfigFile();

            Log.LogSettingFile(SetupManager.GetConfigFilePath());

            // One dialog service, asked for as IDialogService and as ViewService.
            ViewService viewService = new ViewService();
            ServiceLocator.Current.RegisterService<IDialogService>(viewService);
            ServiceLocator.Current.RegisterService<ViewService>(viewService);


            // Zero arguments turns on email setup mode; with any arguments this method leaves the
            // flag untouched.
            if (e.Args.Count() == 0)
            {
                ApplicationParameters.EmailSetupMode = true;
                return;
            }
        }

        private void ShowParameters(string[] args)
        {

            StringBuilder s = new StringBuilder();
            s.AppendLine("This version is only for internal testing only.");
            s.AppendLine(args.Count() + " parameters from main program.");

            // For args {"a","b"} the text gets "2 parameters from main program." followed by "Arg
            // 0:a" and "Arg 1:b".
            for (int i = 0; i < args.Count(); i++)
                s.AppendLine("Arg " + i + ":" + args[i]);

            MessageBox.Show(s.ToString(), "Parameters from main program");
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            string message = e.Exception.Message + System.Environment.NewLine + e.Exception.StackTrace;

            MessageBox.Show(message, "Unexpected Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            // Marking the exception handled stops WPF from shutting the application down after it.
            e.Handled = true;
        }
    }
}
