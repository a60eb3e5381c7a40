using System.Windows;

namespace Wcct
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Designer-generated window; it holds only the XAML initialization.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
