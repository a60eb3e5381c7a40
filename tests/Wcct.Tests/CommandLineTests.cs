/*
 * Checks command-line handling, using recording fakes registered in ServiceKit as ILogger and
 * INavigationService. CommandProcessor hands each uri after "go" to navigation, accepts "quiet"
 * without a warning, and answers an unknown command with a warning only. The first-instance
 * CommandLineService refuses arguments before Run and takes them after it. It also refuses a
 * second Run, and once disposed it lets a new first instance start. The constructor registers the
 * fakes for each test, and Dispose closes the kit.
 */
using System;

using Atheros.Toolkit;
using Atheros.Toolkit.Logging;
using Atheros.Toolkit.Navigability;
using Wcct.Management;
using Xunit;

namespace Wcct.Tests
{
    public class CommandLineTests : IDisposable
    {
        private const string NavigatorPageUri = "/RootContent/Go/NavigatorPage";
        private readonly RecordingLogger _logger = new RecordingLogger();
        private readonly RecordingNavigationService _navigation = new RecordingNavigationService();

        public CommandLineTests()
        {
            ServiceKit.Register<ILogger>(_logger);
            ServiceKit.Register<INavigationService>(_navigation);
        }

        public void Dispose()
        {
            ServiceKit.Close();
        }

        [Fact]
        public void GoNavigatesToEachUriInOrder()
        {
            // Two uris after one "go" should reach navigation in the order given.
            new CommandProcessor().Process(new[] { "go", NavigatorPageUri, "/RootContent/Go/Other" });

            Assert.Equal(new[] { NavigatorPageUri, "/RootContent/Go/Other" }, _navigation.Uris);
        }

        [Fact]
        public void QuietAndUnknownCommandsNavigateNowhere()
        {
            CommandProcessor processor = new CommandProcessor();
            // "QUIET" and, later, "GO" in upper case next to "go" in lower case show that command
            // names match whatever their case.
            processor.Process(new[] { "QUIET", NavigatorPageUri });
            Assert.DoesNotContain(_logger.Messages, m => m.StartsWith("Warn"));

            processor.Process(new[] { "JUMP", NavigatorPageUri });

            Assert.Empty(_navigation.Uris);
            // The warning repeats the whole command line, its words joined by single spaces.
            Assert.Contains("Warn: Unknown command line: JUMP " + NavigatorPageUri, _logger.Messages);
        }

        [Fact]
        public void FirstInstanceHostsTheProcessorThatTakesItsArguments()
        {
            // An empty argument array is enough to become the first instance while no other
            // instance holds the mutex and pipe.
            ICommandLineService service = CommandLineService.CreateOrSend(new string[0]);
            // Before Run there is no processor to take arguments, so ProcessCommandLine throws.
            Assert.Throws<InvalidOperationException>(() => service.ProcessCommandLine(new string[0]));

            service.Run();
            service.ProcessCommandLine(new[] { "GO", NavigatorPageUri });

            Assert.Equal(new[] { NavigatorPageUri }, _navigation.Uris);
            // Run may happen only once per service.
            Assert.Throws<InvalidOperationException>(() => service.Run());

            // Disposing frees the mutex and the pipe, so a new first instance can start.
            ((IDisposable)service).Dispose();
            ICommandLineService next = CommandLineService.CreateOrSend(new string[0]);
            Assert.NotNull(next);
            next.Run();
            ((IDisposable)next).Dispose();
        }
    }
}
