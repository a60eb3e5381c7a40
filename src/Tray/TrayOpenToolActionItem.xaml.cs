/*
 * Tray action item view, tagged "TrayActionItem" with sort hint "Z"; the constructor only loads
 * XAML.
 */
using Atheros.Toolkit.Navigability;

namespace Wcct.Tray
{
    [ViewRegistration("TrayOpenToolActionItem")]
    [ViewTags("TrayActionItem")]
    [ViewSortHint("Z")]
    public partial class TrayOpenToolActionItem
    {
        public TrayOpenToolActionItem()
        {
            InitializeComponent();
        }
    }
}
