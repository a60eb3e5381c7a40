/*
 * Defines the application-wide commands for opening the main page, exiting, showing the about
 * window and opening help. Each is a DelegateCommand over a static handler that looks services up
 * through ServiceLocator. Exit defers to the registered IAppClosable. Help resolves a localized
 * help file through ResourceLoader and ties the returned help-window handle to the closable's
 * Disposing event, so the handle is disposed when the application is torn down. At most one such
 * Disposing subscription is kept at a time, tracked in a static field.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;

namespace Wcct
{
    using Wcct.Infrastructure;
    using Wcct.Management;
    using Wcct.Services;
    using Wcct.About;
    using Atheros.Toolkit;
    using Atheros.Toolkit.Win32;
    using Atheros.Toolkit.Controls;
    using Atheros.Toolkit.Navigability;

    public static class AppCommands
    {
        public static readonly ICommand OpenMainWindow = new DelegateCommand<object>(OnOpenMainWindow);
        
        public static readonly ICommand Exit = new DelegateCommand<object>(OnExit, CanExit);
        
        public static readonly ICommand About = new DelegateCommand<object>(OnAbout);
        
        /// <summary>
        /// Built once and reused, so each About execution goes through the same expression for the
        /// AboutWindow and AboutWindowModel pair.
        /// </summary>
        private static readonly WindowExpression aboutWindowExpression
            = WindowExpression.Build<AboutWindow, AboutWindowModel>();
        
        public static readonly ICommand Help = new DelegateCommand<object>(OnHelp, CanHelp);
        
        #region Open Main Window
        
        private static void OnOpenMainWindow(object parameter)
        {
            var navigationService = ServiceLocator.GetInstance<INavigationService>(null);
            if (navigationService != null)
            {
                // When no "MainWindowUri" setting exists, the navigator page URI shown here is
                // used.
                var uriString = Settings.AppGet<string>("MainWindowUri", Settings.NavigatorPageUri);
                navigationService.SendOrPostNavigate(uriString); // Show navigator page as main window
            }
        }
        
        #endregion
        
        #region Exit
        
        private static void OnExit(object parameter)
        {
            // Unlike CanExit, this lookup uses the overload without a default and has no null
            // check, so it relies on CanExit having been true.
            var closable = ServiceLocator.GetInstance<IAppClosable>();
            closable.Close();
        }
        
        private static bool CanExit(object parameter)
        {
            // The command is disabled both when no IAppClosable is available and when the
            // available one refuses to close.
            var closable = ServiceLocator.GetInstance<IAppClosable>(null);
            return closable != null && closable.CanClose();
        }
        
        #endregion
        
        #region About
        
        private static void OnAbout(object parameter)
        {
            aboutWindowExpression.ExecuteAndShow();
        }
        
        #endregion
    
        #region Help
        
        private static void OnHelp(object parameter)
        {
            var helpFilePath = Wcct.Services.ResourceLoader.HelpFilePath;
            if(!string.IsNullOrEmpty(helpFilePath))
            {
                try
                {
                    // IntPtr.Zero is passed as the owner handle, so help is opened without a
                    // parent window. Any exception is logged below rather than propagated to the
                    // command.
                    var windowHandle = Atheros.Toolkit.Win32.Help.ShowHelp(IntPtr.Zero, helpFilePath);
                    ResetHelpWindowHandle(windowHandle);
                }
                catch (Exception ex)
                {
                    Logging.Error("Open help document failed: {0}", ex);
                }
            }
        }
        
        private static bool CanHelp(object parameter)
        {
            // HelpFilePath probes the disk on each call, so every CanExecute query repeats the
            // file lookup.
            var helpFilePath = Wcct.Services.ResourceLoader.HelpFilePath;
            return !string.IsNullOrEmpty(helpFilePath);
        }
        
        /// <summary>
        /// Holds the Disposing handler currently subscribed for the latest help window, or null
        /// when none is pending.
        /// </summary>
        private static EventHandler helpDisposingHandler;
        
        /// <summary>
        /// Returns false for a null handle and true once the handle is tied to the closable's
        /// Disposing event.
        /// </summary>
        private static bool ResetHelpWindowHandle(IDisposable windowHandle)
        {
            if (windowHandle == null)
            {
                return false;
            }
        
            var closable = ServiceLocator.GetInstance<IAppClosable>();
        
            // The previous handler is unsubscribed and chained to the new one, so one subscription
            // disposes every help window's handle on Disposing.
            var earlierHandler = helpDisposingHandler;
            if (helpDisposingHandler != null)
            {
                closable.Disposing -= helpDisposingHandler;
                helpDisposingHandler = null;
            }
            
            EventHandler disposingHelpWindow = null;
            // The variable is declared as null first so the lambda can refer to itself and
            // unsubscribe before disposing the handle, which keeps it from running twice.
            disposingHelpWindow =
                (s, e) =>
                {
                    closable.Disposing -= disposingHelpWindow;
                    helpDisposingHandler = null;
                    windowHandle.Dispose();
                    if (earlierHandler != null)
                    {
                        earlierHandler(s, e);
                    }
                };
            closable.Disposing += disposingHelpWindow;
            helpDisposingHandler = disposingHelpWindow;
        
            return true;
        }
        
        #endregion
    }
}
