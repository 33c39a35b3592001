using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Builds a session channel of contract T to the application server at
    /// net.tcp://servidor:puerto/T's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
            TiposConocidos.Aplicar(fabrica.Endpoint.Contract);
            Channel = fabrica.CreateChannel();
        }
    }
}
