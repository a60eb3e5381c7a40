using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit.Navigability;

namespace Wcct.Tray
{
    /// <summary>
    /// The menu item which draw a split line.
    /// </summary>
    [ViewRegistration("TraySeparatorMenuItem")]
    [ViewTags("TrayContextMenuItem")]
    [ViewSortHint("X")]
    public partial class TraySeparatorMenuItem : Separator
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TraySeparatorMenuItem()
        {
            InitializeComponent();
        }
    }
}
