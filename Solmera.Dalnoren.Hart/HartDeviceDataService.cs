using System;
using System.Collections.Generic;
using Solmera.Dalnoren.Framework;
using System.Threading;


namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// Hart-specific device service, provides API for Hart device communication
    /// </summary>
    public partial class HartDeviceDataService : DeviceDataService
    {
        /// <summary>
        /// Begin read operation.
        /// </summary>
        /// <param name="model">Field Device Model provides description of device objects</param>
        /// <param name="parameters">List of parameters being read</param>
        /// <param name="priority">Operation priority</param>
        /// <param name="callback">Callback method</param>
        /// <param name="asyncState">User data</param>
        /// <returns>Async operation</returns>
        public override IAsyncResult BeginReadParameters(FieldDeviceModel model, List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters), "Passed parameters list is not valid.");
            if (parameters.Count <= 0)
                throw new ArgumentException("Passed parameters list is empty.", nameof(parameters));

            // A device that is offline but simulates a communication failure still goes through
            // the HART send below. Only a plain offline device is answered by the base service.
            bool isOfflineWithoutSimulation = !Connection.IsOnline && !model.IsCommunicationFailureSimulated;
            if (isOfflineWithoutSimulation)
            {
                return base.BeginReadParameters(model, parameters, priority, callback, asyncState);
            }

            List<IParameter> paramsToRead = new List<IParameter>();
            // The preparer fills paramsToRead with the parameters its requests cover. Only those
            // get their read counter raised below.
            List<HartDataRequest> hartRequest = PrepareReadHartDataRequest(model, parameters, ref paramsToRead);
            if (hartRequest.Count == 0)
            {
                // Nothing is queued on this path, so BeginSendHartData, which rejects an empty
                // list, is never reached with one.
                return CompleteUnrequestedRead(model, parameters, callback, asyncState); // no parameter has a HART command
            }

            SimpleOperation operation = new SimpleOperation(parameters, callback, asyncState);

            foreach (IParameter param in paramsToRead)
            {
                // The counter is kept per priority. ReadParametersCallback lowers it with the
                // queue operation's priority, which is the priority passed here.
                param.Value.ReadStatus.IncreaseReadCounter((int)priority);
            }

            // The child is the SimpleOperation returned by BeginSendHartData.
            // ReadParametersCallback relies on its Request being the HART request list and its
            // Child being the connection's queue operation.
            operation.SetChild(childCallback => BeginSendHartData(hartRequest, priority, childCallback, null), ar => ReadParametersCallback(ar, model)); //Cancel

            return operation;
        }
        /// <summary>
        /// Internal SimpleOperation Read callback-method.
        /// </summary>
        /// <param name="asyncResult">Async operation</param>
        /// <remarks>
        /// It's can be redefined in the derived class to support read process with user callback method
        /// </remarks>
        /// <param name="model">Field Device Model provides description of device objects</param>
        protected virtual void ReadParametersCallback(IAsyncResult asyncResult, FieldDeviceModel model)
        {
            SimpleOperation subOperation = asyncResult as SimpleOperation;
            // Only a child created by SetChild in BeginReadParameters has a SimpleOperation parent
            // that carries the parameter names.
            if (subOperation == null || subOperation.Parent == null || !(subOperation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<HartDataResponse> hartResponse = EndSendHartData(subOperation);
            List<HartDataRequest> hartRequest = subOperation.Request as List<HartDataRequest>;

            SimpleOperation operation = subOperation.Parent as SimpleOperation;
            List<string> parameters = operation.Request as List<string>;

            QueueOperation<SendDataItem> queueOperation = subOperation.Child as QueueOperation<SendDataItem>;

            if (hartRequest == null || parameters == null || queueOperation == null)
                throw new ArgumentException("asyncResult is invalid");

            List<ReadResult> readParameters = new List<ReadResult>();

            // There is one result per requested name, in the caller's order, including names no
            // request covers.
            for (int i = 0; i < parameters.Count; i++)
            {
                readParameters.Add(new ReadResult(parameters[i]));
            }

            // Replies are paired with requests by index, so they must come back in request order
            // and must not outnumber the requests.
            for (int i = 0; i < hartResponse.Count; i++)
            {
                ParseReadHartDataResponse(model, queueOperation.Priority, hartRequest[i], hartResponse[i], ref readParameters);
            }

            // All results left unanswered share this one timestamp.
            DateTime time = DateTime.Now;
            for (int i = 0; i < readParameters.Count; i++)
            {
                // None means no parser gave this result a status. Results that did get a status
                // have no counter lowered here.
                if(readParameters[i].Status == ReadStatus.None)
                {
                    // A name the model knows becomes Unknown and has its read counter lowered. A
                    // name it lacks becomes NotSupported.
                    if (model.Parameters.TryGetValue(readParameters[i].Name, out IParameter param))
                    {
                        readParameters[i].SetResult(null, ReadStatus.Unknown, time);
                        param.Value.ReadStatus.DecreaseReadCounter((int)queueOperation.Priority);
                    }
                    else
                    {
                        readParameters[i].SetResult(null, ReadStatus.NotSupported, time);
                    }
                }
            }
            // The operation completes as Completed even when results are Unknown. Each parameter's
            // outcome is in its own status.
            operation.Complete(readParameters, OperationResult.Completed);
        }

        /// <summary>
        /// Begin send and receive Hart data packets. Sends data packets via <see cref="DeviceConnectionService"/>.
        /// </summary>
        /// <param name="hartRequest">Hart data request packet that contains information about sending parameters</param>
        /// <param name="callback">Callback method</param>
        /// <param name="asyncState">User data</param>
        /// <returns>Async operation</returns>
        /// <exception cref="ArgumentException">Parameters Length is equal or less then zero</exception>
        public IAsyncResult BeginSendHartData(List<HartDataRequest> hartRequest, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (hartRequest == null || hartRequest.Count <= 0)
                throw new ArgumentException("hartRequest should not be empty.");
            // The caller waits on this operation. SendHartDataCallback fills its Response through
            // the queue operation's Parent.
            SimpleOperation csOperation = new SimpleOperation(hartRequest, callback, asyncState);
            // HART requests go to the connection as send requests. The list is a new copy, so the
            // caller's list is not handed on.
            List<SendDataRequest> sendDataRequests = new List<SendDataRequest>(hartRequest);
            // No async state is passed. SendHartDataCallback reaches csOperation only through the
            // Parent link that SetChild adds on the next line.
            QueueOperation<SendDataItem> result = Connection.BeginSendData(sendDataRequests, priority, SendHartDataCallback, null) as QueueOperation<SendDataItem>;
            csOperation.SetChild(result);
            return csOperation;
        }
        /// <summary>
        /// End send and receive Hart data packets. If operation hasn't completed this method blocks async thread until the operation completed.
        /// </summary>
        /// <param name="asyncResult">Value, returned by <see cref="BeginSendHartData"/> method</param>
        /// <returns>List of hart response packets</returns>
        /// <exception cref="ArgumentException">Invalid async operation</exception>
        public List<HartDataResponse> EndSendHartData(IAsyncResult asyncResult)
        {
            if (!(asyncResult is SimpleOperation csOperation))
                throw new ArgumentException("asyncResult is invalid");
            // Int32.MaxValue milliseconds is about 24.8 days, so in practice the wait is
            // unbounded. The result is null unless Response is a List<HartDataResponse>.
            csOperation.AsyncWaitHandle.WaitOne(Int32.MaxValue);
            return csOperation.Response as List<HartDataResponse>;
        }
        /// <summary>
        /// Cancel async operation
        /// </summary>
        /// <param name="asyncResult">Value, returned by <see cref="BeginSendHartData"/> method</param>
        /// <exception cref="ArgumentException">Invalid async operation</exception>
        public void CancelSendHartData(IAsyncResult asyncResult)
        {
            base.CancelOperation(asyncResult);
        }
        /// <summary>
        /// Reads data synchronously. Uses <see cref="BeginSendHartData"/> and <see cref="EndSendHartData"/> methods
        /// </summary>
        /// <param name="hartRequest">Hart data request packet that contains information about sending parameters</param>
        /// <returns>Hart response packet that contains hart response bytes that were received from device</returns>
        public List<HartDataResponse> SendHartData(List<HartDataRequest> hartRequest, QueuePriority priority)
        {
            return SendHartData(hartRequest, priority, Int32.MaxValue);
        }
        /// <summary>
        /// Reads data synchronously. Uses <see cref="BeginSendHartData"/> and <see cref="EndSendHartData"/> methods
        /// </summary>
        /// <param name="hartRequest">Hart data request packet that contains information about sending parameters</param>
        /// <param name="timeout">Get results timeout</param>
        /// <returns>Hart response packet that contains hart response bytes that were received from device</returns>
        public List<HartDataResponse> SendHartData(List<HartDataRequest> hartRequest, QueuePriority priority, int timeout)
        {
            IAsyncResult result = BeginSendHartData(hartRequest, priority, null, null);
            // WaitOne returns false on timeout. The operation is then cancelled, and
            // EndSendHartData still waits until the cancelled operation completes.
            result.AsyncWaitHandle.WaitOne(timeout);
            if (result.IsCompleted == false)
                CancelSendHartData(result);
            return EndSendHartData(result);
        }

        /// <summary>
        /// Internal Hart data callback
        /// </summary>
        /// <param name="asyncResult">Async operation</param>
        /// <exception cref="ArgumentException">Invalid async operation</exception>
        private void SendHartDataCallback(IAsyncResult asyncResult)
        {
            if (!(asyncResult is QueueOperation<SendDataItem> queueOperation))
                throw new ArgumentException("asyncResult is invalid");

            List<SendDataResponse> sendDataResponse = Connection.EndSendData(queueOperation);
            List<HartDataResponse> hartResponse = new List<HartDataResponse>();

            foreach (var item in sendDataResponse)
            {
                // Every connection response must be a HartDataResponse, or this cast throws
                // InvalidCastException.
                hartResponse.Add((HartDataResponse)item);
            }

            // The connection can finish before SetChild in BeginSendHartData links the parent. A
            // single 50 ms wait gives that link time to appear before the callback gives up.
            if (queueOperation.Parent == null)
            {
                Thread.Sleep(50);
                if (queueOperation.Parent == null)
                    throw new ArgumentException("asyncResult is invalid");
            }

            // The queue operation's result is handed to the parent unchanged.
            queueOperation.Parent.Complete(hartResponse, queueOperation.Status.Result);
        }

        /// <summary>
        /// Begin write operation.
        /// </summary>
        /// <param name="model">Field Device Model provides description of device objects</param>
        /// <param name="parameters">List of parameters being written</param>
        /// <param name="priority">Operation priority</param>
        /// <param name="callback">Callback method</param>
        /// <param name="asyncState">User data</param>
        /// <returns>Async operation</returns>
        public override IAsyncResult BeginWriteParameters(FieldDeviceModel model, List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters), "Passed parameters list is not valid.");
            if (parameters.Count <= 0)
                throw new ArgumentException("Passed parameters list is empty.", nameof(parameters));

            bool isOfflineWithoutSimulation = !Connection.IsOnline && !model.IsCommunicationFailureSimulated;
            if (isOfflineWithoutSimulation)
            {
                return base.BeginWriteParameters(model, parameters, priority, callback, asyncState);
            }

            // Writes need no paramsToRead because no read counter is raised for them.
            List<HartDataRequest> hartRequest = PrepareWriteHartDataRequest(model, parameters);
            if (hartRequest.Count == 0)
            {
                return CompleteUnrequestedWrite(model, parameters, callback, asyncState); // no parameter has a HART command
            }

            SimpleOperation operation = new SimpleOperation(parameters, callback, asyncState);
            // As with reads, WriteParametersCallback relies on the child being the SimpleOperation
            // made by BeginSendHartData.
            operation.SetChild(childCallback => BeginSendHartData(hartRequest, priority, childCallback, null), ar => WriteParametersCallback(ar, model)); //Cancel

            return operation;
        }
        /// <summary>
        /// Internal SimpleOperation Write callback-method.
        /// </summary>
        /// <param name="asyncResult">Async operation</param>
        /// <remarks>
        /// It's can be redefined in the derived class to support read process with user callback method
        /// </remarks>
        /// <param name="model">Field Device Model provides description of device objects</param>
        protected virtual void WriteParametersCallback(IAsyncResult asyncResult, FieldDeviceModel model)
        {
            SimpleOperation subOperation = asyncResult as SimpleOperation;
            if (subOperation == null || subOperation.Parent == null || !(subOperation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<HartDataResponse> hartResponse = EndSendHartData(subOperation);
            List<HartDataRequest> hartRequest = subOperation.Request as List<HartDataRequest>;

            SimpleOperation operation = subOperation.Parent as SimpleOperation;
            List<WriteSpecifier> parameters = operation.Request as List<WriteSpecifier>;

            // Unlike reads, the queue operation is not needed, because write parsing takes no
            // priority.
            if (hartRequest == null || parameters == null)
                throw new ArgumentException("asyncResult is invalid");

            List<WriteResult> writeParameters = new List<WriteResult>();

            for (int i = 0; i < parameters.Count; i++)
            {
                writeParameters.Add(new WriteResult(parameters[i].Name, parameters[i].Value));
            }

            // Replies are paired with requests by index, the same as for reads.
            for (int i = 0; i < hartResponse.Count; i++)
            {
                ParseWriteHartDataResponse(model, hartRequest[i], hartResponse[i], ref writeParameters);
            }

            DateTime time = DateTime.Now;
            for (int i = 0; i < writeParameters.Count; i++)
            {
                if (writeParameters[i].Status == WriteStatus.None)
                {
                    if (model.Parameters.TryGetValue(writeParameters[i].Name, out IParameter param))
                    {
                        // No counter is lowered here, since writes never raise one.
                        writeParameters[i].SetResult(null, WriteStatus.Unknown, time);
                    }
                    else
                    {
                        writeParameters[i].SetResult(null, WriteStatus.NotSupported, time);
                    }
                }
            }
            // This runs once every result has a status and before the operation completes.
            // Relations are refreshed at Normal priority, whatever priority the write used.
            ProcessRefreshRelations(model, writeParameters, QueuePriority.Normal);

            operation.Complete(writeParameters, OperationResult.Completed);
        }
    }
}
