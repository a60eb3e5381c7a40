/*
 * A tray context menu item view registered by name, tagged for the tray context menu and given
 * sort hint "Y1"; its constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit;
using Atheros.Toolkit.Navigability;

namespace Wcct.Tray
{
    /// <summary>
    /// Interaction logic for TrayAboutMenuItem.xaml
    /// </summary>
    [ViewRegistration("TrayAboutMenuItem")]
    [ViewTags(new[] { "TrayContextMenuItem" })]
    [ViewSortHint("Y1")]
    public partial class TrayAboutMenuItem : MenuItem
    {
        public TrayAboutMenuItem()
        {
            InitializeComponent();
        }
    }
}
