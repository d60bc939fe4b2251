/*
 * Declares the COM contract that KFdResic implements under a fixed interface GUID. Each member
 * mirrors a WCF service operation but takes plain object arguments, which the implementation casts
 * to object arrays before forwarding.
 */
using System;
using System.Runtime.InteropServices;

namespace KFdResicBD
{
    [ComVisible(true)]
    [Guid("32D6B88E-4588-4741-AA6E-BC41A9C150F5")]
    public interface IKFdResic
    {
        void Set_Appserver(string server, string service);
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
