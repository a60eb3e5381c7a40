using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Wcct.Remoting
{
    using Wcct.Infrastructure;
    using Wcct.Management;

    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class CommandProcessorClient : ClientBase<ICommandProcessor>, ICommandProcessor
    {
        public CommandProcessorClient()
        {
        }

        public CommandProcessorClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public CommandProcessorClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public CommandProcessorClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public CommandProcessorClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public void Process(string[] arguments)
        {
            Channel.Process(arguments);
        }
    }
}
