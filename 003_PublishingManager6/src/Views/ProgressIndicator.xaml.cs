/*
 * Code-behind for a busy indicator control that exposes a ProgressColour brush to its XAML. It
 * runs the "animate" storyboard from its own resources while the control is visible and stops it
 * when the control is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PublishingManager6;
using Selnorix;
namespace PublishingManager6.Views  
{
    /// <summary>
    /// Interaction logic for ProgressIndicator.xaml
    /// </summary>
    public partial class ProgressIndicator : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Registered as attached but used through the instance wrapper below; its default is null.
        /// </summary>
        public static readonly DependencyProperty ProgressColourProperty = DependencyProperty.RegisterAttached(
            "ProgressColour",                   // name of property
            typeof(Brush),                      // property type
            typeof(ProgressIndicator),          // owner type
            new UIPropertyMetadata(null));      // default value
      
        public Brush ProgressColour
        {
            get { return (Brush)GetValue(ProgressColourProperty); }
            set { SetValue(ProgressColourProperty, value); }
        }
        #endregion

        #region Constructor
        public ProgressIndicator()
        {
            InitializeComponent();

            // Makes bindings inside the XAML resolve against this control, for example to
            // ProgressColour.
            this.DataContext = this;
            // start / stop animation when visibility changes
            this.IsVisibleChanged += StartStopAnimation;
        }
        #endregion
       
        #region Methods
        private void StartStopAnimation(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Queued on the dispatcher rather than run inside the event, so the storyboard is
            // started or stopped after this handler returns.
            Dispatcher.BeginInvoke(
                new System.Action(() =>
                {          
                Storyboard storyboard = Resources["animate"] as Storyboard;
                if ((bool)e.NewValue) storyboard.Begin();
                    else storyboard.Stop();
                }));
        }
        #endregion
    }
}
