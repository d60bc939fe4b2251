/*
 * Exposes to COM clients a proxy that forwards Midas IAppServer calls and the IKFdResic operations
 * to a session-based WCF service through the channel held in com. Set_Appserver must run first to
 * create that channel. ProgramLogin records its input so InicializaServer can later rebuild the
 * channel and replay the login with the same endpoint and data. Five of the IAppServer methods
 * reconnect and retry once after a communication error, AS_ApplyUpdates only when the channel had
 * already faulted, while AS_Execute and the other IKFdResic methods never retry. Service errors
 * from a first attempt reach the caller as COMException, while errors from a retry or a failed
 * reconnect propagate as thrown.
 */
using System;
using System.Runtime.InteropServices;

using KactusDiscovery;
using KFdResicBD.ServiceReference;


namespace KFdResicBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KFdResicBD.KFdResic")]
    [Guid("128DDF06-DC41-4631-9444-DDBF206E7AE3")]
    public class KFdResic : IKFdResic, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel that every forwarding method calls. It is null until Set_Appserver runs, and
        /// each reconnect replaces it with a fresh channel and so a fresh server session.
        /// </summary>
        IKFdResicWCF com;

        /// <summary>
        /// Inactivity text used in place of the exception message in the COMException raised for
        /// timeouts, and also for communication errors in the IKFdResic methods other than
        /// ProgramLogin.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the most recent ProgramLogin call, replayed by InicializaServer to restore the
        /// login on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output and error text of a replayed login; InicializaServer reads only g_Txterror, to
        /// build its exception.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint arguments of the last Set_Appserver call, reused when reconnecting.
        /// </summary>
        string g_server,g_service;

        /// <summary>
        /// Parameterless so COM can create the object. No channel exists yet, so Set_Appserver must
        /// be called before any other member; otherwise the forwarding calls fail on a null com and
        /// report it as a COMException.
        /// </summary>
        public KFdResic()
        {
        }

        #region InicializaWCF

        /// <summary>
        /// Reconnects after a communication failure by reopening the channel on the stored endpoint
        /// and then logging in again with the stored input, because the new channel starts a new
        /// server session. The order matters: ProgramLogin goes through com and must use the new
        /// channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);

            // A nonzero login result counts as failure. For example, a replay returning 1 with an
            // error text throws a COMException carrying that text, and the caller's retry never
            // runs.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }   

        #endregion 
        
        /// <summary>
        /// Stores the endpoint arguments for later reconnects and opens a new channel. The old
        /// channel in com is aborted before it is replaced.
        /// </summary>
        public void Set_Appserver(string server,string service)
        {
            g_server = server;
            g_service = service;

            // Aborting rather than closing releases a channel that may already be faulted, where
            // Close would throw.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();

            // Because the service contract requires a session, each new channel is a separate
            // session; InicializaServer therefore logs in again after calling this.
            com = new ServiceWrapper<IKFdResicWCF>(server,service).Channel;
        }



        #region IAppServer Members

        /// <summary>
        /// Forwards to the service. On a channel that had already faulted it reconnects, logs in
        /// again and retries once. A failure in the retry is not caught by this method's handlers.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            object ret;
            try
            {
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a Null
                // variant rather than an Empty one, so callers can test it as Null.
                if (ret == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return (ret);
                }

            }
            catch (System.ServiceModel.FaultException ex)
            {
                // Server faults are caught first and rethrown with only the server's message,
                // without the exception type name that the other handlers prepend.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationObjectFaultedException)
            {
                // Only a channel that had already faulted reconnects and retries: the Delta was
                // never sent on it. A connection that drops during the call may have applied it, so
                // that failure reaches the final catch and is not sent twice.
                InicializaServer();
                ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return (ret);
                }
            }
            catch (System.TimeoutException exTime)
            {
                // The timeout text is the exception type name, two spaces, then the inactivity
                // message.
                throw new System.Runtime.InteropServices.COMException(exTime.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                // The message is the type name followed directly by the exception message with no
                // separator, e.g. System.InvalidOperationExceptionSome text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // Params is normalized to an object array for the contract. DBNull becomes a
            // one-element array holding an empty string, a scalar such as 5 becomes {5}, and an
            // object array passes through unchanged.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] objParams;
            if (Params is object[] && !(Params is System.DBNull))
            {
                objParams=(object[])Params;
            }
            else
            {
                objParams=new object[1];
                objParams[0]=Params;
            }


            object dts;

            try
            {
                // The service may update objParams through its ref parameter, but those values are
                // not copied back. Params is set to an empty string after a successful call, while
                // OwnerData and RecsOut do reach the caller.
                dts = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);               
                Params = "";
                return dts;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // This handler must stay after the FaultException one, because FaultException
                // derives from CommunicationException and would otherwise trigger a reconnect
                // instead of reporting the server's message. Any other communication failure
                // reconnects and repeats the request once with the same objParams.
                InicializaServer();
                dts = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objParams, ref OwnerData);
                Params = "";
                return dts;

            }
            catch (System.TimeoutException Timeex)
            {
                // Here the type name runs straight into the inactivity message, with no spaces
                // between them.
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objData;
            // DBNull is sent as a one-element array holding an empty string. Anything else must
            // already be an object array: this cast runs outside the try, so a mismatch escapes as
            // InvalidCastException rather than COMException.
            if (Data is System.DBNull)
            {
                objData = new object[1];
                objData[0] = "";
            }
            else
            {
                objData = (object[])Data;
            }

            try
            {
                return (com.AS_DataRequest(ProviderName, objData));
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and retries once; an exception from this second call is not wrapped.
                InicializaServer();
                return (com.AS_DataRequest(ProviderName, objData));
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }


        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Same single retry after reconnecting as in AS_GetRecords; no input normalization
                // is needed because the call takes no arguments.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries once on the new channel and session; if InicializaServer throws, its
                // COMException reaches the caller instead.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row goes to the service as given, with no DBNull or array conversion, unlike
                // Data in AS_DataRequest.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Single retry on the rebuilt channel; its failures propagate unwrapped.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                // Unlike the other IAppServer methods, a communication failure here is not
                // retried. It is reported with its own message and the channel is left as it is,
                // so the next retrying call is the one that reconnects.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }


        #endregion

        #region IKFdResic Members

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // The input is stored before the call, so InicializaServer replays it even when
                // this login fails.
                g_data_in = p_data_in;

                // A non-array input throws InvalidCastException, which the last handler turns into
                // a COMException carrying only its message.
                object[] par = (object[])p_data_in;

                object[] data_out;

                // The return code is passed back unchanged; InicializaServer treats any nonzero
                // value as a failed login with p_txtError as the reason.
                int ret = com.ProgramLogin(par, out data_out, out p_txtError);

                p_data_out = data_out;

                return (ret);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                if (((System.ServiceModel.IClientChannel)com).State != System.ServiceModel.CommunicationState.Opened)
                    throw new System.Runtime.InteropServices.COMException(ex.Message);
                else
                    throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (System.TimeoutException Timeex)
            {
                // A timeout throws like the other members', so neither the caller nor
                // InicializaServer takes a timed-out login for success.
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pIN;
            // DBNull input becomes a one-element array holding an empty string. Other input is
            // cast outside the try, so a non-array escapes as InvalidCastException.
            if (pDataIN is System.DBNull)
            {
                pIN = new object[1];
                pIN[0] = "";
            }
            else
            {
                pIN = (object[])pDataIN;
            }



            object[] _data_out;

            try
            {
                // The return code and output array come from the service unchanged.
                int ret = com.Generic(pIN, out _data_out);

                pDataOUT = _data_out;

                return (ret);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                // There is no reconnect here. A communication failure is reported as the exception
                // type name followed by the inactivity message, and the original message is
                // dropped.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);

            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime as given, with no conversion of time zone or
                // kind.
                return (com.BuscarFechaServidor());
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                // The message is the type name, two spaces, then the inactivity message; the
                // remaining IKFdResic methods in this class share this spaced format.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName  + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Sends only the program code and gets no result back, so success is simply the
                // absence of an exception.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array pArrPrograma reaches the caller as
                // a COMException naming InvalidCastException.
                object[] aData = (object[])pArrPrograma;
                object[] _data_out;
                com.BuscarPathProgramaArreglo(aData, pStParams,pStTipUsua,pStCodUsua, out _data_out);
                // The output array is handed back as an object, so a COM client receives it as a
                // variant array.
                pDataOUT = _data_out;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }



        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // As in BuscarPathProgramaArreglo, a non-array input surfaces as a COMException
                // rather than as a raw InvalidCastException.
                object[] aData = (object[])pDataIN;
                return com.GenerarRMT(aData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] aData = (object[])pDataIN;
               // Nothing is returned; the call either completes or throws.
               com.AsignaEmpresa(aData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] aData = (object[])pDataIN;
                object[] _data_out;

                // The service fills pStError. Neither ret nor pStError is checked here, so the
                // caller must interpret them.
                int ret = com.EjecutarSQL(aData, out _data_out, out pStError);
                pDataOUT = _data_out;
                return (ret);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {

                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException Timeex)
            {
                throw new System.Runtime.InteropServices.COMException(Timeex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        #region IDisposable Members

        void OnChannelFaulted(object sender, System.EventArgs e)
        {

        }
        /// <summary>
        /// A faulted channel cannot be closed gracefully, and Close would throw, so it is aborted
        /// instead. When Close fails on a timeout or a communication error, the channel is aborted.
        /// </summary>
        public void Dispose()
        {
            // com is null if Set_Appserver never ran, and then there is nothing to release.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                try
                {
                    // Communication and timeout failures from Close are caught below, so Dispose
                    // does not throw for them; any other exception from Close still propagates.
                    channel.Close();
                }
                catch (System.ServiceModel.CommunicationException)
                {
                    channel.Abort();
                }
                catch (System.TimeoutException)
                {
                    channel.Abort();
                }
            }
        }

        #endregion

    }
}
