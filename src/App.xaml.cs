/*
 * Drives the application through WcctBootstrapper. Startup switches to explicit shutdown, so
 * closing windows never ends the process, and then runs the bootstrapper.
 */
using System.Windows;
using System.Diagnostics.CodeAnalysis;

namespace Wcct
{
    using Wcct.Infrastructure;
    using Atheros.Toolkit;
    using Atheros.Toolkit.Navigability;
    
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            _bootstrapper.Run();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // An exit code of -1 skips stopping the bootstrapper, while every other code stops it
            // before the base handling.
            if (e.ApplicationExitCode != -1)
            {
                _bootstrapper.Stop();
            }
            base.OnExit(e);
        }

        private WcctBootstrapper _bootstrapper = new WcctBootstrapper();
    }
}
