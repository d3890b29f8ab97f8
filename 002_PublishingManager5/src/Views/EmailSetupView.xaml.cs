/*
 * Code-behind for an email settings panel. It keeps a masked password box and a plain Password
 * text control in step, and swaps in empty entry fields when a password change starts. It limits
 * port typing to digits, dots and hyphens, warns when the port is left empty, and turns away the
 * SSL choice by resetting the security selector.
 */
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublishingManager5.Views
{
    /// <summary>
    /// Interaction logic for EmailSetupView.xaml
    /// </summary>
    public partial class EmailSetupView : UserControl
    {
        #region Constructors and Destructors

        public EmailSetupView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// PasswordBox.Password is not a dependency property, so each edit is copied into the
        /// Password text control, which holds the current value.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.Password.Text = this.PasswordBox.Password;
        }

        private void PasswordBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.PasswordBox.Password = this.Password.Text;
        }

        /// <summary>
        /// WPF raises Click before a button runs its command, so Save's command receives true as
        /// its parameter.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this.Save.CommandParameter = true;
        }

        /// <summary>
        /// Both fields are cleared together so neither restores the old password, and the left
        /// margin of 242 moves the test button clear of the newly shown fields.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.ChangePasswordButtonContainer.Margin = new Thickness(0);
            this.PasswordBox.Password = string.Empty;
            this.Password.Text = string.Empty;
            this.ChangePassword.Visibility = Visibility.Collapsed;
            this.PasswordContainer.Visibility = Visibility.Visible;
            this.TestEmail.Margin = new Thickness(242, 0, 0, 0);
        }

        private void ShowPassword_Click(object sender, RoutedEventArgs e)
        {
            if (this.ShowPassword.IsChecked == true)
            {
                this.PasswordBox.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.PasswordBox.Visibility = Visibility.Visible;
                // The text control may have changed while the masked box was hidden, so its value
                // is copied back before masking again.
                this.PasswordBox.Password = this.Password.Text;
            }
        }

        private void SMTPPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text: "587" passes, while "8a" is rejected
            // because of the "a".
            e.Handled = !IsTextAllowed(e.Text);
        }

        private static bool IsTextAllowed(string text)
        {
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void SMTPPort_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.SMTPPort.Text))
            {
                MessageBox.Show("The port number can not be empty", "Error");
            }
        }

        private void Security_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.Security.SelectedValue.ToString() == "SSL")
            {
                MessageBox.Show("The SSL does not support in .NET library", "Warning");
                // Setting index 0 raises SelectionChanged again, this time for the first item.
                this.Security.SelectedIndex = 0;
            }
        }

        #endregion
    }
}
