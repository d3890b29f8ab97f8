/*
 * Code-behind for the tile status editor; the constructor only builds the layout defined in its
 * markup and nothing else.
 */
using PublishingManager6;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace PublishingManager6.Views
{
    /// <summary>
    /// Interaction logic for TileStatusEditor.xaml
    /// </summary>
    public partial class TileStatusEditor : UserControl
    {
        public TileStatusEditor()
        {
            InitializeComponent();
        }
    }
}
