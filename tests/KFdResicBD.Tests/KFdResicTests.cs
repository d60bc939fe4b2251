using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KFdResicBD;
using Xunit;

namespace KFdResicBD.Tests
{
    /// <summary>Starts the stand-in application server on a free loopback port.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// StringWriter is not thread-safe, so the fixture hands the server a synchronized wrapper,
        /// because concurrent service calls may write to the log at the same time.
        /// </summary>
        public readonly StringWriter Log = new StringWriter();
        public readonly string Server;
        public readonly ServiceHost Host;

        public ServerFixture()
        {
            Server = "127.0.0.1:" + FreePort();
            Host = AppServer.Program.Start(Server, "KFdResic", TextWriter.Synchronized(Log));
        }

        /// <summary>
        /// Binding port 0 makes the operating system choose an unused loopback port; the listener
        /// is stopped so the service host can bind that port next.
        /// </summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Abort drops the host at once, without waiting for client sessions still open from
            // the tests.
            Host.Abort();
        }
    }

    /// <summary>
    /// xUnit creates this class anew for each test and disposes it afterwards, so each test has its
    /// own KFdResic and session on the one shared server.
    /// </summary>
    public class KFdResicTests : IClassFixture<ServerFixture>, IDisposable
    {
        readonly ServerFixture server;
        readonly KFdResic resic = new KFdResic();

        public KFdResicTests(ServerFixture server)
        {
            this.server = server;
            resic.Set_Appserver(server.Server, "KFdResic");
        }

        public void Dispose()
        {
            resic.Dispose();
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, resic.ProgramLogin(new object[] { "usuario" }, out dataOut, out error));
        }

        [Fact]
        public void ConnectAndLogin()
        {
            object dataOut;
            string error;
            Assert.Equal(0, resic.ProgramLogin(new object[] { "usuario", "clave" }, out dataOut, out error));
            // The expected reply is the greeting plus the count of input elements, 2 here for user
            // and password.
            Assert.Equal(new object[] { "Bienvenido usuario", 2 }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void RefusedLoginGivesServerError()
        {
            object dataOut;
            string error;
            // An empty user name is refused with a nonzero code and the server's text in error,
            // not with an exception.
            Assert.NotEqual(0, resic.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no indicado", error);
        }

        [Fact]
        public void FetchRecordsAfterApplyUpdates()
        {
            Login();
            int errorCount, recsOut;
            object ownerData = "";
            object applied = resic.AS_ApplyUpdates("Fetch", new byte[] { 7, 8, 9 }, -1, out errorCount, ref ownerData);
            Assert.Same(DBNull.Value, applied);
            Assert.Equal(0, errorCount);

            object parameters = new object[] { "a", 1 };
            object records = resic.AS_GetRecords("Fetch", -1, out recsOut, 0, "SELECT", ref parameters, ref ownerData);
            Assert.Equal(new byte[] { 7, 8, 9 }, (byte[])records);
            // The count 3 is the stored byte array's length, and ownerData now holds the server's
            // echo of the command text and parameters.
            Assert.Equal(3, recsOut);
            Assert.Equal("\"SELECT\" [\"a\",1]", ownerData);
        }

        [Fact]
        public void GetRecordsNormalizesItsArguments()
        {
            Login();
            int recsOut;
            object ownerData = "";
            object parameters = DBNull.Value;
            // A null CommandText goes out as "" and DBNull parameters as a one-element array
            // holding "", so the echo reads "" [""]; afterwards parameters holds "".
            Assert.Null(resic.AS_GetRecords("Empty", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(0, recsOut);
            Assert.Equal("\"\" [\"\"]", ownerData);
            Assert.Equal("", parameters);

            // A scalar that is not an array is wrapped as a single element, giving [5], and
            // parameters again comes back as "".
            parameters = 5;
            resic.AS_GetRecords("Empty", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            Assert.Equal("\"\" [5]", ownerData);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void OtherProviderCalls()
        {
            Login();
            int errorCount;
            object ownerData = "dueño";
            resic.AS_ApplyUpdates("Names", new byte[] { 1 }, 0, out errorCount, ref ownerData);
            // The provider table is shared by all sessions, so the list may also hold providers
            // stored by other tests; only membership is checked.
            Assert.Contains("Names", ((string)resic.AS_GetProviderNames()).Split(','));
            Assert.Equal("P [\"x\",3]", resic.AS_DataRequest("P", new object[] { "x", 3 }));
            Assert.Equal("P \"dueño\"", resic.AS_GetParams("P", ref ownerData));
            Assert.Equal("P byte[2] 4", resic.AS_RowRequest("P", new byte[] { 1, 2 }, 4, ref ownerData));
            object parameters = 9;
            resic.AS_Execute("P", "UPDATE", ref parameters, ref ownerData);
            // AS_Execute returns nothing, so its result is checked through ownerData.
            Assert.Equal("P \"UPDATE\" 9", ownerData);
        }

        [Fact]
        public void DBNullIsSentAsOneEmptyString()
        {
            Login();
            // DBNull in place of an object[] is sent as { "" }, so the echo holds one empty string
            // and Generic counts 1.
            Assert.Equal("P [\"\"]", resic.AS_DataRequest("P", DBNull.Value));
            object dataOut;
            Assert.Equal(1, resic.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void GenericCall()
        {
            Login();
            object dataOut;
            Assert.Equal(2, resic.Generic(new object[] { "x", 2 }, out dataOut));
            Assert.Equal(new object[] { "x", 2 }, (object[])dataOut);
        }

        [Fact]
        public void ServerDate()
        {
            Login();
            // The server's date is checked within a minute either side, since client and server
            // run on the same clock.
            Assert.InRange(resic.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Login();
            resic.ActualizarSalidas("PRG01");
            // ActualizarSalidas returns nothing, so the test reads the server log; "usuario" there
            // shows the session kept the user from Login.
            Assert.Contains("ActualizarSalidas \"usuario\" \"PRG01\"", server.Log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Login();
            object dataOut;
            resic.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "-x", "A", "usuario", out dataOut);
            Assert.Equal(new object[] { "A/usuario/PRG01 -x", "A/usuario/PRG02 -x" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            Login();
            Assert.Equal(3, resic.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaKeepsTheSessionCompany()
        {
            Login();
            resic.AsignaEmpresa(new object[] { "02" });
            object dataOut;
            string error;
            resic.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Assert.Equal("02", ((object[])dataOut)[0]);
        }

        [Fact]
        public void EjecutarSQL()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(4, resic.EjecutarSQL(new object[] { "SELECT * FROM EMPRESAS" }, out dataOut, out error));
            Assert.Equal("SELECT * FROM EMPRESAS", ((object[])dataOut)[1]);
            Assert.Equal("", error);
        }

        [Fact]
        public void ServerFaultComesBackWithItsText()
        {
            Login();
            object dataOut;
            string error;
            // A FaultException thrown by the server reaches the caller as a COMException carrying
            // the fault's text.
            COMException ex = Assert.Throws<COMException>(() => resic.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL está vacía", ex.Message);
        }

        [Fact]
        public void WrongArgumentType()
        {
            Login();
            object dataOut;
            // A plain string where an object[] is expected makes GenerarRMT throw COMException but
            // AS_DataRequest and Generic throw InvalidCastException.
            Assert.Throws<COMException>(() => resic.GenerarRMT("a"));
            Assert.Throws<InvalidCastException>(() => resic.AS_DataRequest("P", "a"));
            Assert.Throws<InvalidCastException>(() => resic.Generic("a", out dataOut));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login();
            // The class's Dispose runs again after this test, so a second Dispose must not throw
            // for the test to pass.
            resic.Dispose();
            COMException ex = Assert.Throws<COMException>(() => resic.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void DroppedServerGivesInactivityMessage()
        {
            // A separate host on another free port lets the test abort it without stopping the
            // shared fixture's server.
            string address = "127.0.0.1:" + ServerFixture.FreePort();
            ServiceHost host = AppServer.Program.Start(address, "KFdResic", TextWriter.Synchronized(server.Log));
            using (KFdResic dropped = new KFdResic())
            using (KFdResic relogin = new KFdResic())
            {
                dropped.Set_Appserver(address, "KFdResic");
                relogin.Set_Appserver(address, "KFdResic");
                object dataOut;
                string error;
                dropped.ProgramLogin(new object[] { "usuario" }, out dataOut, out error);
                relogin.ProgramLogin(new object[] { "usuario" }, out dataOut, out error);
                // Both clients logged in first, so each has an open session that the abort then
                // breaks.
                host.Abort();
                COMException ex = Assert.Throws<COMException>(() => dropped.BuscarFechaServidor());
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
                // A login that times out is a failure, not the success code 0.
                ex = Assert.Throws<COMException>(() => relogin.ProgramLogin(new object[] { "usuario" }, out dataOut, out error));
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            }
        }
    }
}
