/*
 * Interprets a command line handed to the running instance. No arguments, or an empty array, opens
 * the main page. Otherwise the first argument, upper-cased in the invariant culture, selects QUIET
 * (does nothing), GO, ABOUT or EXIT, and the remaining arguments go to that action. Any other
 * first word is only logged as unknown.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Wcct.Infrastructure;

namespace Wcct.Management
{
    /// <summary>
    /// A single instance is required because CommandLineService hosts an already-created object.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CommandProcessor : ICommandProcessor
    {
        public void Process(string[] arguments)
        {
            if(arguments == null || arguments.Length == 0)
            {
                // Startup
                OnStartup();
                return;
            }

            var argString = String.Join(" ", arguments);
            Logging.Info("CommandProcessor -> Process the command line: {0}", argString);
            // For example, "go /a /b" selects GO and navigates to "/a" and then to "/b".
            switch(arguments[0].ToUpperInvariant())
            {
                case "QUIET":
                    OnQuiet();
                    return;
                case "GO":
                    OnGoAction(arguments.Skip(1).ToArray());
                    return;
                case "ABOUT":
                    OnAboutAction(arguments.Skip(1).ToArray());
                    return;
                case "EXIT":
                    OnExitAction(arguments.Skip(1).ToArray());
                    return;
            }

            Logging.Warn("Unknown command line: {0}", argString);
        }

        private void OnStartup()
        {
            // Opening the main page runs only if the command allows it.
            if(AppCommands.OpenMainWindow.CanExecute(null))
            {
                AppCommands.OpenMainWindow.Execute(null);
            }
        }

        private void OnQuiet()
        {
        }

        private void OnGoAction(string[] uriStrings)
        {
            var navigationService = Atheros.Toolkit.ServiceLocator.GetInstance<Atheros.Toolkit.Navigability.INavigationService>();
            foreach (var uriString in uriStrings)
            {
                navigationService.SendOrPostNavigate(uriString);
            }
        }

        private void OnAboutAction(string[] args)
        {
            // The arguments reach the About command, whose handler ignores its parameter.
            if (AppCommands.About.CanExecute(args))
            {
                AppCommands.About.Execute(args);
            }
        }
        
        private void OnExitAction(string[] args)
        {
            // Exit runs only when CanExit reports that an IAppClosable exists and agrees to close.
            if (AppCommands.Exit.CanExecute(args))
            {
                AppCommands.Exit.Execute(args);
            }
        }
    }
}
