using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace KNmCosagBD.Tests
{
    public class KNmCosagTests : IClassFixture<StandInServer>
    {
        readonly StandInServer server;

        public KNmCosagTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheServersError()
        {
            var client = new KNmCosag();
            client.Set_Appserver("localhost", server.Port);
            object dataOut;
            string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
            // The server refuses an empty user with status 1 and its message, which comes back in
            // error rather than as an exception.
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "secreto" }, out dataOut, out error));
            Assert.Equal("Debe ingresar un usuario", error);
            // A plain string in place of the login data array ends in a COMException.
            Assert.Throws<COMException>(() => client.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void ProgramLoginReturnsTheConnectionErrorWhenTheServerIsGone()
        {
            // Under Mono the channel connects in Set_Appserver, so the server goes away after a first login.
            using (var gone = new StandInServer())
            {
                var client = gone.LoggedIn();
                gone.Stop();
                object dataOut;
                string error;
                // With the server process killed, the login returns status 1 and puts the
                // connection failure in error instead of throwing.
                Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void AppliedUpdatesComeBackFromGetRecords()
        {
            var client = server.LoggedIn();
            var delta = Encoding.UTF8.GetBytes("datos");
            object ownerData = "", parameters = DBNull.Value;
            int errorCount, recsOut;
            Assert.Same(DBNull.Value, client.AS_ApplyUpdates("Records", delta, 0, out errorCount, ref ownerData));
            // CommandText is null and Params is DBNull here; the delta stored under Records comes
            // back byte for byte, and RecsOut is 1 because the provider was found.
            Assert.Equal(delta, client.AS_GetRecords("Records", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            // Whatever Params holds before the call, here 5, it holds an empty string afterwards.
            parameters = 5;
            Assert.Equal(delta, client.AS_GetRecords("Records", -1, out recsOut, 0, "", ref parameters, ref ownerData));
            Assert.Equal("", parameters);
        }

        [Fact]
        public void ProviderNamesAndParamsComeFromTheServer()
        {
            var client = server.LoggedIn();
            object ownerData = "dueño";
            int errorCount;
            client.AS_ApplyUpdates("Names", new byte[] { 1 }, 0, out errorCount, ref ownerData);
            // The shared server joins every provider name with commas, those of other tests
            // included, so the list is split and searched rather than compared.
            Assert.Contains("Names", ((string)client.AS_GetProviderNames()).Split(','));
            Assert.Equal("dueño", client.AS_GetParams("Names", ref ownerData));
        }

        [Fact]
        public void RowAndDataRequestsReachTheServer()
        {
            var client = server.LoggedIn();
            object ownerData = "";
            Assert.Equal(new byte[] { 7 }, client.AS_RowRequest("Rows", new byte[] { 7 }, 0, ref ownerData));
            // DBNull as Data reaches the server as one empty string, which joins to "", while an
            // array is joined element by element to "a,b".
            Assert.Equal("", client.AS_DataRequest("Rows", DBNull.Value));
            Assert.Equal("a,b", client.AS_DataRequest("Rows", new object[] { "a", "b" }));
        }

        [Fact]
        public void ExecuteKeepsItsParams()
        {
            var client = server.LoggedIn();
            object parameters = new byte[] { 3, 4 }, ownerData = "", none = DBNull.Value;
            int recsOut;
            client.AS_Execute("Execute", "update", ref parameters, ref ownerData);
            // AS_Execute stored its Params under the provider, so reading that provider returns
            // the bytes passed in.
            Assert.Equal(new byte[] { 3, 4 }, client.AS_GetRecords("Execute", -1, out recsOut, 0, "", ref none, ref ownerData));
        }

        [Fact]
        public void OwnCallsReachTheServer()
        {
            var client = server.LoggedIn();
            object dataOut;
            string error;
            // DBNull as input reaches Generic as a one-element array holding "", so the server
            // reports length 1 and echoes { "" }.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(2, client.GenerarRMT(new object[] { "a", "b" }));
            client.BuscarPathProgramaArreglo(new object[] { "nomina" }, "/programas", "A", "ana", out dataOut);
            // The server builds the path with Path.Combine, so the expected value is built the
            // same way to match the platform's separator.
            Assert.Equal(new object[] { Path.Combine("/programas", "nomina") }, dataOut);
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, dataOut);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL está vacía", error);
            // Server and test share one machine, so the server's time falls within a minute either
            // way of the test's.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            client.ActualizarSalidas("P01");
            client.AsignaEmpresa(new object[] { "E01" });
        }

        [Fact]
        public void ServerFaultBecomesComException()
        {
            var client = new KNmCosag();
            client.Set_Appserver("localhost", server.Port);
            object dataOut;
            var e = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
            // This session never logged in, so the server faults, and the client raises that fault
            // as a COMException that carries the server's message.
            Assert.Contains("ProgramLogin", e.Message);
        }

        [Fact]
        public void RetryingCallReconnectsAndLogsInAgain()
        {
            using (var restarted = new StandInServer())
            {
                // The client's channel was opened to the first process, so after the restart its
                // next call has to reconnect and log in again.
                var client = restarted.LoggedIn();
                restarted.Stop();
                restarted.Start();
                // Another session writes to the new server, so the answer can only come from it.
                object ownerData = "", parameters = DBNull.Value;
                int errorCount, recsOut;
                var other = restarted.LoggedIn();
                other.AS_ApplyUpdates("Reconnect", new byte[] { 9 }, 0, out errorCount, ref ownerData);
                Assert.Equal(new byte[] { 9 }, client.AS_GetRecords("Reconnect", -1, out recsOut, 0, "", ref parameters, ref ownerData));
                // A delta or statement that times out may have reached the server, so it is not sent again:
                // the server resumes past the minute of the send timeout, when a call sent again would get through.
                restarted.Signal("STOP");
                object dataOut;
                string error;
                var sent = new[]
                {
                    Task.Run(() => Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Reconnect", new byte[] { 8 }, 0, out errorCount, ref ownerData))),
                    Task.Run(() => Assert.Throws<COMException>(() => other.EjecutarSQL(new object[] { "delete" }, out dataOut, out error))),
                };
                // Both calls run at once, so they wait out the one-minute send timeout together,
                // and 90 seconds leaves room for both to fail before the server resumes.
                Task.WaitAll(sent, TimeSpan.FromSeconds(90));
                restarted.Signal("CONT");
                // Assert.Throws returns the exception, so each task's Result holds the message the
                // client gave for its timed-out call.
                Assert.All(sent, call => Assert.Contains("ingrese nuevamente", call.Result.Message));
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            var client = server.LoggedIn();
            client.Dispose();
            object dataOut;
            // After Dispose the channel is closed, so even a call that needs no server state fails
            // with a COMException.
            Assert.Throws<COMException>(() => client.Generic(DBNull.Value, out dataOut));
        }
    }
}
