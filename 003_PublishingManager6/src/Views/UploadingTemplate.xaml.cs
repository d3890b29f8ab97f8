/*
 * Code-behind for the SummaryGrid user control; its constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PublishingManager6.Views
{
    /// <summary>
    /// Interaction logic for SummaryGrid.xaml
    /// </summary>
    public partial class SummaryGrid : UserControl
    {
        public SummaryGrid()
        {
            InitializeComponent();
        }
    }
}
