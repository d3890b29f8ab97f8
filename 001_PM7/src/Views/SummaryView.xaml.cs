using System.Windows;
using System.Windows.Controls;


namespace PM7.Views
{
    /// <summary>
    /// Логика взаимодействия для SummaryView.xaml
    /// </summary>
    public partial class SummaryView : UserControl
    {
        public SummaryView()
        {
            // Builds the Header text and Log button from XAML; no other setup happens here.
            InitializeComponent();
        }

        private void ItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            ItemsControl root = sender as ItemsControl;
            var context = root.DataContext;
            var itemsSource = root.ItemsSource;
        }
    }
}
