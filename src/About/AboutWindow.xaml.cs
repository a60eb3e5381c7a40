using System.Windows;

using Atheros.Toolkit;

namespace Wcct.About
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// The product details list is declared empty in the XAML.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
