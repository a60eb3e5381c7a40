using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit.Navigability;
using Atheros.Toolkit;

using Wcct.Generic;
using Wcct.Infrastructure;
using Wcct.Resources;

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
