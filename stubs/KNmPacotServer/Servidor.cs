// Stand-in for the application server: hosts IKNmPacotWCF on net.tcp over an in-memory SQLite
// database seeded from datos.sql.
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KNmPacotBD.ServiceReference;
using Mono.Data.Sqlite;
using ValreviaDiscovery;

namespace KNmPacotServer
{
    public static class Servidor
    {
        /// <summary>
        /// Opens a fresh database and the service at net.tcp://localhost:puerto/IKNmPacotWCF;
        /// closing or aborting the host returned stops it.
        /// </summary>
        public static ServiceHost Iniciar(int puerto)
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            using (Stream datos = typeof(Servidor).Assembly.GetManifestResourceStream("datos.sql"))
            using (SqliteCommand comando = new SqliteCommand(new StreamReader(datos).ReadToEnd(), conexion))
            {
                comando.ExecuteNonQuery();
            }
            ServicioKNmPacot.Base = conexion;

            ServiceHost host = new ServiceHost(typeof(ServicioKNmPacot), new Uri("net.tcp://localhost:" + puerto));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmPacotWCF), new NetTcpBinding(SecurityMode.None), "IKNmPacotWCF");
            TiposConocidos.Aplicar(endpoint.Contract);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor en " + host.Description.Endpoints[0].Address + "; Enter para terminar");
            // Without a console to read from, it runs until it is ended.
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }
    }
}
