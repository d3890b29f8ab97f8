/*
 * Code-behind for the tile status editor control; its constructor only loads the XAML-defined
 * layout.
 */
namespace PublishingManager5.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for TileStatusEditor.xaml
    /// </summary>
    public partial class TileStatusEditor : UserControl
    {
        public TileStatusEditor()
        {
            this.InitializeComponent();
        }
    }
}
