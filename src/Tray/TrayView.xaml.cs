/*
 * Tray window code-behind that recomputes IsEnabled whenever the status or action item collections
 * change, and runs AppCommands.OpenMainWindow on a notify icon double-click.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using Atheros.Toolkit.Controls;
using Atheros.Toolkit.Navigability;
using Wcct.Infrastructure;
using Wcct.Services;

namespace Wcct.Tray
{
    /// <summary>
    /// TrayView.xaml 的交互逻辑
    /// </summary>
    public partial class TrayView : TrayableWindow
    {
        /// <summary>
        /// IsEnabled is not recomputed here, so it keeps its initial value until one of the item
        /// collections first changes.
        /// </summary>
        public TrayView()
        {
            InitializeComponent();

            // Share the tray context menu's same NameScope to its parent feed tray window.
            NameScope.SetNameScope(this.trayContextMenu, NameScope.GetNameScope(this));

            ((INotifyCollectionChanged)statusItems.Items).CollectionChanged += StatusItemCollection_CollectionChanged;
            ((INotifyCollectionChanged)actionsItems.Items).CollectionChanged += ActionItemCollection_CollectionChanged;
        }

        private void StatusItemCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ResetIsEnabledProperty();
        }

        private void ActionItemCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ResetIsEnabledProperty();
        }

        private void ResetIsEnabledProperty()
        {
            // Action items alone need more than one entry: no status items and one action gives
            // false, no status items and two actions gives true.
            this.IsEnabled = statusItems.HasItems || (actionsItems.HasItems && actionsItems.Items.Count > 1);
        }

        void NotifyIcon_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AppCommands.OpenMainWindow.Execute(null);
        }
    }
}
