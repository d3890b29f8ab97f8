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
            // The log buttons are only revealed here; nothing in this view hides them again.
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

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Ends the process at once with exit code 0, bypassing normal WPF shutdown and window
            // closing events.
            System.Environment.Exit(0);
        }
    }
}
