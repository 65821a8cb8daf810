/*
 * Exposes a remote service to COM clients: each public method forwards its arguments to a WCF
 * channel typed by IKNmCosagWCF and turns failures into COMException. Set_Appserver has to run
 * first, because it opens the channel and keeps the host and port. ProgramLogin keeps its input,
 * so after a CommunicationException several calls can have InicializaServer reopen the channel,
 * replay that login and repeat the call once. COM variants such as DBNull or single values are
 * reshaped into object[] before they are sent. Dispose closes the channel, or aborts it if it has
 * faulted.
 */
using KactusDiscovery;
using KNmCosagBD.ServiceReference;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmCosagBD
{
    /// <summary>
    /// AutoDual makes COM generate a dual class interface with every public method, including the
    /// AS_ methods that IKNmCosag leaves out, and the ProgId lets late-bound clients create the
    /// class by name.
    /// </summary>
    [ComVisible(true)]
    [Guid("2B00D360-342A-41C6-8E7D-87E087716E55")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmCosagBD.KNmCosag")]
    public class KNmCosag : IKNmCosag, Midas.IAppServer, IDisposable
    {
        #region Declaración de las variables globales
        /// <summary>
        /// The channel that every call goes through. It stays null until Set_Appserver runs, so any
        /// call made before then fails inside its try and comes back as a COMException.
        /// </summary>
        IKNmCosagWCF com;
        /// <summary>
        /// Appended to an exception's type name when a call times out or loses its connection, so
        /// the COM caller sees the type followed by this text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The input of the last ProgramLogin call, replayed by InicializaServer when it
        /// reconnects.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// Filled by the replayed login in InicializaServer; g_Txterror is the text raised when
        /// that login returns 1.
        /// </summary>
        object g_data_out = null;
        string g_Txterror = null;
        /// <summary>
        /// Host and port kept by Set_Appserver so that InicializaServer can build a new channel to
        /// the same endpoint.
        /// </summary>
        string g_host = null;
        string g_port = null;

        #endregion


        /// <summary>
        /// Opens no channel; a COM client creates the object and then calls Set_Appserver.
        /// </summary>
        public KNmCosag()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port and then logs in again. A call that
        /// reaches it from a catch clause is not handled again by that clause's sibling catches, so
        /// anything it throws leaves the caller unchanged.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A status of 1 from the login, also returned after a connection or timeout failure, is
            // treated as failure and its error text is raised; any other status lets the retry go
            // ahead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        /// <summary>
        /// Stores the connection values so a reconnect can reuse them, then replaces the current
        /// channel with a new one. The previous channel is aborted, as it may have faulted.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((IClientChannel)com).Abort();
            // Dispose and Set_Appserver cast this channel to IClientChannel, so the object
            // returned by Channel must implement it.
            com = new ServiceWrapper<IKNmCosagWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends a delta to the service and returns its result. A connection failure gets one
        /// reconnect and one resend, while a timeout is raised without a resend.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay ahead of
            // the CommunicationException one. That order keeps errors reported by the service from
            // setting off a reconnect.
            try
            {

                var returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is handed back as DBNull.Value instead of a null reference.
                if (returnValue == null)
                {
                    return DBNull.Value;
                }
                return returnValue;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Reopens the channel and logs in again with the stored input, then repeats the
                // call once with the same arguments.
                InicializaServer();
                var returnValue = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (returnValue == null)
                {
                    return DBNull.Value;
                }
                return returnValue;
            }
            catch (TimeoutException timeProblem)
            {
                // A delta that timed out may already have been applied, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, giving text such as
                // "System.InvalidCastException" directly followed by the message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Normalises the COM arguments into the shape the service expects, then fetches records. A
        /// connection failure or a timeout each get one reconnect and one repeat.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull Params becomes "" and is then wrapped below, so the service receives a
            // one-element array holding "".
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] objects;
            // An object[] is sent as it is. Any other value is wrapped in a one-element array, so
            // Params = 5 is sent as { 5 }.
            if (Params is object[] && !(Params is DBNull))
            {
                objects = (object[])Params;
            }
            else
            {
                objects = new object[1];
                objects[0] = Params;
            }


            try
            {
                var returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objects, ref OwnerData);
                // Whatever the service writes back into objects is not copied to the caller;
                // Params always returns as "".
                Params = "";
                return returnValue;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objects, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timed-out read is retried after the reconnect, as
                // repeating a read leaves the data unchanged.
                InicializaServer();
                var returnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objects, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Forwards a data request. Data must be DBNull or an object[]; DBNull is sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objects;
            // This cast runs before the try, so a value that is not an object[] escapes as
            // InvalidCastException instead of a COMException.
            if (!(Data is DBNull))
            {
                objects = (object[])Data;
            }
            else
            {
                objects = new object[1];
                objects[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, objects);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, objects);
            }
            catch (TimeoutException timeProblem)
            {
                // Unlike AS_GetRecords, a timeout here is not retried; the caller gets the
                // inactivity message and must log in again.
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Lists the service's providers, with one reconnect on a connection failure and none on a
        /// timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Fetches a provider's parameters; OwnerData travels to the service and back by reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Forwards a row request, with one reconnect and repeat on a connection failure only.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Executes a command with no retry at all: a connection failure is raised with its own
        /// message, not the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Logs in and returns the service's status, with the output array in p_data_out.
        /// InicializaServer also calls it to replay a login, and treats a return of 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call and even if the login fails, so that a later reconnect
                // replays the most recent input.
                g_data_in = p_data_in;
                // This cast is inside the try, so a value that is not an object[] is caught by the
                // general clause and raised with its message alone, without the type name.
                object[] objIn = (object[])p_data_in;
                object[] objOut;
                int intStatus = com.ProgramLogin(objIn, out objOut, out p_txtError);
                p_data_out = objOut;
                return intStatus;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // Connection and timeout failures return status 1 with the error text in
                // p_txtError instead of throwing, as a refused login does.
                p_data_out = 0;
                // On this path p_data_out is the integer 0, not an array.
                p_txtError = ce.Message;
                return 1;
            }
            catch (TimeoutException timeProblem)
            {
                p_data_out = 0;
                p_txtError = timeProblem.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            finally
            {
            }
        }
        /// <summary>
        /// Sends a generic request and returns the service's status. DBNull input is sent as { ""
        /// }; any other value must be an object[], and the cast runs outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objIN;
            if (pDataIN is DBNull)
            {
                objIN = new object[1];
                objIN[0] = "";
            }
            else
            {
                objIN = (object[])pDataIN;
            }


            try
            {
                object[] objOUT;
                int intStatus = com.Generic(objIN, out objOUT);
                pDataOUT = objOUT;
                return intStatus;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                // A connection failure is not retried here; the caller gets the type name followed
                // by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + this.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Here and in the methods below the COM message puts
        /// two spaces between the type name and the text.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Sends a program code to the service; no failure is retried.
        /// </summary>
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Sends the program array and three string filters and returns the service's output array
        /// through pDataOUT. The cast runs inside the try, so a wrong type is raised as a
        /// COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objIN = (object[])pArrPrograma;
                object[] objOut;
                com.BuscarPathProgramaArreglo(objIN, pStParams, pStTipUsua, pStCodUsua, out objOut);
                pDataOUT = objOut;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Sends an array to GenerarRMT and returns the service's integer status without retrying
        /// on failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objIN = (object[])pDataIN;
                return com.GenerarRMT(objIN);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes an array to AsignaEmpresa; a connection failure is raised without a retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objIN = (object[])pDataIN;
                com.AsignaEmpresa(objIN);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends an SQL request and returns the service's status, with the output array in pDataOUT
        /// and error text in pStError. A connection failure gets one reconnect and one repeat.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objIN = (object[])pDataIN;
                object[] objOUT;
                int intStatus = com.EjecutarSQL(objIN, out objOUT, out pStError);
                pDataOUT = objOUT;
                return intStatus;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The array declared inside the try is out of scope in this catch, so the input is
                // cast again for the repeat.
                object[] objIN  = (object[])pDataIN;
                object[] objOUT;
                int intStatus = com.EjecutarSQL(objIN, out objOUT, out pStError);
                pDataOUT = objOUT;
                return intStatus;
            }
            catch (TimeoutException timeProblem)
            {
                // A statement that timed out may already have run, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Releases the channel when the COM client has finished with the object.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted and any
                // other is closed.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();

                else
                    ((IClientChannel)com).Close();

            }
        }
    }



    #region .NET Interfaces
    /// <summary>
    /// COM-visible interface with the service operations of KNmCosag beyond the AS_ methods, which
    /// COM clients reach through the class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("14497484-4F7C-43F1-B7AB-AB5C4DF1090B")]
    public interface IKNmCosag
    {
        #region Propias

        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


        #endregion
    }

    #endregion

}
