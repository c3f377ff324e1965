/*
 * Declares the COM-visible contract, fixed by its Guid, that KNmMapef implements: endpoint setup
 * through Set_Appserver, login, and the service calls outside Midas.IAppServer, with arrays typed
 * as plain Object so COM variants can carry them.
 */
using System;
using System.Runtime.InteropServices; 


namespace KNmMapefBD
{
    [ComVisible(true)]
    [Guid("480BBD48-DDF7-4A28-A907-EED496924B3B")] 
    public interface IKNmMapef
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
