/*
 * Logs in to the application server named on the command line through KNmPacot, prints the
 * server's date and its provider names, then prints every row of one provider: the fifth argument
 * if given, or else the first name the server lists.
 */
using System;
using KNmPacotBD;

namespace Ejemplo
{
    /// <summary>
    /// Does the desktop client's part: mono Ejemplo.exe HOST PORT USER PASSWORD [PROVIDER]
    /// </summary>
    static class Ejemplo
    {
        static int Main(string[] args)
        {
            KNmPacot servidor = new KNmPacot();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // ProgramLogin answers 1 on a failed login and puts the reason in error. The program
            // then prints that reason and exits with code 1.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            object[] proveedores = (object[])servidor.AS_GetProviderNames();
            Console.WriteLine("Proveedores: " + string.Join(", ", proveedores));

            string proveedor = args.Length > 4 ? args[4] : (string)proveedores[0];
            int cantidad;
            object parametros = DBNull.Value;
            object propietario = null;
            // Count -1 asks for every row, and parametros starts as DBNull.Value because no
            // parameters are sent.
            object[] filas = (object[])servidor.AS_GetRecords(proveedor, -1, out cantidad, 0, null, ref parametros, ref propietario);
            Console.WriteLine(proveedor + ": " + cantidad + " filas");
            foreach (object[] fila in filas)
            {
                Console.WriteLine("  " + string.Join(" | ", fila));
            }
            servidor.Dispose();
            return 0;
        }
    }
}
