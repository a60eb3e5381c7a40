/*
 * Drives private start-up steps of WcctBootstrapper through reflection and checks what they build
 * from app settings: which logger EnableLogging picks, that the file logger keeps the previous
 * run's log beside the new one, and that the module catalog is read from the ModulesCatalog XML or
 * left empty when that file is missing. Each test writes its settings into the running
 * configuration file. Dispose empties them again and closes ServiceKit, so the next test starts
 * with no registered services and no leftover settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

using Atheros.Toolkit;
using Atheros.Toolkit.Logging;
using Atheros.Toolkit.Modularity;
using Wcct.Infrastructure;
using Xunit;

namespace Wcct.Tests
{
    /// <summary>
    /// Runs the start-up steps of WcctBootstrapper that load without WPF.
    /// </summary>
    public class BootstrapperTests : IDisposable
    {
        private readonly WcctBootstrapper _bootstrapper = new WcctBootstrapper();

        public void Dispose()
        {
            AppSettings.Set("EnableLogging", null);
            AppSettings.Set("ModulesCatalog", null);
            ServiceKit.Close();
        }

        /// <summary>
        /// Finds a non-public instance method by name and invokes it on this test's bootstrapper.
        /// If the name matches nothing, GetMethod returns null and Invoke throws
        /// NullReferenceException. An exception thrown inside the step arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        private object RunStep(string step, params object[] args)
        {
            MethodInfo method = typeof(WcctBootstrapper).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic);
            return method.Invoke(_bootstrapper, args);
        }

        /// <summary>
        /// "0" expects no logger at all, and "1" to "3" each expect the type listed beside them.
        /// </summary>
        [Theory]
        [InlineData("0", null)]
        [InlineData("1", typeof(TraceLogger))]
        [InlineData("2", typeof(FileLogger))]
        [InlineData("3", typeof(CompositeLogger))]
        public void EnableLoggingPicksTheLogger(string enableLogging, Type loggerType)
        {
            AppSettings.Set("EnableLogging", enableLogging);

            ILogger logger = (ILogger)RunStep("CreateLogger");

            // Comparing the result of GetType, or null, lets the "0" case pass when the step
            // returns no logger.
            Assert.Equal(loggerType, logger == null ? null : logger.GetType());
            (logger as IDisposable)?.Dispose();
        }

        [Fact]
        public void FileLoggerKeepsTheLastLogAndWritesTheNewOne()
        {
            // Writing "last run" into the log path before start-up gives the test something to
            // find in FileLoggerOldPath afterwards.
            Directory.CreateDirectory(Settings.AppDataFolder);
            File.WriteAllText(Settings.FileLoggerPath, "last run");
            AppSettings.Set("EnableLogging", "2");

            RunStep("InitializeLogger", RunStep("CreateLogger"));
            // Formatting "{0}" with 1 gives "Started 1". The popped logger is then disposed before
            // the files are read, and because it has left the kit, Close in Dispose will not
            // dispose it a second time.
            Logging.Info("Started {0}", 1);
            ((IDisposable)ServiceKit.TryPopInstance<ILogger>()).Dispose();

            Assert.Equal("last run", File.ReadAllText(Settings.FileLoggerOldPath));
            Assert.EndsWith("[Info] Started 1", File.ReadAllText(Settings.FileLoggerPath).TrimEnd());
        }

        [Fact]
        public void ModuleCatalogIsReadFromXmlOrLeftEmpty()
        {
            string catalogPath = Path.Combine(Path.GetTempPath(), "WcctModules.xml");
            // The module entry is a bare file name. The assertion expects it to resolve against
            // the catalog's own folder, the temp folder.
            File.WriteAllText(catalogPath, "<ModuleCatalog><Module AssemblyFile=\"Extra.dll\" /></ModuleCatalog>");
            AppSettings.Set("ModulesCatalog", catalogPath);
            IModuleCatalog catalog = (IModuleCatalog)RunStep("CreateModuleCatalog");
            Assert.Equal(new[] { Path.Combine(Path.GetTempPath(), "Extra.dll") }, catalog.ModuleFiles);

            // The logger is registered only for the missing-file case, so that the failed read can
            // be checked as exactly one "Error" message.
            RecordingLogger logger = new RecordingLogger();
            ServiceKit.Register<ILogger>(logger);
            AppSettings.Set("ModulesCatalog", catalogPath + ".missing");
            catalog = (IModuleCatalog)RunStep("CreateModuleCatalog");

            Assert.Empty(catalog.ModuleFiles);
            Assert.StartsWith("Error: Unable to load module catalog", logger.Messages.Single());
        }
    }
}
