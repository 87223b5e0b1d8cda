/*
 * WCF service contract with one operation that returns a string for a name.
 */
using System.ServiceModel;

namespace MXPBridge
    {
    [ServiceContract]
    public interface IHelloWorldService
        {
        [OperationContract]
        string SayHello(string name);
        }
    }
