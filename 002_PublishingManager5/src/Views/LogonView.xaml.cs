/*
 * Code-behind for the logon panel. One button lets the user pick a manifest file and puts its path
 * in the ManifestPath field, and another copies the entered password into ApplicationParameters.
 */
using System.Windows;
using System.Windows.Controls;

using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using PM7.Core;


namespace PublishingManager5.Views
{
    /// <summary>
    ///     Interaction logic for LogonView.xaml
    /// </summary>
    public partial class LogonView : UserControl
    {
        #region Constructors and Destructors

        public LogonView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // The dialog opens with "System.Manifest" as the file name, but its filter only lists
            // .txt files.
            dlg.FileName = "System.Manifest";
            dlg.DefaultExt = ".txt";
            dlg.Filter = "Text documents (.txt)|*.txt";

            // ShowDialog returns a nullable bool, and only true means a file was confirmed, so
            // cancelling leaves ManifestPath unchanged.
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                this.ManifestPath.Text = dlg.FileName;
                this.ManifestPath.Focus();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ApplicationParameters.Password = this.Password.Password;
        }

        #endregion
    }
}
