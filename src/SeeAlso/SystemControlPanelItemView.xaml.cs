/*
 * View registered as "SystemControlPanelItemView", tagged "SeeAlsoItem" with sort hint "Z"; the
 * constructor only loads XAML.
 */
using Atheros.Toolkit.Navigability;

namespace Wcct.SeeAlso
{
    [ViewTags("SeeAlsoItem")]
    [ViewRegistration("SystemControlPanelItemView")]
    [ViewSortHint("Z")]
    public partial class SystemControlPanelItemView
    {
        public SystemControlPanelItemView()
        {
            InitializeComponent();
        }
    }
}
