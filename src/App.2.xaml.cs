/*
 * Runs the application through one bootstrapper created with the App object; explicit-shutdown
 * mode keeps the process alive until Shutdown is called, even with no window open.
 */
using System.Windows;
using System.Windows.Threading;
using Wcct.Infrastructure;

namespace Wcct
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            _bootstrapper.Run();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Exit code -1 skips the bootstrapper's Stop.
            if (e.ApplicationExitCode != -1)
            {
                _bootstrapper.Stop();
            }
            base.OnExit(e);
        }

        private WcctBootstrapper _bootstrapper = new WcctBootstrapper();
    }
}
