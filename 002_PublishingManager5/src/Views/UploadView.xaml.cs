/*
 * Code-behind for the upload view. Start reveals the error-log and log buttons, and Resume and
 * Pause set the status text to "Uploading" or "Pause".
 */
namespace PublishingManager5.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for UploadView.xaml
    /// </summary>
    public partial class UploadView : UserControl
    {
        public UploadView()
        {
            this.InitializeComponent();
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing in this class hides these buttons again once Start has shown them.
            this.ErrorLogButton.Visibility = Visibility.Visible;
            this.LogButton.Visibility = Visibility.Visible;
        }

        private void ResuemeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Status.Text = "Uploading";
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Status.Text = "Pause";
        }
    }
}
