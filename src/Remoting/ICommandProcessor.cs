using System.ServiceModel;

namespace Wcct.Remoting
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace="http://Talvavan.Atheros.ServiceModel", ConfigurationName="Wcct.Remoting.ICommandProcessor")]
    public interface ICommandProcessor
    {
        [OperationContract(Action="http://Talvavan.Atheros.ServiceModel/ICommandProcessor/Process", ReplyAction="http://Talvavan.Atheros.ServiceModel/ICommandProcessor/ProcessResponse")]
        void Process(string[] arguments);
    }
}
