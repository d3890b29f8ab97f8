/*
 * Code-behind for the setup screen; the constructor only builds the layout defined in its markup
 * and adds no behavior of its own.
 */
using PublishingManager6;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
namespace PublishingManager6.Views
{
    /// <summary>
    /// Interaction logic for SetupView.xaml
    /// </summary>
    public partial class SetupView : UserControl
    {
        public SetupView()
        {
            
            InitializeComponent();
        }

    }
}
