/*
 * A tray context menu item view registered by name, tagged for the tray context menu and given
 * sort hint "Y0"; its constructor only loads XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit;
using Atheros.Toolkit.Navigability;

namespace Wcct.Tray
{
    /// <summary>
    /// Interaction logic for TrayHelpMenuItem.xaml
    /// </summary>
    [ViewRegistration("TrayHelpMenuItem")]
    [ViewTags(new[] { "TrayContextMenuItem" })]
    [ViewSortHint("Y0")]
    public partial class TrayHelpMenuItem : MenuItem
    {
        public TrayHelpMenuItem()
        {
            InitializeComponent();
        }
    }
}
