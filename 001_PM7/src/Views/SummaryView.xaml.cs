using System.Windows;
using System.Windows.Controls;
using PM7.Selnorix;
using PM7.Service;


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

        /// <summary>
        /// Goes back to the upload view through the dialog service's navigation.
        /// </summary>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            ViewService viewService = ServiceLocator.Current.GetInstance<ViewService>();
            viewService.ChangeView(viewService.GetMainViewModel().UploadViewModel);
        }

        private void ItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            ItemsControl root = sender as ItemsControl;
            var context = root.DataContext;
            var itemsSource = root.ItemsSource;
        }
    }
}
