/*
 * Starts the application as a single instance. Run first asks CommandLineService to claim the
 * singleton; a second copy forwards its arguments to the first and shuts down with exit code -1.
 * The copy that owns the singleton runs the base bootstrapper, then opens the command line host
 * and processes its own arguments through it. The overrides supply the logger chosen by the
 * EnableLogging setting, the module catalog, the tray services and the tray view. Stop reverses
 * this: it closes ServiceKit, disposes the logger and finally disposes the command line service.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

using Atheros.Toolkit;
using Atheros.Toolkit.Logging;
using Atheros.Toolkit.Modularity;
using Atheros.Toolkit.Navigability;

using Wcct.Infrastructure;
using Wcct.Management;
using Wcct.Services;
using Wcct.Tray;

namespace Wcct
{
    /// <summary>
    /// An customized concrete implementation of <see cref="Atheros.Toolkit.Bootstrapper"/>.
    /// </summary>
    public sealed class WcctBootstrapper : Bootstrapper
    {
        internal ICommandLineService CommandLineService { get; private set; }

        /// <summary>
        /// Try to initialize and run the bootstrapper, will cause the application to shut down if it can't run.
        /// </summary>
        public override void Run()
        {
            // Skip(1) drops the first element, which is the program path, keeping only the real
            // arguments.
            string[] args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            ICommandLineService clService = Management.CommandLineService.CreateOrSend(args);
            if (clService == null)
            {
                // A null service means the arguments were forwarded to the running copy. Returning
                // here keeps base.Run from starting a second user interface.
                Application.Current.Shutdown(-1);
                return;
            }

            // The order matters: ProcessCommandLine throws InvalidOperationException unless
            // clService.Run has opened the host first.
            base.Run();
            this.CommandLineService = clService;
            clService.Run();
            clService.ProcessCommandLine(args);
        }

        protected override void InitializeLogger(ILogger logger)
        {
            base.InitializeLogger(logger);

            // Subscribed after the base logger setup so the handler can log. It is removed in
            // UninitializeApplicationServices only when the logger is disposable.
            AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
        }

        private void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logging.Error("Bootstrapper.OnCurrentAppDomainUnhandledException: {0}", e.ExceptionObject);
        }

        protected override void InitializeApplicationServices()
        {
            try
            {
                // Reading Current triggers ResourceLoader's static constructor, which creates and
                // registers the instance. A failure there is logged and startup continues.
                Logging.Info("Initialize resource loader: {0}", ResourceLoader.Current);
            }
            catch (Exception ex)
            {
                Logging.Error("Unable to initialize resource loader: {0}", ex);
            }

            TrayDataProvider tray = new TrayDataProvider();
            ServiceKit.Register<ITrayDataService>(tray);

            TrayViewModel appClosableService = new TrayViewModel();
            // CreateView later casts this IAppClosable back to TrayViewModel, so the registered
            // object must stay a TrayViewModel.
            ServiceKit.Register<IAppClosable>(appClosableService);
        }

        private void UninitializeApplicationServices()
        {
            // The logger is taken out of ServiceKit before Close and disposed last, so it outlives
            // the other services.
            ILogger logger = ServiceKit.TryPopInstance<ILogger>();

            ServiceKit.Close();

            IDisposable disposable = logger as IDisposable;
            if(disposable != null)
            {
                AppDomain.CurrentDomain.UnhandledException -= OnAppDomainUnhandledException;
                disposable.Dispose();
            }
        }
        
        public void Stop()
        {
            Logging.Info("Application Exiting...\n\n");

            this.UninitializeApplicationServices();
            
            // Null when Run returned early; the as-cast and the check handle that.
            IDisposable disposable = CommandLineService as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        protected override ILogger CreateLogger()
        {
            // Defaults to 0, which means no logger. 1 gives a trace logger and 2 a file logger.
            // Any other value is read as bit flags into a CompositeLogger: 3 gives trace and file,
            // 4 gives an empty composite, and -1 has both bits set.
            int logCase = Settings.AppGet("EnableLogging", 0);

            switch (logCase)
            {
                case 0:
                {
                    return null;
                }
                case 1:
                {
                    return new TraceLogger();
                }
                case 2:
                {
                    return CreateFileLogger();
                }
                default:
                {
                    CompositeLogger logger = new CompositeLogger();
                    if ((logCase & 1) == 1)
                    {
                        logger.AddLogger(new TraceLogger());
                    }

                    if ((logCase & 2) == 2)
                    {
                        ILogger fileLogger = CreateFileLogger();
                        // File logger creation can fail and return null; the composite then holds
                        // only the trace logger, if bit 1 is set.
                        if (fileLogger != null)
                        {
                            logger.AddLogger(fileLogger);
                        }
                    }

                    return logger;
                }
            }
        }

        private static ILogger CreateFileLogger()
        {
            string filePath = Settings.FileLoggerPath;
            string oldFilePath = Settings.FileLoggerOldPath;

            // Rotates the previous run's log: the old backup is deleted and the current file
            // renamed to it, so exactly one earlier log is kept.
            if (File.Exists(filePath))
            {
                try
                {
                    if (File.Exists(oldFilePath))
                    {
                        File.Delete(oldFilePath);
                    }

                    File.Move(filePath, oldFilePath);
                }
                catch (Exception ex)
                {
                    string msg = string.Format(CultureInfo.CurrentCulture, "CreateLogger -> Unable to save the old log: {0}", ex);
                    // Trace is used because no logger exists yet while the logger is being built.
                    Trace.WriteLine(msg);
                }
            }

            try
            {
                return new FileLogger(Settings.FileLoggerPath);
            }
            catch (Exception ex)
            {
                string msg = string.Format(CultureInfo.CurrentCulture, "CreateLogger -> Unable to create logger: {0}", ex);
                Trace.WriteLine(msg);
            }

            // Null here leaves the application without a file log.
            return null;
        }

        protected override IModuleCatalog CreateModuleCatalog()
        {
            try
            {
                string xmlPath = Settings.ModuleCatalogXmlPath;
                // Any failure, such as a missing or malformed file, yields an empty catalog, so
                // the application starts with no modules.
                return ModuleCatalog.CreateFromXml(xmlPath);
            }
            catch (Exception ex)
            {
                Logging.Error("Unable to load module catalog: {0}", ex);
                return new ModuleCatalog();
            }
        }

        protected override void CreateView()
        {
            TrayView tray = new TrayView();
            // Relies on InitializeApplicationServices having registered a TrayViewModel as
            // IAppClosable.
            TrayViewModel viewModel = (TrayViewModel)ServiceLocator.GetInstance<IAppClosable>();
            viewModel.View = tray;
        }
    }
}
