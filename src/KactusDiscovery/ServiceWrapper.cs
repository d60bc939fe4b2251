using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF client channel of T to the application server at net.tcp://{valueA}/{valueB},
    /// where valueA is the server as host:port and valueB the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
