using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit.Navigability;
using Atheros.Toolkit;

using Wcct.Infrastructure;

namespace Wcct.Tray
{
    /// <summary>
    /// Tray menu item which be used to open the main window.
    /// </summary>
    [ViewRegistration("TrayOpenToolMenuItem")]
    [ViewTags("TrayContextMenuItem")]
    public partial class TrayOpenToolMenuItem : MenuItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TrayOpenToolMenuItem()
        {
            InitializeComponent();
        }
    }
}
