/*
 * Builds WCF channel factories for the service and notification contracts over named pipes with
 * streamed transfer, pointed at the URL the caller passes. Callers create channels from the
 * returned factory and own its lifetime.
 */
using System.ServiceModel;
using DBACommon.Logic.Configuration;

namespace DBACommon.Logic.WCF
{
    public class ServiceProxy
    {
        public static ChannelFactory<IDbaService> GetDbaServiceProxy(string serviceUrl)
        {
            // Named pipes reach only processes on the same machine, so serviceUrl has to be a
            // net.pipe address.
            NetNamedPipeBinding binding = new NetNamedPipeBinding { TransferMode = TransferMode.Streamed };

            EndpointAddress remoteAddress = new EndpointAddress(serviceUrl);
            return new ChannelFactory<IDbaService>(binding, remoteAddress);
        }

        public static ChannelFactory<INotificationService> GetNotificationProxy(string notificationUrl)
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding { TransferMode = TransferMode.Streamed };

            EndpointAddress remoteAddress = new EndpointAddress(notificationUrl);
            return new ChannelFactory<INotificationService>(binding, remoteAddress);
        }
    }
}
