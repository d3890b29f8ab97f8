/*
 * Code-behind for the logon screen. One button opens a dialog for choosing a manifest file,
 * prefilled with System.Manifest and filtered to .txt, and puts the chosen path into ManifestPath.
 * The other copies the typed password into the shared ApplicationParameters.Password.
 */
using Selnorix;
using Microsoft.Win32;
using PublishingManager6;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using PM7.Core;



namespace PublishingManager6.Views
{
    public partial class LogonView : UserControl
    {

        public LogonView()
        {

            InitializeComponent();
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.FileName = "System.Manifest"; // Default file name
            dlg.DefaultExt = ".txt"; // Default file extension
            dlg.Filter = "Text documents (.txt)|*.txt"; // Filter files by extension
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                ManifestPath.Text = dlg.FileName;
                // Focus returns to the path box only when a file was chosen; a cancelled dialog
                // leaves the box unchanged.
                this.ManifestPath.Focus();
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so the value is copied by hand at click time.
            ApplicationParameters.Password = Password.Password;
        }


    }
}
