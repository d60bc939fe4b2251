using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF client channel of T to the application server at net.tcp://{server}/{service},
    /// where server is given as host:port and service is the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + server + "/" + service));
            Channel = factory.CreateChannel();
        }
    }
}
