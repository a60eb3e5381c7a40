/*
 * Turns a command-line argument array into application actions: the first argument, compared
 * case-insensitively, selects the action and the remaining arguments are passed to it. With no
 * arguments the main window is opened; unknown commands are only logged as warnings.
 */
using System.Linq;
using System.ServiceModel;

using Atheros.Toolkit;
using Atheros.Toolkit.Navigability;

namespace Wcct.Management
{
    /// <summary>
    /// InstanceContextMode.Single makes one processor object serve every service call.
    /// </summary>
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CommandProcessor : ICommandProcessor
    {
        public void Process(string[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
            {
                OnStartup();
                return;
            }

            string commandLine = string.Join(" ", arguments);
            Infrastructure.Logging.Info("CommandProcessor -> Process the command line: {0}", commandLine);
            // Upper-casing with the invariant culture lets "go", "Go" and "GO" all reach the GO
            // case.
            string command = arguments[0].ToUpperInvariant();
            switch (command)
            {
                case "QUIET":
                    OnQuiet();
                    break;

                case "GO":
                    // Example: "GO a b" sends navigation requests for "a" and then "b", one per
                    // argument, in order.
                    OnGoAction(arguments.Skip(1).ToArray());
                    break;

                case "ABOUT":
                    OnAboutAction(arguments.Skip(1).ToArray());
                    break;

                case "EXIT":
                    OnExitAction(arguments.Skip(1).ToArray());
                    break;

                default:
                    Infrastructure.Logging.Warn("Unknown command line: {0}", commandLine);
                    break;
            }
        }

        private void OnStartup()
        {
            // Each command runs only if CanExecute allows it; otherwise the request is dropped
            // without a log entry.
            if (AppCommands.OpenMainWindow.CanExecute(null))
            {
                AppCommands.OpenMainWindow.Execute(null);
            }
        }

        /// <summary>
        /// QUIET is accepted with no action, unlike an empty argument list, which opens the main
        /// window.
        /// </summary>
        private void OnQuiet()
        {
            // Do nothing
        }

        private void OnGoAction(string[] uriStrings)
        {
            var navigationService = ServiceLocator.GetInstance<INavigationService>();
            foreach (var uriString in uriStrings)
            {
                navigationService.SendOrPostNavigate(uriString);
            }
        }

        private void OnAboutAction(string[] args)
        {
            if( AppCommands.About.CanExecute(args) )
            {
                AppCommands.About.Execute(args);
            }
        }

        private void OnExitAction(string[] args)
        {
            if (AppCommands.Exit.CanExecute(args))
            {
                AppCommands.Exit.Execute(args);
            }
        }
    }
}
