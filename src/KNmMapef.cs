/*
 * Exposes a COM object that forwards the Midas.IAppServer and IKNmMapef calls to a WCF service
 * channel held in com. It converts COM variant arguments into the object[] parameters the contract
 * expects, and turns failures into COMException. Set_Appserver must run first to build the
 * channel. ProgramLogin saves its input so that InicializaServer can rebuild the channel and log
 * in again after a communication failure. Some methods then repeat the call once on the new
 * channel, while the others only report the inactivity message. Dispose closes the channel, or
 * aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KNmMapefBD.ServiceReference;

namespace KNmMapefBD
{
    /// <summary>
    /// AutoDual generates a class interface from the public members, so COM clients can reach the
    /// AS_ methods as well as IKNmMapef; the ProgId and Guid identify the registered class.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmMapefBD.KNmMapef")]
    [Guid("26C3956D-B72D-4590-97C6-1F7CC1F649C1")]
    public class KNmMapef :  IKNmMapef, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy built by Set_Appserver and replaced on each reconnect. It is null until
        /// then, so any call made earlier raises NullReferenceException, which the catch-all clause
        /// reports as a COMException.
        /// </summary>
        private ServiceReference.IAppServerContract com;
        /// <summary>
        /// Last ProgramLogin input, replayed by InicializaServer to log in on a rebuilt channel.
        /// </summary>
        private Object g_data_in; 
        /// <summary>
        /// Receives the output of the reconnect login; only g_Txterror is read, as the exception
        /// text when that login returns 1.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so that a reconnect targets the same host and port.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Spanish inactivity-timeout text asking the user to log in again. It is appended to the
        /// exception type name when a call gives up after a timeout or a lost connection.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmMapef()
        {
        }
        /// <summary>
        /// Forwards the update delta; ErrorCount and OwnerData come back from the service. A null
        /// result becomes DBNull.Value, which COM interop marshals as a null variant instead of an
        /// empty one.
        /// </summary>
        public object AS_ApplyUpdates( string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object p_data_out;
            try
            {
                p_data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (p_data_out == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return p_data_out;
                }
            }
            catch (FaultException excep)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // A service-side fault is reported with its own message and no reconnect.
                throw new COMException(excep.Message);
            }
            catch(CommunicationException)
            {
                    // On a lost connection the channel is rebuilt, the login is repeated and the
                    // call is made once more. An exception from InicializaServer or from the
                    // repeated call leaves this catch without the COMException wrapping, because
                    // sibling catch clauses do not see it.
                    InicializaServer();
                    p_data_out = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                    if (p_data_out == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return p_data_out;
                }
            }
            catch(TimeoutException excep)
            {
                    // A timeout also rebuilds the channel but does not repeat the call; the caller
                    // gets the inactivity message and has to submit again.
                    InicializaServer();
                    throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
         }

        /// <summary>
        /// Normalizes the COM arguments, since the contract takes a non-null CommandText and an
        /// object[] Params.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes "" and then the one-element array {""}. Any other value that
            // is not an array is wrapped, so Params = 5 gives {5}, while an object[] is passed
            // through unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }
            var p_params = new object[1];
            if (Params is object[])
            {
                p_params = (object[]) Params;
            }
            else
            {
                p_params[0] = Params;
            }
            object pDataOUT;
            try
            {
                pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_params, ref OwnerData);
                // Params is reset to "" for the caller, so any values the service writes back into
                // p_params are not returned; OwnerData is returned.
                Params = "";
                return pDataOUT;
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch(CommunicationException)
            {
                    InicializaServer();
                    pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_params, ref OwnerData);
                    Params = "";
                    return pDataOUT;
            }
            catch (TimeoutException)
            {
                // Here a timeout is handled like a lost connection: the channel is rebuilt and the
                // call is repeated once.
                InicializaServer();
                pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p_params, ref OwnerData);
                Params = "";
                return pDataOUT;
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        /// <summary>
        /// Uses the same wrapping as AS_GetRecords: DBNull becomes {""}, an object[] passes
        /// through, and any other value becomes a one-element array. A lost connection triggers a
        /// reconnect and one retry, while a timeout only reports the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, Object Data)
        {
            var p_params = new object[1];
            if (!(Data is DBNull))
            {
                p_params = Data as object[] ?? new object[] { Data };
            }
            else
            {
                p_params[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, p_params);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException)
            {
                    InicializaServer();
                    return com.AS_DataRequest(ProviderName, p_params);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        /// <summary>
        /// After a lost connection it reconnects and retries once, as AS_GetParams and
        /// AS_RowRequest do. A timeout only reports the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch(CommunicationException)
            {
                    InicializaServer();
                    return com.AS_GetProviderNames();
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException)
            {
                    InicializaServer();
                    return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException)
            {
                    InicializaServer();
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                   
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        /// <summary>
        /// Does not reconnect: a lost connection is reported with the channel's own message. Params
        /// and OwnerData carry the service's values back only when the call succeeds.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        /// <summary>
        /// Saves the input before calling, so InicializaServer can replay it later. p_data_in must
        /// be an object[] or null; any other type fails the cast and is reported by the last clause
        /// as a COMException.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError) {
            try
            {
                g_data_in = p_data_in;
                Object[] reply;
                int iRetorn = com.ProgramLogin((Object[])p_data_in, out reply, out p_txtError);
                p_data_out = reply;
                return iRetorn;
            }
            catch(FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                // Connection and timeout failures are not thrown: the caller gets 0, with the
                // message in p_txtError and p_data_out set to 0. A login that fails this way
                // inside InicializaServer therefore returns 0 and raises nothing there.
                p_data_out = 0;
                p_txtError = excep.Message;
                return 0;
            }
            catch (TimeoutException excep)
            {
                p_data_out = 0;
                p_txtError = excep.Message;
                return 0;
            }
            catch(Exception excep)
            {  
                throw new COMException(excep.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes {""}; anything else is cast to object[] before the try. A value of
        /// another type therefore escapes as InvalidCastException instead of COMException. A lost
        /// connection and a timeout both report the inactivity message without reconnecting.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] p_dataIn;
            if (pDataIN is DBNull)
            {
                p_dataIn = new object[1];
                p_dataIn[0] = "";
            }
            else
            {
                p_dataIn = (Object[]) pDataIN;
            }
            try
            {
                object[] pDataOut;
                int iRetorn = com.Generic(p_dataIn, out pDataOut);
                pDataOUT = pDataOut;
                return iRetorn;
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch(TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + excep.Message);
            }
        }

        /// <summary>
        /// Returns the service's DateTime. This method and the wrappers down to AsignaEmpresa never
        /// reconnect, and they join the exception type name and the message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// The cast to object[] runs inside the try, so a value of the wrong type is reported as a
        /// COMException. The service's object[] result is handed to COM as a plain object.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
             out Object pDataOUT)
        {
            try
            {
                object[] pDataOut;
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[]) pDataIN);
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch (CommunicationException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// After a lost connection it reconnects and retries once, like AS_ApplyUpdates. After a
        /// timeout it rebuilds the channel but only reports the inactivity message.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOut;
                 int iRetorn =  com.EjecutarSQL((object[]) pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return iRetorn;
            }
            catch (FaultException excep)
            {
                throw new COMException(excep.Message);
            }
            catch(CommunicationException)
            {
                InicializaServer();
                object[] pDataOut;
                int iRetorn = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return iRetorn;
            }
            catch (TimeoutException excep)
            {
                InicializaServer();
                throw new COMException(excep.GetType().FullName + "  " + Message);
            }
            catch (Exception excep)
            {
                throw new COMException(excep.GetType().FullName + "  " + excep.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel at the saved endpoint and logs in again with the saved ProgramLogin
        /// input, since the contract requires a session. Set_Appserver and ProgramLogin must
        /// already have stored their values. A login result of 1 is raised as a COMException with
        /// the service's error text; any other result lets the caller carry on with the new
        /// channel.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint for later reconnects and builds a new channel through the
        /// KactusDiscovery wrapper, replacing com.
        /// </summary>
        public void Set_Appserver(string host, string port) {
            g_host = host;
            g_port = port;
            com = new KactusDiscovery.ServiceWrapper<IAppServerContract>(host, port).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted WCF channel is aborted, because Close would throw on it; any other channel is
        /// closed normally. The cast relies on the proxy from Set_Appserver implementing
        /// IClientChannel, and com is left set afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                var proxy = (IClientChannel) com;
                if (proxy.State == CommunicationState.Faulted)
                {
                    proxy.Abort();
                }
                else
                {
                    proxy.Close();
                }
            }
        }
    }
}
