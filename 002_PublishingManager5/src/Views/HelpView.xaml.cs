/*
 * Code-behind for the help panel; it only loads the content defined in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PublishingManager5.Views
{
    /// <summary>
    ///     Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : UserControl
    {
        #region Constructors and Destructors

        public HelpView()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
