/*
 * Static application commands, each a DelegateCommand bound to a private handler, with Exit and
 * Help also gated by a can-execute check. The navigation, exit and help paths look up their
 * services through ServiceLocator on every call. Help ties disposal of the help window handle to
 * the closable's Disposing event, keeping one subscribed handler in a static field that chains to
 * earlier ones.
 */
using System;
using System.Windows.Input;
using Atheros.Toolkit;
using Atheros.Toolkit.Controls;
using Atheros.Toolkit.Navigability;
using Atheros.Toolkit.Win32;
using Wcct.About;
using Wcct.Infrastructure;
using Wcct.Services;

namespace Wcct
{
    public static class AppCommands
    {
        /// <summary>
        /// Built once at type initialization; every About invocation calls ExecuteAndShow on this
        /// same expression.
        /// </summary>
        private static readonly WindowExpression aboutWindowExpression = WindowExpression.Build<AboutWindow, AboutWindowModel>();

        /// <summary>
        /// 打开应用程序主窗口（欢迎页面）
        /// </summary>
        public static readonly ICommand OpenMainWindow
            = new DelegateCommand<object>(OnOpenMainWindow);

        /// <summary>
        /// 退出应用程序
        /// </summary>
        public static readonly ICommand Exit
            = new DelegateCommand<object>(OnExit, CanExit);

        /// <summary>
        /// 显示关于窗口
        /// </summary>
        public static readonly ICommand About
            = new DelegateCommand<object>(OnAbout);

        /// <summary>
        /// 显示HELP帮助文档
        /// </summary>
        public static readonly ICommand Help
            = new DelegateCommand<object>(OnHelp, CanHelp);


        #region Handler

        private static void OnOpenMainWindow(object parameter)
        {
            INavigationService navigationService = ServiceLocator.GetInstance<INavigationService>(null);
            if (navigationService != null)
            {
                string navigateUri = Settings.AppGet("MainWindowUri", "/RootContent/Go/NavigatorPage");
                navigationService.SendOrPostNavigate(navigateUri);
            }
        }

        private static void OnExit(object parameter)
        {
            // No null check here: this assumes CanExit has already returned true, which requires a
            // registered closable.
            IAppClosable appClosable = ServiceLocator.GetInstance<IAppClosable>();
            (appClosable as IClosable).Close();
        }

        private static bool CanExit(object parameter)
        {
            IAppClosable appClosable = ServiceLocator.GetInstance<IAppClosable>(null);

            // Exit is disabled when no closable is registered or when it reports it cannot close.
            return appClosable != null && (appClosable as IClosable).CanClose();
        }

        private static void OnAbout(object parameter)
        {
            aboutWindowExpression.ExecuteAndShow();
        }

        private static void OnHelp(object parameter)
        {
            string helpFile = ResourceLoader.HelpFilePath;

            // A null or empty path makes this a no-op, matching CanHelp, which disables the
            // command in that case.
            if (!string.IsNullOrEmpty(helpFile))
            {
                try
                {
                    // IntPtr.Zero passes no owner window; the returned handle is handed on so it
                    // is disposed when the closable raises Disposing.
                    IDisposable windowHandle = Atheros.Toolkit.Win32.Help.ShowHelp(IntPtr.Zero, helpFile);

                    ResetHelpWindowHandle(windowHandle);
                }
                catch (Exception ex)
                {
                    // Exceptions from showing the help are logged and swallowed rather than
                    // propagated to the command's invoker.
                    Logging.Error("Open help document failed: {0}", ex);
                }
            }
        }

        private static bool CanHelp(object parameter)
        {
            string helpFile = ResourceLoader.HelpFilePath;

            return !string.IsNullOrEmpty(helpFile);
        }


        /// <summary>
        /// Help 窗口回收问题，当前以主窗口何时Disposed时，回收 Help 窗口资源，由 Win32 函数处理。
        /// </summary>
        private static bool ResetHelpWindowHandle(IDisposable windowHandle)
        {
            // A null handle subscribes nothing and reports false.
            if (windowHandle == null)
            {
                return false;
            }

            IAppClosable closable = ServiceLocator.GetInstance<IAppClosable>();

            EventHandler disposingHelpWindow = null;
            // Only the newest handler stays subscribed. It runs the earlier handler after its own,
            // so every earlier handle is still disposed on shutdown.
            EventHandler earlierHandler = helpDisposingHandler;
            if (helpDisposingHandler != null)
            {
                closable.Disposing -= helpDisposingHandler;
                helpDisposingHandler = null;
            }
            // Example: after three Help opens only the third lambda is subscribed; on Disposing it
            // disposes handle 3, then calls the second lambda (handle 2), which calls the first
            // (handle 1).
            disposingHelpWindow = (s, e) =>
                {
                    // Clearing the field here stops the static field from referencing a handler
                    // that has already run.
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
        private static EventHandler helpDisposingHandler = null;

        #endregion
    }
}
