/*
 * Exposes a COM object that forwards each call to a sessioned WCF channel held in com, and turns
 * WCF failures into COMException so COM callers get one error type. Set_Appserver must run first
 * because it builds the channel. ProgramLogin saves its input so that InicializaServer can rebuild
 * the channel from the stored server and port and log in again. AS_ApplyUpdates, AS_GetRecords and
 * EjecutarSQL retry once after a communication failure or timeout. Four other AS_ methods retry
 * only after a communication failure, and the remaining methods never retry. Dispose ends the
 * channel.
 */
using ValreviaDiscovery;
using KNmPacotBD.ServiceReference;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;


namespace KNmPacotBD
{
    [ComVisible(true)]
    [Guid("D81ABFAB-6882-47A0-A775-7FB6279B825B")]
    [ProgId("KNmPacotBD.KNmPacot")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmPacot :  IKNmPacot, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel built by Set_Appserver and replaced on every reconnect. Until it is built, each
        /// forwarding call throws NullReferenceException inside its try, and the catch-all reports
        /// that as a COMException.
        /// </summary>
        IKNmPacotWCF com;
        /// <summary>
        /// Inactivity notice that replaces the exception's own text when a timeout, and in several
        /// methods a communication failure, is reported. It is appended to the exception's type
        /// name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region Variables Globales

        /// <summary>
        /// Login input that ProgramLogin saves and InicializaServer replays. The two fields below
        /// receive the outputs of that replay, and g_Txterror becomes the COMException text when
        /// the replayed login fails.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Last address passed to Set_Appserver, reused by InicializaServer to rebuild the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;

        #endregion



        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. Nothing is
        /// set up here, so Set_Appserver must still be called.
        /// </summary>
        public KNmPacot()
        {

        }
        /// <summary>
        /// Rebuilds the channel and repeats the saved login so that the new session is logged in
        /// before the caller's operation is retried. A login result of 1 throws, and that
        /// COMException replaces the failure that triggered the reconnect.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        #region IAppServer Members

        /// <summary>
        /// A null result is returned as DBNull.Value, which COM interop marshals as a Null variant
        /// rather than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return resultado;
                }
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block, outside the try. If it fails, its WCF
                // exception reaches the caller unwrapped. ErrorCount and OwnerData end up holding
                // what the retried call wrote.
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return resultado;

                }
            }
            catch (TimeoutException)
            {
                // A timeout gets the same reconnect and single retry as a communication failure.
                InicializaServer();
                object resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return resultado;
                }

            }
            catch (Exception e)
            {
                // The type name is joined to the message with no separator, for example
                // "System.InvalidCastException" followed directly by the text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }




        }


        /// <summary>
        /// The service contract takes Params as object[], so the input is reshaped first. DBNull
        /// becomes "" and any non-array value is wrapped: an int 5 becomes {5}, and DBNull ends up
        /// as {""}. A null CommandText is sent as an empty string.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            object[] _Params;
            if (Params is object[])
            {
                _Params = (object[])Params;
            }
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }
            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                // The caller's Params is overwritten with "" instead of receiving the array the
                // service wrote back through _Params.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry sends the same _Params array. As in AS_ApplyUpdates, an exception from
                // the retry is not wrapped.
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return resultado;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }

            
        }


        /// <summary>
        /// DBNull is sent as {""}. Any other value is cast to object[] before the try, so a wrong
        /// type throws InvalidCastException directly to the caller rather than a COMException. A
        /// null Data passes through as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] _Data;
            if (!(Data is DBNull))
            {
                _Data = (object[])Data;
            }
            else
            {
                _Data = new object[1];
                _Data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure reconnects and retries. A timeout below is reported
                // with the inactivity notice instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Follows the same retry rule as AS_DataRequest: one reconnect and retry on a
        /// communication failure, and none on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }

        /// <summary>
        /// OwnerData is passed by ref to both attempts, so after a reconnect the caller sees the
        /// value written by the retried call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }

        /// <summary>
        /// Row is forwarded as received, without the array reshaping that AS_DataRequest applies to
        /// Data.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }

        /// <summary>
        /// Never retries. A communication failure keeps its own message, a timeout is replaced by
        /// the inactivity notice, and Params is forwarded by ref without being reshaped into an
        /// array.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
            
        }
        #endregion
        /// <summary>
        /// Stores the address first so that InicializaServer can rebuild from it later, then swaps
        /// in the Channel of a new ServiceWrapper. On the first call com is null and nothing is
        /// aborted.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            g_servidor = servidor;
            g_puerto = puerto;
            // The channel held before, often faulted, is aborted so its session does not linger.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKNmPacotWCF>(servidor, puerto).Channel;
        }
        /// <summary>
        /// The login input is stored before the call so InicializaServer can replay it on
        /// reconnect. On a dropped connection or timeout this returns 1 with the error text, so
        /// InicializaServer treats it as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] _p_data_out;
                // The input is stored before this cast, so it is kept even when the cast or the
                // call fails. A value that is not object[], including DBNull, throws
                // InvalidCastException, and the catch-all reports it as a COMException.
                int valor = com.ProgramLogin((object[])p_data_in, out _p_data_out, out p_txtError);
                p_data_out = _p_data_out;
                return valor;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Out parameters must be assigned before returning, so 0 is boxed into p_data_out.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }
        /// <summary>
        /// DBNull is sent as {""}. Other values are cast inside the try, so a wrong type surfaces
        /// as a COMException carrying the type name. There is no retry, and both communication
        /// failures and timeouts report the inactivity notice.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            if (pDataIN is DBNull)
            {
                _pDataIN = new object[1];
                _pDataIN[0] = "";
            }
            else
            {
                _pDataIN = (object[])pDataIN;
            }
            try
            {
                object[] _pDataOUT;
                int valor = com.Generic(_pDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return valor;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// From here on, error texts separate the type name from the message with two spaces. None
        /// of these methods reconnects.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Forwards the program code unchanged. Failures are wrapped as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// pArrPrograma must be object[], otherwise the cast fails and is reported as a
        /// COMException. The service's output array is handed back boxed as object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer unchanged. pDataIN must be object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// pDataIN must be object[]. A cast failure surfaces as a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// The return value and pStError come straight from the service and are not inspected here.
        /// pDataIN is cast again on a retry, so a non-array input fails before any call is made.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] _pDataOUT;
                int valor = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return valor;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // If the replayed login fails, InicializaServer's COMException reaches the caller
                // and no retry happens. If the retry itself fails, its exception escapes
                // unwrapped.
                InicializaServer();
                object[] _pDataOUT;
                int valor = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return valor;

            }
            catch (TimeoutException)
            {
                // A timeout gets the same single reconnect and retry as a communication failure.
                InicializaServer();
                object[] _pDataOUT;
                int valor = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return valor;

            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        #region IDisposable Members
        /// <summary>
        /// Does nothing when Set_Appserver was never called. Otherwise it ends the current channel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead, while any other state gets an orderly Close.
                if (((IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion
    }
}
