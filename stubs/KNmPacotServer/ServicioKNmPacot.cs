// Stand-in for the application server: the operations of IKNmPacotWCF, one instance a session,
// over the stand-in's database. A provider is a table of that name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPacotBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmPacotServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServicioKNmPacot : IKNmPacotWCF
    {
        public static SqliteConnection Base;

        // The user who logged in on this session.
        string usuario;

        /// <summary>
        /// Runs sql with valores bound in order to its ? marks. Returns at most maximo rows read
        /// (all when -1), each an object[] with null for DBNull, or {rows affected} when the
        /// statement reads nothing.
        /// </summary>
        static object[] Ejecutar(string sql, object[] valores, int maximo = -1)
        {
            lock (Base)
            {
                using (SqliteCommand comando = new SqliteCommand(sql, Base))
                {
                    foreach (object valor in valores)
                    {
                        comando.Parameters.Add(new SqliteParameter { Value = valor ?? DBNull.Value });
                    }
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        if (lector.FieldCount == 0)
                        {
                            return new object[] { lector.RecordsAffected };
                        }
                        List<object> filas = new List<object>();
                        while ((maximo == -1 || filas.Count < maximo) && lector.Read())
                        {
                            object[] fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            filas.Add(fila.Select(valor => valor is DBNull ? null : valor).ToArray());
                        }
                        return filas.ToArray();
                    }
                }
            }
        }

        static string Tabla(string ProviderName)
        {
            return "\"" + ProviderName.Replace("\"", "\"\"") + "\"";
        }

        void ConLogin()
        {
            if (usuario == null)
            {
                throw new FaultException("La sesión no tiene login");
            }
        }

        /// <summary>
        /// This stub reads Delta as an array of rows and only inserts each one. A MIDAS provider
        /// instead receives Delta as a data packet of inserted, modified and deleted records and
        /// applies each kind.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ConLogin();
            ErrorCount = 0;
            List<object> errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Ejecutar("INSERT INTO " + Tabla(ProviderName) + " VALUES (" + string.Join(", ", fila.Select(valor => "?")) + ")", fila);
                }
                catch (SqliteException e)
                {
                    ErrorCount++;
                    errores.Add(e.Message);
                    if (MaxErrors != -1 && ErrorCount > MaxErrors)
                    {
                        break;
                    }
                }
            }
            return ErrorCount == 0 ? null : errores.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            ConLogin();
            string sql = CommandText != "" ? CommandText : "SELECT * FROM " + Tabla(ProviderName);
            object[] filas = Ejecutar(sql, Params, Count);
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            ConLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            ConLogin();
            return Ejecutar("SELECT name FROM sqlite_master WHERE type = 'table'", new object[0])
                .Select(fila => ((object[])fila)[0]).ToArray();
        }

        /// <summary>
        /// This stub gives the table's column names. In MIDAS, AS_GetParams returns the provider's
        /// parameters, not its columns.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            ConLogin();
            lock (Base)
            {
                using (SqliteCommand comando = new SqliteCommand("SELECT * FROM " + Tabla(ProviderName) + " LIMIT 0", Base))
                using (SqliteDataReader lector = comando.ExecuteReader())
                {
                    return Enumerable.Range(0, lector.FieldCount).Select(i => (object)lector.GetName(i)).ToArray();
                }
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            object columna = ((object[])AS_GetParams(ProviderName, ref OwnerData))[0];
            object[] filas = Ejecutar("SELECT * FROM " + Tabla(ProviderName) + " WHERE " + Tabla((string)columna) + " = ?", new object[] { Row });
            return filas.Length == 0 ? null : filas[0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            ConLogin();
            Ejecutar(CommandText, Params as object[] ?? new object[] { Params });
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] filas = Ejecutar("SELECT usuario, nombre FROM usuarios WHERE usuario = ? AND clave = ?", new object[] { pDataIN[0], pDataIN[1] });
            if (filas.Length == 0)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave incorrectos";
                return 1;
            }
            pDataOUT = (object[])filas[0];
            usuario = (string)pDataOUT[0];
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            ConLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            ConLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            ConLogin();
            Ejecutar("INSERT INTO salidas (codprog, usuario, fecha) VALUES (?, ?, ?)", new object[] { pStCodProg, usuario, DateTime.Now });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            ConLogin();
            pDataOUT = pArrPrograma.Select(programa =>
            {
                object[] filas = Ejecutar("SELECT path FROM programas WHERE codprog = ?", new object[] { programa });
                return filas.Length == 0 ? "" : ((object[])filas[0])[0];
            }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            ConLogin();
            object[] filas = Ejecutar("INSERT INTO rmt (datos) VALUES (?); SELECT last_insert_rowid()", new object[] { string.Join("|", pDataIN) });
            return Convert.ToInt32(((object[])filas[0])[0]);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            ConLogin();
            Ejecutar("UPDATE usuarios SET empresa = ? WHERE usuario = ?", new object[] { pDataIN[0], usuario });
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            ConLogin();
            try
            {
                pDataOUT = Ejecutar((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
    }
}
