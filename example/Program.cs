// Plays the Delphi client: connects to the app server, logs in, writes and reads two records.
// Run: mono Example.exe server port user
using System;
using System.Linq;
using KNmMapefBD;

static class Program
{
    /// <summary>
    /// Show prints nested object arrays recursively, so {1, "Ana"} prints as "[1, Ana]". Anything
    /// else goes through Convert.ToString, so null prints as an empty string.
    /// </summary>
    static string Show(object value)
    {
        var items = value as object[];
        return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items.Select(Show)) + "]";
    }

    static int Main(string[] args)
    {
        var server = new KNmMapef();
        Midas.IAppServer appServer = server;
        // Set_Appserver is called with the host (args[0]) and the port (args[1]) before any other
        // call, as in the tests.
        server.Set_Appserver(args[0], args[1]);
        object reply;
        string error;
        int code = server.ProgramLogin(new object[] { args[2] }, out reply, out error);
        Console.WriteLine("ProgramLogin: " + code + " " + Show(reply) + " " + error);
        // A refused login ends the run with exit code 1 before any provider call.
        if (code != 0)
            return 1;
        int errorCount, recsOut;
        // ownerData is shared by ref across all the provider calls. DBNull.Value parameters reach
        // the server as {""}, as KNmMapefTests shows.
        object ownerData = null, parameters = DBNull.Value;
        foreach (var record in new[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } })
        {
            var result = appServer.AS_ApplyUpdates("EMPLEADOS", record, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates " + Show(record) + ": " + result.GetType().Name + ", ErrorCount " + errorCount);
        }
        // A Count of -1 asks for every record stored under EMPLEADOS, including those written by
        // earlier runs, because the server keeps them in memory.
        var records = appServer.AS_GetRecords("EMPLEADOS", -1, out recsOut, 0, null, ref parameters, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " " + Show(records));
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.Dispose();
        return 0;
    }
}
