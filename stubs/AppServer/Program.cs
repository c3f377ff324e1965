// Stand-in for the Kactus application server: a plain in-memory service of the contract that
// KNmMapef calls, so that the project's code can run. Providers and their records live in memory,
// shared by all sessions. Run: mono AppServer.exe [port]
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmMapefBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerContract
    {
        static readonly Dictionary<string, List<object>> Records = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> Params = new Dictionary<string, object>();
        bool loggedIn;

        void CheckLogin()
        {
            if (!loggedIn)
                throw new FaultException("The session has not logged in");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var user = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (user == "")
            {
                pStError = "Login refused: no user";
                return 1;
            }
            loggedIn = true;
            pDataOUT = new object[] { "Welcome " + user, pDataIN.Length };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            if (!Records.ContainsKey(ProviderName))
                Records[ProviderName] = new List<object>();
            Records[ProviderName].Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            if (!Records.ContainsKey(ProviderName))
                throw new FaultException("Unknown provider " + ProviderName);
            AppServerService.Params[ProviderName] = Params;
            var records = Records[ProviderName].Take(Count >= 0 ? Count : int.MaxValue).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            return string.Join(",", Records.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return Params[ProviderName];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            AppServerService.Params[ProviderName] = Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(programa => (object)(pStCodUsua + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    public static class Program
    {
        public static ServiceHost Open(string port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            KnownTypesBehavior.Apply(endpoint);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : "9000";
            var host = Open(port);
            Console.WriteLine("Kactus app server stand-in listening on net.tcp://localhost:" + port + "/");
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
