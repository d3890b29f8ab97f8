namespace PublishingManager5.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using PublishingManager5.Common;
    using PublishingManager5.Model;
    using PublishingManager5.ViewModels;

    /// <summary>
    /// Interaction logic for TaskStatusEditor.xaml
    /// </summary>
    public partial class TaskStatusEditor : UserControl
    {
        public TaskStatusEditor()
        {
            // Creates TaskprogressBar from the XAML; that field stays null until this call.
            this.InitializeComponent();
        }
    }
}
