/*
 * Code-behind for the task status editor control; its constructor only loads the XAML-defined
 * layout.
 */
namespace PublishingManager5.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TaskStatusEditor.xaml
    /// </summary>
    public partial class TaskStatusEditor : UserControl
    {
        public TaskStatusEditor()
        {
            this.InitializeComponent();
        }
    }
}
