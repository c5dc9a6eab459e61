/*
 * Maps named device parameters onto fieldbus index/subindex reads and writes and runs them through
 * the connection's send queue. A read or write call checks its arguments, falls back to the base
 * class when the connection is offline, turns each known parameter into a FieldbusDataRequest and
 * starts BeginSendFieldbusData as a child of an outer SimpleOperation. When the queued send
 * finishes, SendFieldbusDataCallback converts the raw responses and completes the send operation.
 * That in turn runs ReadParametersCallback or WriteParametersCallback, which decode each response,
 * update parameter values and subscriptions, and complete the outer operation. BlockParametersInfo
 * is the shared table that links parameter names to index/subindex in both directions, so it must
 * be loaded before any online read or write can produce requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Fieldbus device whose block parameters are addressed by index and subindex, with synchronous
    /// and asynchronous raw send helpers alongside the parameter-level read and write operations.
    /// </summary>
    public class FieldbusFieldDevice : FieldDeviceBase, IFieldbusFieldDevice
    {
        #region Constructors and destructor

        public FieldbusFieldDevice(FieldDeviceInfo deviceInformation, IConnection connection, IUnitConverter unitConverter, IUnitConverter rangeUnitConverter, IFieldDeviceOptions options)
            : base(deviceInformation, connection, unitConverter, rangeUnitConverter, options)
        {
            // Starts empty; requests can only be built for names that later get an entry here.
            this.BlockParametersInfo = new List<BlockParameterInfo>();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Lookup table between parameter names and fieldbus index/subindex pairs: searched by name
        /// when building requests and by index plus subindex when matching responses.
        /// FirstOrDefault is used both ways, so if names or index pairs repeat, only the first
        /// matching entry is ever used.
        /// </summary>
        public List<BlockParameterInfo> BlockParametersInfo { get; private set; }

        #endregion

        #region IFieldDevice public members

        public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            // Unloading first clears any block table from an earlier load, so entries from two
            // device descriptions never mix.
            this.UnloadDeviceInfo();

            this.SetDeviceState(FieldDeviceState.Loading);

            DeviceInformationLoader deviceInformationLoader = new DeviceInformationLoader(new FieldbusDeviceXmlFileLoader());

            // The loader receives this device and fills its information. If it returns false, the
            // state stays Loading and UpdateDeviceInformation is not called.
            if (deviceInformationLoader.LoadDeviceInfo(deviceInformation, this, deviceFilesAssembly))
            {
                this.UpdateDeviceInformation(deviceInformation);

                this.SetDeviceState(FieldDeviceState.Ready);
            }
        }

        public override void UnloadDeviceInfo()
        {
            base.UnloadDeviceInfo();
            // Clearing the table after the base unload means later online reads and writes find no
            // block entries and build no requests.
            this.BlockParametersInfo.Clear();
        }

        #endregion

        #region Protected members

        #region Overriden for Fieldbus operations

        /// <summary>
        /// Starts an asynchronous read of the named parameters; the returned operation completes
        /// with one ReadResult per name, in the order given.
        /// </summary>
        public override IAsyncResult BeginReadParameters(List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }

            if (!parameters.Any())
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            if (!this.Connection.IsOnline)
            {
                // Offline reads are left entirely to the base class; no fieldbus requests are
                // built.
                return base.BeginReadParameters(parameters, priority, callback, asyncState);
            }

            // Prepare datarequest
            List<IParameter> paramsToRead = new List<IParameter>();
            // Names that are unknown to the device or have no block entry are skipped here, so
            // dataRequest and paramsToRead can be shorter than parameters and are not
            // index-aligned with it.
            List<FieldbusDataRequest> dataRequest = this.PrepareReadFieldbusDataRequest(parameters, ref paramsToRead);

            SimpleOperation operation = new SimpleOperation(parameters, callback, asyncState);

            // When no name maps to a request, nothing is sent. Every name gets NoOperation, and
            // the operation is completed before it is returned.
            if (!dataRequest.Any())
            {
                List<ReadResult> noOperationResult = new List<ReadResult>();
                foreach (string name in parameters)
                {
                    ReadResult readResult = new ReadResult(name);
                    readResult.SetResult(null, ReadStatus.NoOperation, DateTime.Now);
                    noOperationResult.Add(readResult);
                }
                operation.Complete(noOperationResult, OperationResult.Success);
                return operation;
            }

            // Increase refresh counters of parameters prameters to avoid race conditions
            foreach (IParameter param in paramsToRead)
            {
                // Counters are keyed by the integer value of the priority; each increment here is
                // matched by a decrement in ParseReadFieldbusDataResponse or in the clean-up loop
                // of ReadParametersCallback.
                param.Value.ReadStatus.IncreaseReadCounter((int)priority);
            }

            // The send becomes a child of the read operation; ReadParametersCallback receives the
            // send operation with this read operation as its Parent.
            operation.SetChild(childCallback => this.BeginSendFieldbusData(dataRequest, priority, childCallback, null), this.ReadParametersCallback);

            return operation;
        }

        /// <summary>
        /// Starts an asynchronous write; the returned operation completes with one WriteResult per
        /// WriteSpecifier.
        /// </summary>
        public override IAsyncResult BeginWriteParameters(List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }

            if (!parameters.Any())
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            if (!this.Connection.IsOnline)
            {
                return base.BeginWriteParameters(parameters, priority, callback, asyncState);
            }

            // Unlike the read path, an empty request list is not handled here: an empty list makes
            // BeginSendFieldbusData throw when the child is started.
            List<FieldbusDataRequest> dataRequest = this.PrepareWriteFieldbusDataRequest(parameters);

            SimpleOperation operation = new SimpleOperation(parameters, callback, asyncState);
            operation.SetChild(childCallback => this.BeginSendFieldbusData(dataRequest, priority, childCallback, null), this.WriteParametersCallback);

            return operation;
        }

        #endregion

        /// <summary>
        /// Builds one Read command per requested name that is both a known parameter and present in
        /// BlockParametersInfo, and adds the matching IParameter to paramsToRead in the same order.
        /// A duplicate name produces two requests and two entries.
        /// </summary>
        protected virtual List<FieldbusDataRequest> PrepareReadFieldbusDataRequest(List<string> parameters, ref List<IParameter> paramsToRead)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }

            if (!parameters.Any())
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            // The caller owns paramsToRead and must pass a list; entries are appended, not
            // replaced.
            if (paramsToRead == null)
            {
                throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");
            }

            List<FieldbusDataRequest> result = new List<FieldbusDataRequest>();

            foreach (string parameterName in parameters)
            {
                IParameter parameter = base.GetParameter(parameterName);

                if (parameter == null)
                {
                    continue;
                }

                BlockParameterInfo info = this.BlockParametersInfo.FirstOrDefault(b => b.Name == parameterName);

                if (info == null)
                {
                    continue;
                }

                FieldbusSendCommandData data = new FieldbusSendCommandData(FieldbusOperation.Read, info.Index, info.SubIndex);
                    
                FieldbusDataRequest request = new FieldbusDataRequest(data);

                result.Add(request);
                paramsToRead.Add(parameter);
            }

            return result;
        }

        /// <summary>
        /// Completes a read once its send operation has finished: it builds a result per requested
        /// name, fills in what the responses carry, and marks the rest as Failure or NoOperation.
        /// </summary>
        protected virtual void ReadParametersCallback(IAsyncResult asyncResult)
        {
            SimpleOperation operation = asyncResult as SimpleOperation;

            if (operation == null
                || operation.Parent == null
                || !(operation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // The send operation is already complete when this callback runs, so this returns at
            // once with the converted responses.
            List<FieldbusDataResponse> fieldbusDataResponse = this.EndSendFieldbusData(operation);

            List<FieldbusDataRequest> fieldbusDataRequest = operation.Request as List<FieldbusDataRequest>;

            SimpleOperation parentOperation = operation.Parent as SimpleOperation;
            List<string> parameters = parentOperation.Request as List<string>;
            // The queued child supplies the priority that was used for the counter increments, so
            // decrements go to the same counter.
            QueueOperation<SendDataItem> childOperation = operation.Child as QueueOperation<SendDataItem>;

            if (fieldbusDataRequest == null
                || parameters == null
                || childOperation == null)
            {
                // The callback was called with wrong request
                throw new ArgumentException("asyncResult is invalid");
            }

            // Create the result item for each parameter
            List<ReadResult> result = new List<ReadResult>();

            for (int i = 0; i < parameters.Count; i++)
            {
                // Results follow the caller's name list, including any duplicates, not the shorter
                // request list.
                result.Add(new ReadResult(parameters[i]));
            }

            // Parse the FieldbusDataResponse for each FieldbusDataRequest
            for (int i = 0; i < fieldbusDataResponse.Count; i++)
            {
                // Responses are paired with requests by position, so the response list must be in
                // request order and no longer than the request list. Each pair is matched to a
                // result by parameter name, not by i.
                this.ParseReadFieldbusDataResponse(childOperation.Priority, fieldbusDataRequest[i], fieldbusDataResponse[i], ref result);
            }

            // Ensure all requested parameters have a result item
            DateTime timestamp = DateTime.Now;

            for (int i = 0; i < result.Count; i++)
            {
                // Only results that no response filled are still Uncompleted. With a duplicate
                // name, the second result item is never reached by the name match in parsing, so
                // it ends up here.
                if (result[i].Status != ReadStatus.Uncompleted)
                {
                    continue;
                }

                IParameter param;

                if (this.Parameters.TryGetValue(result[i].Name, out param))
                {
                    result[i].SetResult(null, ReadStatus.Failure, timestamp);
                    // Only names that have a block entry had their counter raised in
                    // BeginReadParameters, so only these are decremented, which keeps the counter
                    // balanced.
                    if (this.BlockParametersInfo.Any(b => b.Name == result[i].Name))
                    {
                        param.Value.ReadStatus.DecreaseReadCounter((int)childOperation.Priority);
                    }
                }
                else
                {
                    // Names the device does not know were never requested and report NoOperation.
                    result[i].SetResult(null, ReadStatus.NoOperation, timestamp);
                }
            }

            // The outer read is reported as Success even when single parameters failed;
            // per-parameter outcomes live in the ReadResult statuses.
            parentOperation.Complete(result, OperationResult.Success);
        }

        /// <summary>
        /// Decodes one read response, stores it as the parameter's device value, copies it into the
        /// caller's result for that name and notifies subscribers.
        /// </summary>
        protected virtual void ParseReadFieldbusDataResponse(
            QueuePriority priority,
            FieldbusDataRequest dataRequest,
            FieldbusDataResponse dataResponse,
            ref List<ReadResult> readResult)
        {
            // The parameter is recovered from the index/subindex pair echoed in the request's
            // command data, so each request must map to exactly one block entry.
            BlockParameterInfo info = this.BlockParametersInfo.FirstOrDefault(b => b.Index == dataRequest.CommandData.ParameterIndex &&
                                                                                   b.SubIndex == dataRequest.CommandData.ParameterSubIndex);

            ReadResult result = new ReadResult(info.Name);
            IParameter parameter = this.GetParameter(info.Name);

            object deviceValue = null;
            ReadStatus readStatus = ReadStatus.Uncompleted;

            // The counter is decremented before decoding, so it drops whether the read succeeds or
            // fails.
            parameter.Value.ReadStatus.DecreaseReadCounter((int)priority);

            // A response counts as valid only when the send succeeded and the device reported
            // error classification 0. Any other combination, or an exception during decoding,
            // gives Failure with a null value.
            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.ErrorClassification == 0)
            {
                try
                {
                    ushort size = parameter.Info.Size;

                    deviceValue = this.ParseFieldbusDataBlockValue(dataResponse.CommandData, parameter.Info.ParameterType, size);

                    readStatus = ReadStatus.Success;
                }
                catch (Exception)
                {
                    readStatus = ReadStatus.Failure;
                }
            }
            else
            {
                readStatus = ReadStatus.Failure;
            }

            result.SetResult(deviceValue, readStatus, dataResponse.Timestamp);

            // The device value is updated even on failure, with the null value and the Failure
            // status.
            parameter.Value.SetDeviceValue(result);

            ReadResult subParameterResult = readResult.FirstOrDefault(r => r.Name == parameter.Info.Name);

            if (subParameterResult != null)
            {
                subParameterResult.SetResult(deviceValue, readStatus, dataResponse.Timestamp);
            }

            // Subscribers are notified after every parsed response, not only when the value
            // changed.
            base.ProcessSubscriptionDataChanges(new List<DataChangeNotification>() 
                { new DataChangeNotification(parameter.Info.Name, parameter.Value.DeviceValue) });
        }

        /// <summary>
        /// Builds one Write command per specifier that names a known parameter with a block entry
        /// and encodes its value according to the parameter's type and size. Unknown names are
        /// skipped without a result here.
        /// </summary>
        protected virtual List<FieldbusDataRequest> PrepareWriteFieldbusDataRequest(List<WriteSpecifier> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }
            if (parameters.Count <= 0)
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            List<FieldbusDataRequest> dataRequest = new List<FieldbusDataRequest>();

            foreach (WriteSpecifier parameter in parameters)
            {
                IParameter param = this.GetParameter(parameter.Name);

                if (param == null)
                {
                    continue;
                }

                BlockParameterInfo info = this.BlockParametersInfo.FirstOrDefault(b => b.Name == parameter.Name);

                if (info == null)
                {
                    continue;
                }

                FieldbusSendCommandData requestData = new FieldbusSendCommandData(FieldbusOperation.Write, info.Index, info.SubIndex);

                // Fill CommandData depending on DataType of parameter
                switch (param.Info.ParameterType)
                {
                    case ParameterType.Ascii:
                        requestData.PutAscii(Convert.ToString(parameter.Value), param.Info.Size);
                        break;
                    case ParameterType.Bitfield:
                        requestData.PutBitfield(Convert.ToUInt32(parameter.Value), param.Info.Size);
                        break;
                    case ParameterType.Uint:
                    case ParameterType.Enum:
                        // The integer width comes from the parameter's declared size. For example,
                        // a 2-byte Uint with value 300 is written as ushort 300, while a 1-byte
                        // size with the same value makes Convert.ToByte throw OverflowException.
                        // Sizes other than 1 or 2 are written as 32-bit values.
                        switch (param.Info.Size)
                        {
                            case sizeof(byte):
                                requestData.PutByte(Convert.ToByte(parameter.Value));
                                break;
                            case sizeof(ushort):
                                ((CommandDataBase)requestData).PutValue(Convert.ToUInt16(parameter.Value));
                                break;
                            default:
                                requestData.PutValue(Convert.ToUInt32(parameter.Value));
                                break;
                        }
                        
                        break;
                    case ParameterType.Float:
                        // This is an unboxing cast, so the value must be a boxed float; a boxed
                        // double or string throws InvalidCastException and ends building the whole
                        // request list.
                        requestData.PutValue((float)parameter.Value);
                        break;
                    default:
                        // An unsupported type aborts the whole write before anything is sent, not
                        // just that one parameter.
                        throw new ArgumentException("Unsupported parameter type.");
                }

                dataRequest.Add(new FieldbusDataRequest(requestData));
            }

            return dataRequest;
        }

        /// <summary>
        /// Completes a write once its send has finished, in the same way as ReadParametersCallback.
        /// It then triggers refresh relations for the written parameters before completing the
        /// outer operation.
        /// </summary>
        protected virtual void WriteParametersCallback(IAsyncResult asyncResult)
        {
            SimpleOperation operation = asyncResult as SimpleOperation;

            if (operation == null
                || operation.Parent == null
                || !(operation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<FieldbusDataResponse> FieldbusDataResponse = this.EndSendFieldbusData(operation);

            // Because unknown names were skipped when building requests, requests and specifiers
            // are not index-aligned; the parse step matches results by name.
            List<FieldbusDataRequest> FieldbusDataRequest = operation.Request as List<FieldbusDataRequest>;

            SimpleOperation parentOperation = operation.Parent as SimpleOperation;
            List<WriteSpecifier> parameters = parentOperation.Request as List<WriteSpecifier>;

            if (FieldbusDataRequest == null
                || parameters == null)
            {
                // The callback was called with wrong request
                throw new ArgumentException("asyncResult is invalid");
            }

            // Create the result item for each parameter
            List<WriteResult> result = new List<WriteResult>();

            for (int i = 0; i < parameters.Count; i++)
            {
                // Each result starts with the value the caller asked to write; the parse step
                // replaces it with the decoded value.
                result.Add(new WriteResult(parameters[i].Name, parameters[i].Value));
            }

            // Parse the FieldbusDataResponse for each FieldbusDataRequest
            for (int i = 0; i < FieldbusDataResponse.Count; i++)
            {
                this.ParseWriteFieldbusDataResponse(FieldbusDataRequest[i], FieldbusDataResponse[i], ref result);
            }

            // Ensure all requested parameters have a result item
            DateTime timestamp = DateTime.Now;

            for (int i = 0; i < result.Count; i++)
            {
                if (result[i].Status != WriteStatus.Uncompleted)
                {
                    continue;
                }

                IParameter param;

                if (this.Parameters.TryGetValue(result[i].Name, out param))
                {
                    result[i].SetResult(null, WriteStatus.Failure, timestamp);
                }
                else
                {
                    result[i].SetResult(null, WriteStatus.NoOperation, timestamp);
                }
            }

            // Refresh relations are processed at RealTime priority whatever priority the write
            // used, and before the caller's completion is signalled.
            this.ProcessRefreshRelations(result, QueuePriority.RealTime);

            parentOperation.Complete(result, OperationResult.Success);
        }

        /// <summary>
        /// Records the outcome of one write: on success, the value is decoded from the request's
        /// own command data, so the reported device value is what was sent.
        /// </summary>
        protected virtual void ParseWriteFieldbusDataResponse(
            FieldbusDataRequest dataRequest,
            FieldbusDataResponse dataResponse,
            ref List<WriteResult> writeResult)
        {
            WriteStatus writeStatus = WriteStatus.Uncompleted;
            BlockParameterInfo info = this.BlockParametersInfo.FirstOrDefault(b => b.Index == dataRequest.CommandData.ParameterIndex &&
                                                                                   b.SubIndex == dataRequest.CommandData.ParameterSubIndex);

            WriteResult result = new WriteResult(info.Name, null);
            IParameter parameter = this.GetParameter(info.Name);

            object result2Write = null;

            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.ErrorClassification == 0)
            {
                try
                {
                    ushort size = parameter.Info.Size;

                    result2Write = this.ParseFieldbusDataBlockValue(dataRequest.CommandData, parameter.Info.ParameterType, size);
                    writeStatus = WriteStatus.Success;
                }
                catch (Exception)
                {
                    writeStatus = WriteStatus.Failure;
                }
            }
            else
            {
                writeStatus = WriteStatus.Failure;
            }

            result.SetResult(result2Write, writeStatus, dataResponse.Timestamp);

            // As with reads, the device value is set even when the write failed, with a null value
            // and Failure status.
            parameter.Value.SetDeviceValue(result);

            WriteResult subParameterResult = writeResult.FirstOrDefault(r => r.Name == parameter.Info.Name);

            if (subParameterResult != null)
            {
                subParameterResult.SetResult(result2Write, writeStatus, dataResponse.Timestamp);
            }

            base.ProcessSubscriptionDataChanges(new List<DataChangeNotification>() 
                { new DataChangeNotification(parameter.Info.Name, parameter.Value.DeviceValue) });
        }

        /// <summary>
        /// Decodes a value starting at byte offset 0 of the command data. Uint and Enum always
        /// yield a boxed uint regardless of width: for a 1-byte size, a data byte 0x2A becomes 42u,
        /// and 2-byte values are widened from ushort.
        /// </summary>
        private object ParseFieldbusDataBlockValue(CommandDataBase commandData, ParameterType parameterType, ushort size)
        {
            object deviceValue = null;

            switch (parameterType)
            {
                case ParameterType.Ascii:
                    deviceValue = commandData.GetAscii(0, size);
                    break;
                case ParameterType.Bitfield:
                    deviceValue = commandData.GetBitfield(0, size);
                    break;
                case ParameterType.Uint:
                case ParameterType.Enum:
                    switch (size)
                    {
                        case sizeof(byte):
                            deviceValue = Convert.ToUInt32(commandData.Data[0]);
                            break;
                        case sizeof(ushort):
                            deviceValue = (uint)commandData.GetUInt16(0);
                            break;
                        default:
                            deviceValue = commandData.GetUInt32(0);
                            break;
                    }
                    
                    break;
                case ParameterType.Float:
                    deviceValue = commandData.GetFloat(0);
                    break;
                default:
                    // Types without a decoder throw here; both parse methods catch this and report
                    // Failure.
                    throw new ArgumentException("Unsupported parameter type.");
            }

            return deviceValue;
        }

        #endregion

        #region Public members

        /// <summary>        
        /// Initiates asynchronous sending FIELDBUS data
        /// </summary>        
        public IAsyncResult BeginSendFieldbusData(
            List<FieldbusDataRequest> fieldbusRequest,
            QueuePriority priority,
            AsyncCallback callback,
            Object asyncState)
        {
            // A null or empty list is rejected here, before anything is queued.
            if (fieldbusRequest == null || fieldbusRequest.Count <= 0)
            {
                throw new ArgumentException("fieldbusRequest should not be empty.");
            }

            // List copying is needed to avoid the ambigous overload matching lists of type 
            // FieldbusDataRequest and SendDataRequest of P2000Connection::BeginSendData method
            List<SendDataRequest> copyFieldbusRequest = new List<SendDataRequest>(fieldbusRequest);

            // The outer operation keeps the original typed list as its Request; the read and write
            // callbacks cast it back to List<FieldbusDataRequest> to pair requests with responses.
            SimpleOperation operation = new SimpleOperation(fieldbusRequest, callback, asyncState);
            // SendFieldbusDataCallback runs when the queued send finishes and completes this outer
            // operation through the child's Parent link, which is only set by SetChild on the
            // following line.
            QueueOperation<SendDataItem> childOperation =
                    base.Connection.BeginSendData(copyFieldbusRequest, priority, this.SendFieldbusDataCallback, null) as QueueOperation<SendDataItem>;

            operation.SetChild(childOperation);

            return operation;
        }

        /// <summary>
        /// Waits for pending asynchronous reading to complete
        /// </summary>        
        public List<FieldbusDataResponse> EndSendFieldbusData(IAsyncResult asyncResult)
        {
            SimpleOperation operation = asyncResult as SimpleOperation;

            // The type check uses asyncResult, while the cast result is used after the wait.
            if (!(asyncResult is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // int.MaxValue milliseconds is about 24.8 days, so this effectively blocks until the
            // operation completes.
            asyncResult.AsyncWaitHandle.WaitOne(int.MaxValue);

            // Yields null if the completed operation carries no response list, for example when
            // the operation was cancelled.
            return operation.Response as List<FieldbusDataResponse>;
        }

        /// <summary>
        /// Cancels a send started with BeginSendFieldbusData.
        /// </summary>
        public void CancelSendFieldbusData(IAsyncResult asyncResult)
        {
            this.CancelOperation(asyncResult);
        }

        public List<FieldbusDataResponse> SendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority)
        {
            // Uses int.MaxValue as the timeout, so the call effectively waits without limit.
            return this.SendFieldbusData(fieldbusRequest, priority, int.MaxValue);
        }

        public List<FieldbusDataResponse> SendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority, int timeout)
        {
            IAsyncResult asyncResult = this.BeginSendFieldbusData(fieldbusRequest, priority, null, null);
            // The timeout only decides when to cancel; EndSendFieldbusData then still waits
            // without limit for the cancelled operation to signal completion.
            asyncResult.AsyncWaitHandle.WaitOne(timeout);
            if (!asyncResult.IsCompleted)
            {
                this.CancelOperation(asyncResult);
            }
            return this.EndSendFieldbusData(asyncResult);
        }

        #endregion

        #region Private members

        /// <summary>        
        /// Callback method to be called at ending SendFieldbusData operation.
        /// </summary>        
        private void SendFieldbusDataCallback(IAsyncResult asyncResult)
        {
            // Receives the queue operation created by Connection.BeginSendData, not the
            // SimpleOperation returned by BeginSendFieldbusData.
            QueueOperation<SendDataItem> operation = asyncResult as QueueOperation<SendDataItem>;

            if (operation == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<SendDataResponse> result = base.Connection.EndSendData(operation);

            List<FieldbusDataResponse> FieldbusDataResponse = new List<FieldbusDataResponse>();

            foreach (SendDataResponse sndDataResponse in result)
            {
                // Each response is cast directly, so every SendDataResponse in the list must
                // actually be a FieldbusDataResponse or an InvalidCastException is thrown.
                FieldbusDataResponse.Add((FieldbusDataResponse)sndDataResponse);
            }

            // parent can be null because callback of parent was not executed yet. 
            // This happens when SCL response comes very first (e.g. when SCL Connection resource was not
            // free previously and ACL request was started to process immediately).
            // In such a case wait for some time and then process it again (or return an error).
            if (operation.Parent == null)
            {
                // A single 50 ms pause gives SetChild time to link the parent; if it is still
                // missing after that, the responses are dropped and the callback throws.
                System.Threading.Thread.Sleep(50);
                if (operation.Parent == null)
                {
                    throw new ArgumentException("asyncResult is invalid");
                }
            }

            // The queue operation's result is passed on, so a failed or cancelled send still
            // completes the parent and wakes any waiter.
            operation.Parent.Complete(FieldbusDataResponse, operation.Status.Result);
        }

        #endregion
    }
}
