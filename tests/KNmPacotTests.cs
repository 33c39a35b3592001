using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPacotBD;
using KNmPacotServer;
using Xunit;

namespace KNmPacotBD.Tests
{
    /// <summary>
    /// Each test gets its own stand-in server on a free port of localhost and a KNmPacot connected
    /// and logged in to it, as the desktop client does.
    /// </summary>
    public class KNmPacotTests : IDisposable
    {
        int puerto;
        ServiceHost host;
        KNmPacot servidor = new KNmPacot();
        /// <summary>
        /// Shared OwnerData argument, passed by ref to the AS_ calls that take one.
        /// </summary>
        object propietario = null;

        public KNmPacotTests()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once so that Servidor.Iniciar can bind the same port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Iniciar(puerto);
            servidor.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "admin", "admin123" }, out datos, out error));
            // The login returns the user's row from usuarios: its usuario and nombre columns.
            Assert.Equal(new object[] { "admin", "Administrador" }, (object[])datos);
        }

        /// <summary>
        /// Abort stops the host at once, without waiting for open sessions to close.
        /// </summary>
        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// EjecutarSQL takes the statement in element 0 and the values for its ? marks after it, so
        /// Consultar("... id = ?", 2) sends {"... id = ?", 2}. It asserts the call succeeded and
        /// returns the rows.
        /// </summary>
        object[] Consultar(string sql, params object[] valores)
        {
            object[] entrada = new object[valores.Length + 1];
            entrada[0] = sql;
            valores.CopyTo(entrada, 1);
            object salida;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(entrada, out salida, out error));
            return (object[])salida;
        }

        [Fact]
        public void ProgramLoginConClaveErradaRespondeUnoConElError()
        {
            object datos;
            string error;
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "admin", "mala" }, out datos, out error));
            Assert.Equal("Usuario o clave incorrectos", error);
            Assert.Empty((object[])datos);
        }

        [Fact]
        public void Set_AppserverDeNuevoNoDejaAbiertoElCanalAnterior()
        {
            // Connecting again and logging in must leave only the new channel open.
            servidor.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "admin", "admin123" }, out datos, out error));
            // The pause gives the old connection time to close. Only client-side ends have the
            // server's port as their remote port, so exactly one must remain established.
            System.Threading.Thread.Sleep(300);
            Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
                .Count(conexion => conexion.RemoteEndPoint.Port == puerto && conexion.State == TcpState.Established));
        }

        [Fact]
        public void BuscarFechaServidorDaLaFechaDelServidor()
        {
            // Server and test share one clock, so a minute either way is allowed for call time.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQLDevuelveLasFilasOElErrorDeLaBase()
        {
            Assert.Equal(new object[] { new object[] { "Distribuidora Sur" } }, Consultar("SELECT nombre FROM clientes WHERE id = ?", 2));

            object salida;
            string error;
            // A malformed statement gives 1 and the database's message instead of throwing.
            Assert.Equal(1, servidor.EjecutarSQL(new object[] { "SELEC nada" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void GenericDevuelveLoQueRecibe()
        {
            object salida;
            Assert.Equal(2, servidor.Generic(new object[] { "a", 1 }, out salida));
            Assert.Equal(new object[] { "a", 1 }, (object[])salida);
        }

        [Fact]
        public void ActualizarSalidasRegistraLaSalidaDelUsuario()
        {
            servidor.ActualizarSalidas("VENTAS");
            // The exit row records the program code and the user logged in on this session.
            Assert.Equal(new object[] { new object[] { "VENTAS", "admin" } }, Consultar("SELECT codprog, usuario FROM salidas"));
        }

        [Fact]
        public void BuscarPathProgramaArregloDaElPathDeCadaPrograma()
        {
            object salida;
            servidor.BuscarPathProgramaArreglo(new object[] { "COMPRAS", "OTRO" }, "", "", "admin", out salida);
            // A program with no row in programas gets an empty string in its place, so the output
            // stays aligned with the input.
            Assert.Equal(new object[] { @"C:\Programas\Compras.exe", "" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMTGuardaLosDatosYDevuelveSuId()
        {
            int id = servidor.GenerarRMT(new object[] { "a", "b" });
            // The stored data is the values joined with "|", and the returned id is the row id of
            // the new rmt row.
            Assert.Equal(new object[] { new object[] { "a|b" } }, Consultar("SELECT datos FROM rmt WHERE id = ?", id));
        }

        [Fact]
        public void AsignaEmpresaCambiaLaEmpresaDelUsuario()
        {
            servidor.AsignaEmpresa(new object[] { "07" });
            Assert.Equal(new object[] { new object[] { "07" } }, Consultar("SELECT empresa FROM usuarios WHERE usuario = 'admin'"));
        }

        [Fact]
        public void AS_GetProviderNamesDaLasTablas()
        {
            Assert.Contains("clientes", (object[])servidor.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetRecordsDevuelveComoMucho_CountFilas()
        {
            int cantidad;
            object parametros = DBNull.Value;
            // Count 1 caps the result at one row. The id comes back as 1L because SQLite integers
            // are read as Int64.
            object[] filas = (object[])servidor.AS_GetRecords("clientes", 1, out cantidad, 0, null, ref parametros, ref propietario);
            Assert.Equal(1, cantidad);
            Assert.Equal(new object[] { new object[] { 1L, "Comercial Andina" } }, filas);
        }

        [Fact]
        public void AS_ApplyUpdatesInsertaLasFilasYCuentaLasQueFallan()
        {
            int errores;
            object resultado = servidor.AS_ApplyUpdates("clientes", new object[] { new object[] { 3, "Nueva" } }, -1, out errores, ref propietario);
            // With no errors the stub returns null, which the test expects to arrive as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, resultado);
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { new object[] { "Nueva" } }, Consultar("SELECT nombre FROM clientes WHERE id = 3"));

            // The repeated id 3 is expected to fail. With MaxErrors -1 the batch goes on, so row 4
            // is still inserted, giving the two seeded rows plus 3 and 4.
            resultado = servidor.AS_ApplyUpdates("clientes", new object[] { new object[] { 3, "Repetida" }, new object[] { 4, "Otra" } }, -1, out errores, ref propietario);
            Assert.Equal(1, errores);
            Assert.Single((object[])resultado);
            Assert.Equal(4, Consultar("SELECT * FROM clientes").Length);
        }

        [Fact]
        public void AS_ExecuteEjecutaElComandoConSusParametros()
        {
            object parametros = new object[] { "Cambiada", 1 };
            // The parameters bind in order: "Cambiada" to nombre and 1 to id.
            servidor.AS_Execute("clientes", "UPDATE clientes SET nombre = ? WHERE id = ?", ref parametros, ref propietario);
            Assert.Equal(new object[] { new object[] { "Cambiada" } }, Consultar("SELECT nombre FROM clientes WHERE id = 1"));
        }

        [Fact]
        public void AS_GetParamsDaLasColumnas()
        {
            Assert.Equal(new object[] { "id", "nombre" }, (object[])servidor.AS_GetParams("clientes", ref propietario));
        }

        [Fact]
        public void AS_RowRequestDaLaFilaPedida()
        {
            // The row is found by the table's first column, id, equal to 2.
            Assert.Equal(new object[] { 2L, "Distribuidora Sur" }, (object[])servidor.AS_RowRequest("clientes", 2, 0, ref propietario));
        }

        [Fact]
        public void AS_DataRequestEnviaDBNullComoTextoVacio()
        {
            // The stub returns Data unchanged, so the {""} expected here is what KNmPacot sent in
            // place of DBNull.Value.
            Assert.Equal(new object[] { "" }, (object[])servidor.AS_DataRequest("clientes", DBNull.Value));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            servidor.Dispose();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }

        [Fact]
        public void LosErroresDelServicioLleganComoCOMException()
        {
            int cantidad;
            object parametros = DBNull.Value;
            // The stub's fault for a missing table is expected to arrive as a COMException
            // carrying SQLite's message.
            COMException error = Assert.Throws<COMException>(() => servidor.AS_GetRecords("noexiste", -1, out cantidad, 0, null, ref parametros, ref propietario));
            Assert.Contains("no such table", error.Message);

            // A second client gets its own session, which never logs in, so the stub's login check
            // refuses its call.
            KNmPacot sinLogin = new KNmPacot();
            sinLogin.Set_Appserver("localhost", puerto.ToString());
            error = Assert.Throws<COMException>(() => sinLogin.BuscarFechaServidor());
            Assert.Contains("no tiene login", error.Message);
        }

        [Fact]
        public void TrasReiniciarElServidorReconectaYRepiteElLogin()
        {
            // The restarted host has a new, reseeded database and no session. The client must
            // reconnect and log in again before the call, and it sees the two seeded rows.
            host.Abort();
            host = Servidor.Iniciar(puerto);
            int cantidad;
            object parametros = DBNull.Value;
            object[] filas = (object[])servidor.AS_GetRecords("clientes", -1, out cantidad, 0, null, ref parametros, ref propietario);
            Assert.Equal(2, cantidad);
            Assert.Equal(2, filas.Length);

            // A server that drops every connection makes the repeated login fail.
            host.Abort();
            // Once the host is gone, this listener takes the port and closes the connection it
            // accepts, so the repeated login cannot succeed.
            TcpListener corta = new TcpListener(IPAddress.Loopback, puerto);
            corta.Start();
            corta.AcceptTcpClientAsync().ContinueWith(aceptada => aceptada.Result.Close());
            Assert.Throws<COMException>(() => servidor.AS_GetRecords("clientes", -1, out cantidad, 0, null, ref parametros, ref propietario));
            corta.Stop();
        }
    }
}
