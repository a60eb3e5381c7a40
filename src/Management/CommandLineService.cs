/*
 * Makes the first launch in a session the single instance and forwards the arguments of later
 * launches to it. CreateOrSend tries to take a named mutex. The owner gets a service object that,
 * once Run, hosts a CommandProcessor on an unsecured named pipe whose address embeds the session
 * ID, and ProcessCommandLine hands that processor the owner's own arguments. A launch that finds
 * the mutex held sends its arguments to that pipe and gets null. Dispose closes the host and then
 * releases the mutex, which has to happen on the thread that acquired it, because mutex ownership
 * belongs to a thread.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace Wcct.Management
{
    using Wcct.Infrastructure;
    using Wcct.Remoting;
    using Atheros.Toolkit;
    using System.Diagnostics.CodeAnalysis;

    public sealed class CommandLineService : ICommandLineService, IDisposable
    {
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public static ICommandLineService CreateOrSend(string[] args)
        {
            var singleton = CreateSingletonInstance();
            if (singleton != null)
            {
                return new CommandLineService(singleton);
            }
            
            Send(args);
            return null;
        }

        private CommandLineService(Mutex singleton)
        {
            _singleton = singleton;
        }

        public void Run()
        {
            // Run may succeed only once per instance, since it is guarded by the host field;
            // calling it again throws.
            if (_commandProcessorHost != null)
            {
                throw new InvalidOperationException("The command line service has been run already.");
            }

            var commandProcessor = CreateCommandProcessor();
            // Hosting an existing object requires the service to use InstanceContextMode.Single,
            // which CommandProcessor declares.
            _commandProcessorHost = new ServiceHost(commandProcessor, BaseAddress);
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            // The endpoint listens at the base address plus "/cp", which is the same address Send
            // targets from other launches.
            _commandProcessorHost.AddServiceEndpoint(typeof(ICommandProcessor), binding, CpAddress);
            var behavior = new ServiceMetadataBehavior { HttpGetEnabled = false };
            _commandProcessorHost.Description.Behaviors.Add(behavior);
            _commandProcessorHost.Open();
        }

        public void ProcessCommandLine(string[] arguments)
        {
            if (_commandProcessorHost == null)
            {
                throw new InvalidOperationException("The command line service is not running.");
            }

            // The owning instance calls its hosted processor directly in-process instead of going
            // through the pipe.
            var cp = (ICommandProcessor) _commandProcessorHost.SingletonInstance;
            cp.Process(arguments);
        }

        public void Dispose()
        {
            // The host is closed before the mutex is released, so no forwarded command can arrive
            // after another launch could become the owner.
            if (_commandProcessorHost != null)
            {
                _commandProcessorHost.Close();
                _commandProcessorHost = null;
            }

            if (_singleton != null)
            {
                _singleton.ReleaseMutex();
                _singleton.Close();
                _singleton = null;
            }
        }

        private ICommandProcessor CreateCommandProcessor()
        {
            return new CommandProcessor();
        }

        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        private static Uri BaseAddress
        {
            get
            {
                // For session 1, the {0} in the format becomes "1", which gives each session its
                // own pipe address.
                var sid = System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString();
                var address = String.Format(CultureInfo.InvariantCulture, BASE_ADDRESS_FORMAT, sid);
                return new Uri(address);
            }
        }
        
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        private static Uri CpAddress
        {
            get
            {
                var sid = System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString();
                var address = String.Format(CultureInfo.InvariantCulture, CP_ADDRESS_FORMAT, sid);
                return new Uri(address);
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Disposed on service disposing")]
        private static Mutex CreateSingletonInstance()
        {
            var createdOne = false;
            // With initiallyOwned true, the calling thread owns the mutex only if this call
            // created it. If createdOne is false, the mutex already exists, ownership is not taken
            // and the handle is closed.
            var result = new Mutex(true, UID, out createdOne);
            if (createdOne)
            {
                return result;
            }

            result.Close();
            return null;
        }
        
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", 
            Justification = "http://msdn.microsoft.com/en-us/library/aa355056.aspx")]
        private static void Send(string[] args)
        {
            // The security mode None must match the host's binding, or the call fails. After a
            // successful call the proxy is closed; after any failure it is aborted and the
            // exception goes to trace output, as no logger exists in this launch, which then
            // returns.
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
            var address = new EndpointAddress(CpAddress);
            var proxy = new CommandProcessorClient(binding, address);
            try
            {
                proxy.Process(args);
                proxy.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "CommandLineService -> Unable to send the command line: {0}", ex));
                proxy.Abort();
            }
        }

        private Mutex _singleton;
        private ServiceHost _commandProcessorHost;

        // UID should be changed whenever breaking change happens
        private const string UID = "{39EAA3ED-1A26-46B7-90A7-AAFFECE80392}";
        
        private const string BASE_ADDRESS_FORMAT = @"net.pipe://localhost/talvavan/renvotix/service/{0}/539CA1FD-9998-4DFA-8008-AD70C1A273A2";
        private const string CP_ADDRESS_FORMAT = BASE_ADDRESS_FORMAT + @"/cp";
    }
}
