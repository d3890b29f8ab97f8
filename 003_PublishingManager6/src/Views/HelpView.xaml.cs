/*
 * Code-behind for the help screen; the constructor only builds the layout defined in its markup
 * and adds no behavior of its own.
 */
using PublishingManager6;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace PublishingManager6.Views
{
    /// <summary>
    /// Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : UserControl
    {
        public HelpView()
        {
            
            InitializeComponent();
        }
      
    }
}
