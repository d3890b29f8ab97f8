using System.Windows.Controls;

namespace PM7.Views
{
    /// <summary>
    /// Логика взаимодействия для ItemStatusView.xaml
    /// </summary>
    public partial class ItemStatusView : UserControl
    {
        public ItemStatusView()
        {
            // Only builds the Root panel and Label from XAML; no other setup.
            InitializeComponent();
        }
    }
}
