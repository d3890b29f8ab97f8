/*
 * Code-behind for an email setup control that keeps a PasswordBox and a text element named
 * Password in step, shows the password area when asked, lets the user pick an HTML file path, and
 * blocks non-digit batch input. Password text flows out on each change and is copied back when the
 * box loads or becomes visible again.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Input;

namespace PM7.Views
{
    /// <summary>
    /// Логика взаимодействия для EmailSetupView.xaml
    /// </summary>
    public partial class EmailSetupView : UserControl
    {
        public EmailSetupView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound, so each edit is copied into Password.Text.
            Password.Text = PasswordBox.Password;
        }

        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Refills the box from Password.Text so a reloaded box shows the stored value.
            PasswordBox.Password = Password.Text;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Click fires before the button's command runs, so the command receives true.
            Save.CommandParameter = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ChangePasswordButtonContainer.Margin = new Thickness(0);
            ChangePassword.Visibility = Visibility.Collapsed;
            PasswordContainer.Visibility = Visibility.Visible;
            TestEmail.Margin = new Thickness(242, 0, 0, 0);
        }
        
        private void ShowPassword_Click(object sender, RoutedEventArgs e)
        {
            // When checked, the masked box hides and Password.Text stays visible; unchecking
            // re-copies any edits made there.
            if (ShowPassword.IsChecked == true)
                PasswordBox.Visibility = Visibility.Collapsed;
            else
            {
                PasswordBox.Visibility = Visibility.Visible;
                PasswordBox.Password = Password.Text;
            }
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog();
            dialog.DefaultExt = ".html";
            dialog.Filter = "HTML documents (.html)|*.html";
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, which is true only when the user confirms a
            // file.
            if (result == true)
            {
                string filename = dialog.FileName;
                ExternalBody.Text = filename;
            }
        }

        private void EmailBatch_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed piece of text must parse as an int, so "7" passes while "a" or "-" is
            // blocked.
            if (!int.TryParse(e.Text, out _))
                e.Handled = true;
        }

        private void TestEmail_Loaded(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext;
        }
    }
}
