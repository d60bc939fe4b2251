// Stand-in for the application server's service: each answer is computed from the request or
// from what earlier calls stored. It runs no SQL and keeps its data in memory.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KFdResicBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class KFdResicService : IKFdResicWCF
    {
        public static TextWriter Log = Console.Out;

        /// <summary>Provider data, shared by all sessions so that it outlives a reconnect.</summary>
        static readonly ConcurrentDictionary<string, object> Providers = new ConcurrentDictionary<string, object>();

        string user, company;

        /// <summary>Writes a value as text: strings quoted, arrays in brackets, byte[] by size.</summary>
        public static string Show(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is byte[]) return "byte[" + ((byte[])value).Length + "]";
            if (value is object[]) return "[" + string.Join(",", ((object[])value).Select(Show)) + "]";
            return value.ToString();
        }

        static void Print(string operation, params object[] args)
        {
            Log.WriteLine(string.Join(" ", new[] { operation }.Concat(args.Select(Show))));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Print("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Print("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object data;
            Providers.TryGetValue(ProviderName, out data);
            RecsOut = data == null ? 0 : data is Array ? ((Array)data).Length : 1;
            OwnerData = Show(CommandText) + " " + Show(Params);
            return data;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Print("AS_DataRequest", ProviderName, Data);
            return ProviderName + " " + Show(Data);
        }

        public object AS_GetProviderNames()
        {
            Print("AS_GetProviderNames");
            return string.Join(",", Providers.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Print("AS_GetParams", ProviderName, OwnerData);
            return ProviderName + " " + Show(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Print("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return ProviderName + " " + Show(Row) + " " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Print("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = ProviderName + " " + Show(CommandText) + " " + Show(Params);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Print("ProgramLogin", pDataIN);
            string name = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = null;
                pStError = "Usuario no indicado";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { "Bienvenido " + user, pDataIN.Length };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Print("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Print("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Print("ActualizarSalidas", user, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Print("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Print("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Print("AsignaEmpresa", pDataIN);
            company = pDataIN[0] as string;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Print("EjecutarSQL", pDataIN);
            string statement = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            if (string.IsNullOrEmpty(statement))
                throw new FaultException("La sentencia SQL está vacía");
            pDataOUT = new object[] { company, statement };
            pStError = "";
            return statement.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }
}
