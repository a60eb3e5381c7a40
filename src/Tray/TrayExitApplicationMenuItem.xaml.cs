/*
 * Code-behind for a MenuItem view tagged "TrayContextMenuItem" with sort hint "Z"; its constructor
 * only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit.Navigability;


namespace Wcct.Tray
{
    [ViewRegistration("TrayExitApplicationMenuItem")]
    [ViewTags("TrayContextMenuItem")]
    [ViewSortHint("Z")]
    public partial class TrayExitApplicationMenuItem : MenuItem
    {
        public TrayExitApplicationMenuItem()
        {
            InitializeComponent();
        }
    }
}
