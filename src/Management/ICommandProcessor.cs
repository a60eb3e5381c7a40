/*
 * WCF service contract whose one operation receives command-line arguments.
 */
using System.ServiceModel;

namespace Wcct.Management
{
	[ServiceContract(
		Namespace="http://Talvavan.Atheros.ServiceModel"
	)]
	public interface ICommandProcessor
	{
		[OperationContract]
		void Process(string[] arguments);
	}
}
