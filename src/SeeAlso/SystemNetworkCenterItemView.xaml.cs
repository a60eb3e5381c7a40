/*
 * A user control registered as a view by name, tagged as a see-also item and given sort hint "1";
 * its constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Atheros.Toolkit;
using Atheros.Toolkit.Navigability;
using Wcct.Infrastructure;


namespace Wcct.SeeAlso
{
    /// <summary>
    /// Interaction logic for SystemNetworkCenterItemView.xaml
    /// </summary>
    [ViewRegistration("SystemNetworkCenterItemView")]
    [ViewTags(new[] { "SeeAlsoItem" })]
    [ViewSortHint("1")]
    public partial class SystemNetworkCenterItemView : UserControl
    {
        public SystemNetworkCenterItemView()
        {
            InitializeComponent();
            
        }
    }
}
