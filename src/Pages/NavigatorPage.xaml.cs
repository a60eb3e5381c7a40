/*
 * View code-behind registered under "NavigatorPage"; its constructor only loads the XAML-defined
 * content.
 */
using Atheros.Toolkit.Navigability;

namespace Wcct.Pages
{
    /// <summary>
    /// 欢迎页面
    /// </summary>
    [ViewRegistration("NavigatorPage")]
    public partial class NavigatorPage
    {
        public NavigatorPage()
        {
            InitializeComponent();
        }
    }
}
