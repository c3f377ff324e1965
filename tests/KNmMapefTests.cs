/*
 * Each test runs its own AppServer host on a loopback port and drives one KNmMapef client against
 * it, as the Delphi client does. Calls go through two views of the same object: provider calls
 * through Midas.IAppServer, and the other operations on KNmMapef itself. Restarting the host ends
 * the server session but keeps the records, which live in static dictionaries, so every test uses
 * its own provider name. The restart tests show which client calls log in again and repeat
 * themselves, and which ones fail with a COMException that carries the inactivity text.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmMapefBD;
using Xunit;

// Each test drives KNmMapef as the Delphi client does, against the stand-in app server on a free loopback port.
public class KNmMapefTests : IDisposable
{
    /// <summary>
    /// This is the client's message for a call that was not repeated after reconnecting; the tests
    /// check only that an error message ends with it.
    /// </summary>
    const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    readonly string port;
    readonly KNmMapef client = new KNmMapef();
    readonly Midas.IAppServer appServer;
    ServiceHost host;
    object ownerData;
    int errorCount, recsOut;

    public KNmMapefTests()
    {
        // Binding to port 0 lets the OS pick a free port. The listener is stopped before the host
        // opens, so the port is only free if nothing else takes it in between.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = AppServer.Program.Open(port);
        client.Set_Appserver("localhost", port);
        appServer = client;
    }

    public void Dispose()
    {
        // Only the host is aborted, and the client is not disposed. The next test's constructor
        // opens a new host on a new port.
        host.Abort();
    }

    int Login(string user)
    {
        object reply;
        string error;
        return client.ProgramLogin(new object[] { user }, out reply, out error);
    }

    void RestartServer()
    {
        // Abort drops the live session, so the new host has a fresh AppServerService whose
        // loggedIn is false, while Records and Params survive because they are static.
        host.Abort();
        host = AppServer.Program.Open(port);
    }

    object GetRecords(string provider, string commandText, object parameters)
    {
        // A Count of -1 makes the server take int.MaxValue records, which means all of them.
        // parameters is passed by ref, so a value the client reshapes never reaches the caller's
        // variable.
        return appServer.AS_GetRecords(provider, -1, out recsOut, 0, commandText, ref parameters, ref ownerData);
    }

    [Fact]
    public void LogsInWithTheServersReply()
    {
        object reply;
        string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out reply, out error));
        Assert.Equal(new object[] { "Welcome ana", 1 }, reply);
    }

    [Fact]
    public void LoginAfterTheServerHasGoneGivesZeroAndTheError()
    {
        Login("ana");
        host.Abort();
        object reply;
        string error;
        // With the host gone, the login still returns code 0, gives a reply of 0 and reports the
        // failure only through a non-empty error.
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana" }, out reply, out error));
        Assert.Equal(0, reply);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void ReadsThroughAProvider()
    {
        Login("ana");
        appServer.AS_ApplyUpdates("LEER", new object[] { 1, "Ana" }, 0, out errorCount, ref ownerData);
        Assert.Equal(new object[] { new object[] { 1, "Ana" } }, GetRecords("LEER", "select", new object[] { "p", 1 }));
        Assert.Equal(1, recsOut);
        Assert.Contains("LEER", (string)appServer.AS_GetProviderNames());
        Assert.Equal(new object[] { "p", 1 }, appServer.AS_GetParams("LEER", ref ownerData));
        Assert.Equal(new object[] { 7 }, appServer.AS_RowRequest("LEER", new object[] { 7 }, 0, ref ownerData));
        Assert.Equal(new object[] { "d" }, appServer.AS_DataRequest("LEER", new object[] { "d" }));
    }

    [Fact]
    public void ArgumentsAreShapedForTheServer()
    {
        Login("ana");
        appServer.AS_ApplyUpdates("REGLAS", "r", 0, out errorCount, ref ownerData);
        // A scalar parameter of 5 reaches the server wrapped as the array {5}.
        GetRecords("REGLAS", "select", 5);
        Assert.Equal(new object[] { 5 }, appServer.AS_GetParams("REGLAS", ref ownerData));
        // A null command text with DBNull.Value parameters reaches the server as {""}.
        // DBNull.Value given to AS_DataRequest and Generic is also sent as {""}, so Generic
        // returns a length of 1.
        GetRecords("REGLAS", null, DBNull.Value);
        Assert.Equal(new object[] { "" }, appServer.AS_GetParams("REGLAS", ref ownerData));
        Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("REGLAS", DBNull.Value));
        Assert.Equal(new object[] { "d" }, appServer.AS_DataRequest("REGLAS", "d"));
        object output;
        Assert.Equal(1, client.Generic(DBNull.Value, out output));
        Assert.Equal(new object[] { "" }, output);
    }

    [Fact]
    public void WritesThroughAProvider()
    {
        Login("ana");
        // The server returns null from AS_ApplyUpdates, but the client hands back DBNull.Value.
        Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("ESCRIBIR", new object[] { 1, "Ana" }, 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        appServer.AS_ApplyUpdates("ESCRIBIR", new object[] { 2, "Luis" }, 0, out errorCount, ref ownerData);
        Assert.Equal(new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, GetRecords("ESCRIBIR", "", DBNull.Value));
        object parameters = new object[] { new object[] { "p", 1 } };
        appServer.AS_Execute("ESCRIBIR", "update", ref parameters, ref ownerData);
        Assert.Equal(new object[] { new object[] { "p", 1 } }, appServer.AS_GetParams("ESCRIBIR", ref ownerData));
    }

    [Fact]
    public void CallsTheKactusOperations()
    {
        Login("ana");
        object output;
        Assert.Equal(2, client.Generic(new object[] { "a", "b" }, out output));
        Assert.Equal(new object[] { "a", "b" }, output);
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        client.ActualizarSalidas("NOM");
        client.BuscarPathProgramaArreglo(new object[] { "NOM" }, "", "A", "ana", out output);
        Assert.Equal(new object[] { "ana/NOM" }, output);
        Assert.Equal(2, client.GenerarRMT(new object[] { 1, 2 }));
        client.AsignaEmpresa(new object[] { 1 });
    }

    [Fact]
    public void RunsSqlOnTheServer()
    {
        Login("ana");
        object output;
        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "select 1" }, out output, out error));
        Assert.Equal(new object[] { "select 1" }, output);
    }

    [Fact]
    public void ReconnectsAndLogsInAgain()
    {
        Login("ana");
        appServer.AS_ApplyUpdates("RECONECTAR", "r", 0, out errorCount, ref ownerData);
        RestartServer();
        // The read after the restart succeeds without an explicit Login. The client logs in again
        // with the user it stored and repeats the read, and the record written before the restart
        // is still there.
        Assert.Equal(new object[] { "r" }, GetRecords("RECONECTAR", "", DBNull.Value));
    }

    [Fact]
    public void ALoginRefusedOnReconnectIsAComException()
    {
        // The refused login (code 1) is kept as the user to log in with again. After the restart,
        // that repeated login fails, and its pStError becomes the COMException message.
        Login("");
        RestartServer();
        var e = Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("X", "r", 0, out errorCount, ref ownerData));
        Assert.Equal("Login refused: no user", e.Message);
    }

    [Fact]
    public void WritesThatTimeOutAreNotSentAgain()
    {
        Login("ana");
        RestartServer();
        // After a restart, a write is not repeated: the call fails with the inactivity message.
        // The next read reaches the server with "Unknown provider", which proves the write was
        // never stored.
        var update = Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("UNAVEZ", "r", 0, out errorCount, ref ownerData));
        Assert.EndsWith(Inactivity, update.Message);
        Assert.Equal("Unknown provider UNAVEZ", Assert.Throws<COMException>(() => GetRecords("UNAVEZ", "", DBNull.Value)).Message);
        RestartServer();
        object output;
        string error;
        // EjecutarSQL is treated like a write: after a restart it fails instead of being sent
        // again.
        var sql = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "delete" }, out output, out error));
        Assert.EndsWith(Inactivity, sql.Message);
    }

    [Fact]
    public void ErrorsReachTheClientAsComException()
    {
        Login("ana");
        // A FaultException from the server reaches the client as a COMException with the same
        // message text.
        var fault = Assert.Throws<COMException>(() => GetRecords("NINGUNO", "", DBNull.Value));
        Assert.Equal("Unknown provider NINGUNO", fault.Message);
        RestartServer();
        // BuscarFechaServidor is not repeated after a restart either, although it only reads.
        var lost = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        Assert.EndsWith(Inactivity, lost.Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login("ana");
        client.Dispose();
        var closed = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        // After Dispose, the channel throws an ObjectDisposedException, and the client's
        // COMException message starts with that type's full name.
        Assert.StartsWith(typeof(ObjectDisposedException).FullName, closed.Message);
    }
}
