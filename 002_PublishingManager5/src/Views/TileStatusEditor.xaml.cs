namespace PublishingManager5.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using PublishingManager5.Common;
    using PublishingManager5.Model;
    using PublishingManager5.ViewModels;

    /// <summary>
    /// Interaction logic for TileStatusEditor.xaml
    /// </summary>
    public partial class TileStatusEditor : UserControl
    {
        public TileStatusEditor()
        {
            // Loads the XAML, which holds only an empty Grid, so no named fields exist.
            this.InitializeComponent();
        }
    }
}
