// The library's short example: does a COM client's part against a server given on the command line.
using System;
using KFdResicBD;

namespace Client
{
    static class Program
    {
        /// <summary>
        /// Builds console text: an object[] becomes a bracketed list with each element formatted
        /// recursively, a byte[] becomes dash-separated hex pairs (bytes 1,2,3,4 give
        /// "01-02-03-04"), and anything else goes through Convert.ToString, which gives an empty
        /// string for null.
        /// </summary>
        static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null) return "[" + string.Join(", ", Array.ConvertAll(items, Show)) + "]";
            byte[] bytes = value as byte[];
            return bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(value);
        }

        static void Main(string[] args)
        {
            // Exactly three arguments are needed: the server as host:port, the service name and
            // the user; otherwise the example exits with code 2.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: Client.exe host:port service user");
                Environment.Exit(2);
            }
            // A COM client creates this object through the ProgId KFdResicBD.KFdResic.
            using (KFdResic resic = new KFdResic())
            {
                // Points the object at the given server and service before any call that goes to
                // it.
                resic.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                // The user name is the only element sent; a nonzero result ends the example before
                // any other call.
                int login = resic.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + " " + Show(dataOut) + " " + error);
                if (login != 0)
                    return;

                Console.WriteLine("BuscarFechaServidor: " + resic.BuscarFechaServidor());

                // The company set here stays with this session, so it applies to the later calls.
                resic.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("AsignaEmpresa: 01");

                int errorCount;
                object ownerData = "";
                // MaxErrors of -1 is passed through unchanged, and ownerData is passed by
                // reference so the same variable can be reused for AS_GetRecords.
                object applied = resic.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3, 4 }, -1, out errorCount, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + Show(applied) + " errors " + errorCount);

                int recsOut;
                // DBNull stands for no parameters; the tests show KFdResic sends it as one empty
                // string and hands back an empty string in this variable.
                object parameters = DBNull.Value;
                object records = resic.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Show(records) + " records " + recsOut);

                int rows = resic.EjecutarSQL(new object[] { "SELECT * FROM EMPRESAS" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + rows + " " + Show(dataOut) + " " + error);
            }
        }
    }
}
