using System;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

using Atheros.Toolkit;

using Wcct.Remoting;
using Wcct.Infrastructure;

namespace Wcct.Management
{
    /// <summary>
    /// A command line service which process command line argument for other process,
    /// which means the application only process the command line argument once.
    /// </summary>
    public sealed class CommandLineService : ICommandLineService, IDisposable
    {
        /// <summary>
        /// The named mutex is what enforces a single instance. The pipe addresses include the
        /// session id, so each session has its own listener.
        /// </summary>
        private const string UID = "{39EAA3ED-1A26-46B7-90A7-AAFFECE80392}";
        private const string BASE_ADDRESS_FORMAT = "net.pipe://localhost/talvavan/renvotix/service/{0}/539CA1FD-9998-4DFA-8008-AD70C1A273A2";
        private const string CP_ADDRESS_FORMAT = "net.pipe://localhost/talvavan/renvotix/service/{0}/539CA1FD-9998-4DFA-8008-AD70C1A273A2/cp";
        private Mutex _singleton;
        private ServiceHost _commandProcessorHost;

        /// <summary>
        /// Create an instance of the command line service, or send the command line information to other process.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        /// <returns>An instance of command line service or null.</returns>
        public static ICommandLineService CreateOrSend(string[] args)
        {
            Mutex singleton = CreateSingletonInstance();
            if (singleton != null)
            {
                return new CommandLineService(singleton);
            }

            // Otherwise, send the command line to existing instance.
            Send(args);

            return null;
        }

        private CommandLineService(Mutex singleton)
        {
            _singleton = singleton;
        }

        private static Uri BaseAddress
        {
            get
            {
                // For example, session 1 gives ".../service/1/539CA1FD-.../cp" as the endpoint
                // address.
                string sessionId = Process.GetCurrentProcess().SessionId.ToString();
                string uri = string.Format(CultureInfo.InvariantCulture, BASE_ADDRESS_FORMAT, sessionId);
                return new Uri(uri);
            }
        }

        private static Uri CpAddress
        {
            get
            {
                string sessionId = Process.GetCurrentProcess().SessionId.ToString();
                string uri = string.Format(CultureInfo.InvariantCulture, CP_ADDRESS_FORMAT, sessionId);
                return new Uri(uri);
            }
        }

        private static Mutex CreateSingletonInstance()
        {
            bool newed = false;
            // The creator takes ownership at once; newed is false when another process already
            // created the mutex.
            Mutex singleton = new Mutex(true, UID, out newed);
            if (newed)
            {
                return singleton;
            }

            // Only the handle is closed. The mutex is not owned here, so it must not be released.
            singleton.Close();

            return null;
        }

        public void Run()
        {
            if (_commandProcessorHost != null)
            {
                throw new InvalidOperationException("The command line service has been run already.");
            }

            ICommandProcessor cp = CreateCommandProcessor();

            // A singleton instance host lets ProcessCommandLine reach the same processor object
            // that the pipe calls use.
            _commandProcessorHost = new ServiceHost(cp, BaseAddress);

            NetNamedPipeBinding commandProcessorBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            _commandProcessorHost.AddServiceEndpoint(typeof(ICommandProcessor), commandProcessorBinding, CpAddress);

            System.ServiceModel.Description.ServiceMetadataBehavior serviceBehavior = new System.ServiceModel.Description.ServiceMetadataBehavior();
            serviceBehavior.HttpGetEnabled = false;
            _commandProcessorHost.Description.Behaviors.Add(serviceBehavior);

            // Open the host up to start listening for clients.
            _commandProcessorHost.Open();
        }

        public void ProcessCommandLine(string[] arguments)
        {
            if (_commandProcessorHost == null)
            {
                throw new InvalidOperationException("The command line service is not running.");
            }

            ICommandProcessor cp = (ICommandProcessor)_commandProcessorHost.SingletonInstance;
            // The first copy runs its own arguments directly, without going through the pipe.
            cp.Process(arguments);
        }

        public void Dispose()
        {
            if (_commandProcessorHost != null)
            {
                _commandProcessorHost.Close();
                _commandProcessorHost = null;
            }

            if (_singleton != null)
            {
                // ReleaseMutex must run on the thread that created the mutex, or it throws.
                _singleton.ReleaseMutex();
                _singleton.Close();
                _singleton = null;
            }
        }

        private ICommandProcessor CreateCommandProcessor()
        {
            return new CommandProcessor();
        }

        private static void Send(string[] args)
        {
            // Create a channel to the single instance
            NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            EndpointAddress endpointAddress = new EndpointAddress(CpAddress);
            CommandProcessorClient client = new CommandProcessorClient(binding, endpointAddress);

            try
            {
                // Send the command line to the original instance.
                client.Process(args);

                client.Close();
            }
            catch (Exception ex)
            {
                // No logger exists in a copy that only forwards its command line.
                Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "CommandLineService -> Unable to send the command line: {0}", ex));
                client.Abort();
            }
        }
    }
}
