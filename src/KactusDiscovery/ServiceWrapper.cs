using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates a channel of the service contract T to the application server at the given host and
    /// port, over net.tcp without security; net.tcp gives the session that the contract
    /// requires. No configuration file is read, since a DLL loaded through COM has none.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", host, port, typeof(T).Name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
