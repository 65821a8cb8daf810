using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates a channel of the service contract T to the application server at the host valueA and
    /// the port valueB, over net.tcp without security; net.tcp gives the session that the contract
    /// requires. No configuration file is read, since a DLL loaded through COM has none.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", valueA, valueB, typeof(T).Name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
