/*
 * Code-behind for the email setup screen. It keeps the masked PasswordBox and the plain Password
 * text field holding the same value in both directions. It can show an empty area for entering a
 * new password, fills ExternalBody with the path of an HTML file the user picks, and blocks
 * non-digit keystrokes in EmailBatch.
 */
using Microsoft.Win32;
using PublishingManager6;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublishingManager6.Views
{
    /// <summary>
    /// Interaction logic for EmailSetupView.xaml
    /// </summary>
    public partial class EmailSetupView : UserControl
    {
        public EmailSetupView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property, so the text field carries the
            // value and every keystroke is copied into it.
            Password.Text = PasswordBox.Password;
        }

        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Password = Password.Text;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // WPF raises Click before it runs the button's command, so the command receives true
            // as its parameter.
            this.Save.CommandParameter = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ChangePasswordButtonContainer.Margin = new Thickness(0);
            // Both copies are cleared, so the new-password area opens empty rather than showing
            // the stored value.
            PasswordBox.Password = "";
            Password.Text = "";
            ChangePassword.Visibility = System.Windows.Visibility.Hidden;
            PasswordContainer.Visibility = System.Windows.Visibility.Visible;
        }

        private void ShowPassword_Click(object sender, RoutedEventArgs e)
        {
            if (ShowPassword.IsChecked == true)
            {
                PasswordBox.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                PasswordBox.Visibility = System.Windows.Visibility.Visible;
                // Edits made while the masked box was hidden raise no PasswordChanged, so the box
                // is refreshed from the text field before it is shown again.
                PasswordBox.Password = Password.Text;
            }
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".html"; // Default file extension
            openFileDialog.Filter = "HTML documents (.html)|*.html"; // Filter files by extension
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                string filename = openFileDialog.FileName;
                ExternalBody.Text= filename;
            }
        }

        private void EmailBatch_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int value;
            // Each typed chunk is checked alone, so "7" passes while "a" or "-" are swallowed by
            // marking the event handled.
            if (!int.TryParse(e.Text, out value))
            {
                e.Handled = true;
            }
        }

    }
}
