namespace PublishingManager5.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SetupView.xaml
    /// </summary>
    public partial class SetupView : UserControl
    {
        public SetupView()
        {
            // The named controls (StartAs, Save and others) are null until this runs.
            this.InitializeComponent();
        }
    }
}
