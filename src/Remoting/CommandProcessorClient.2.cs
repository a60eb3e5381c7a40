using System.ServiceModel;

namespace Wcct.Remoting
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CommandProcessorClient : System.ServiceModel.ClientBase<Wcct.Remoting.ICommandProcessor>, Wcct.Remoting.ICommandProcessor
    {
        public CommandProcessorClient()
        {
        }

        public CommandProcessorClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public CommandProcessorClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public CommandProcessorClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public CommandProcessorClient (System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base (binding, remoteAddress)
        {

        }

        public void Process(string[] arguments)
        {
            base.Channel.Process(arguments);
        }
    }
}
