/*
 * Code-behind for the about window; its constructor only builds the XAML-declared list box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Wcct.About
{
    using Atheros.Toolkit.Controls;

    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
