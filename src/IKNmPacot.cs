/*
 * Declares the operations that COM clients can call on the WCF proxy class. Parameters typed
 * object let COM callers pass variants; the implementing class casts them to object[] or reshapes
 * them into object[] before calling the service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPacotBD
{
	[ComVisible(true)]
	[Guid("46F6E5F5-2160-464E-B2ED-B7DE59385D7C")]
	public interface IKNmPacot
	{
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

  
    }
}
