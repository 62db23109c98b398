/*
 * WCF contract with one parameterless Notify operation that has no return value.
 */
using System.ServiceModel;
using DBACommon.Logic.Configuration;

namespace DBACommon.Logic.WCF
{
    [ServiceContract]
    public interface INotificationService
    {
        [OperationContract]
        void Notify();
    }
}
