/*
 * Reads and writes field device parameters over a fieldbus connection: parameter names become
 * indexed read or write commands, the commands are queued on Connection, and the responses are
 * mapped back onto the device model. Each Begin method builds an outer SimpleOperation whose child
 * is started through BeginSendFieldbusData, and that child wraps the connection's QueueOperation.
 * SendFieldbusDataCallback completes the child, and the handler given to SetChild (the read or
 * write callback) then finishes the outer operation. Requests and responses are matched by list
 * position, and the block Index/SubIndex pair ties each command back to its parameter. Reads raise
 * a per-priority read counter when queued and lower it once a parameter is answered or given up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    public class FieldbusDeviceDataService : DeviceDataService
    {
        /// <summary>
        /// Supplies the XML loader for fieldbus device files; each call returns a new instance.
        /// </summary>
        public override IDeviceFileLoader CreateDeviceFileLoader()
        {
            return new FieldbusDeviceXmlFileLoader();
        }

        /// <summary>
        /// Starts an asynchronous read of the named parameters and returns the outer operation.
        /// Names unknown to the model or lacking block info are not sent, but they still appear in
        /// the final result list, in the caller's order.
        /// </summary>
        public override IAsyncResult BeginReadParameters(FieldDeviceModel model, List<string> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }
            if (!parameters.Any())
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            if (!Connection.IsOnline || model.IsCommunicationFailureSimulated)
            {
                // If there is no network interface, then beginning operation result is returned.
                // End of operation is called with a result "Unknown" and end parameter values are returned with
                // status "Error".
                return base.BeginReadParameters(model, parameters, priority, callback, asyncState);
            }

            List<IParameter> paramsToRead = new List<IParameter>();
            // paramsToRead collects, in request order, the IParameter objects that actually got a
            // command, so only those get their read counters raised below.
            List<FieldbusDataRequest> dataRequest = PrepareReadFieldbusDataRequest(model, parameters, ref paramsToRead);

            // When no name maps to a block parameter nothing is queued. The operation is completed
            // before it is returned, and every name, even one unknown to the model, is reported as
            // NoOperation with OperationResult.Success.
            if (!dataRequest.Any())
            {
                var noOperationResult = new List<ReadResult>();
                foreach (var name in parameters)
                {
                    var result = new ReadResult(name);
                    result.SetResult(null, ReadStatus.NoOperation, DateTime.Now);
                    noOperationResult.Add(result);
                }

                var noOperation = new SimpleOperation(parameters, callback, asyncState);
                noOperation.Complete(noOperationResult, OperationResult.Success);
                return noOperation;
            }

            // Increase to set that read operation is in progress.
            foreach (var param in paramsToRead)
            {
                // Each increase here is matched by one decrease: in ParseReadFieldbusDataResponse
                // when a response arrives, or in ReadParametersCallback for parameters still left
                // Unknown.
                param.Value.ReadStatus.IncreaseReadCounter((int)priority);
            }

            SimpleOperation readParametersOperation = new SimpleOperation(parameters, callback, asyncState);
            // The child send starts through the lambda, with the read callback bound to this
            // model. The outer operation keeps the caller's name list as its Request, which
            // ReadParametersCallback reads back.
            readParametersOperation.SetChild(childCallback => BeginSendFieldbusData(dataRequest, priority, childCallback, null), ar => ReadParametersCallback(ar, model));

            return readParametersOperation;
        }

        /// <summary>
        /// Maps each name to a Read command built from the block parameter's Index and SubIndex,
        /// and appends to paramsToRead in step so both lists stay index-aligned. Names missing from
        /// the model or from BlockParametersInfo are skipped silently. For any known parameter,
        /// ProtocolSpecificModel must be a FieldbusFieldDeviceModel, or the cast throws
        /// InvalidCastException.
        /// </summary>
        protected virtual List<FieldbusDataRequest> PrepareReadFieldbusDataRequest(FieldDeviceModel model, List<string> parameters, ref List<IParameter> paramsToRead)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }
            if (!parameters.Any())
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }
            if (paramsToRead == null)
            {
                throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");
            }

            List<FieldbusDataRequest> dataRequest = new List<FieldbusDataRequest>();
            foreach (var parameterName in parameters)
            {
                var parameter = model.GetParameter(parameterName);
                if (parameter != null)
                {
                    // FirstOrDefault takes the first block entry with this name, so a name listed
                    // twice in BlockParametersInfo only ever reaches its first Index/SubIndex.
                    var blockParameterInfo =
                        ((FieldbusFieldDeviceModel)model.ProtocolSpecificModel).BlockParametersInfo
                                                         .FirstOrDefault(b => b.Name == parameterName);
                    if (blockParameterInfo != null)
                    {
                        var req = new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Read,
                                                                               blockParameterInfo.Index,
                                                                               blockParameterInfo.SubIndex));
                        dataRequest.Add(req);
                        paramsToRead.Add(parameter);
                    }
                }
            }

            return dataRequest;
        }

        /// <summary>
        /// Runs when the send child completes. It collects the responses, pairs them with requests
        /// by position and fills in every caller name that got no usable response. It then
        /// completes the outer operation with OperationResult.Good, whatever the individual
        /// statuses are.
        /// </summary>
        protected virtual void ReadParametersCallback(IAsyncResult asyncResult, FieldDeviceModel model)
        {
            SimpleOperation fieldbusDataOperation = asyncResult as SimpleOperation;
            // asyncResult must be the SimpleOperation from BeginSendFieldbusData whose Parent is
            // the outer read operation; anything else is rejected.
            if (fieldbusDataOperation == null || fieldbusDataOperation.Parent == null || !(fieldbusDataOperation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<FieldbusDataResponse> dataResponses = EndSendFieldbusData(fieldbusDataOperation);

            var dataRequests = fieldbusDataOperation.Request as List<FieldbusDataRequest>;
            SimpleOperation readParametersOperation = fieldbusDataOperation.Parent as SimpleOperation;
            var parameters = readParametersOperation.Request as List<string>;
            // The queue operation's Priority drives the counter decreases, so it has to equal the
            // priority BeginReadParameters used for the increases.
            var queueOperation = fieldbusDataOperation.Child as QueueOperation<SendDataItem>;

            if (dataRequests == null || parameters == null || queueOperation == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<ReadResult> readResult = new List<ReadResult>();
            // One result per caller name, in the caller's order, so duplicate names yield
            // duplicate entries.
            for (var i = 0; i < parameters.Count; i++)
            {
                readResult.Add(new ReadResult(parameters[i]));
            }

            // Responses are paired with requests by index, which requires the connection to return
            // them in request order and no more of them than there were requests; the third
            // response, for example, is parsed against dataRequests[2].
            for (var i = 0; i < dataResponses.Count; i++)
            {
                ParseReadFieldbusDataResponse(model, queueOperation.Priority, dataRequests[i], dataResponses[i], ref readResult);
            }

            // set status for parameters that are not responded to the read operation.
            var timestamp = DateTime.Now;
            for (var i = 0; i < readResult.Count; i++)
            {
                // A result still Unknown had no response parsed for it. Names known to the model
                // become Error, and names with block info also get the counter decrease their
                // queued read never received; all other names become NoSuchParameter.
                if (readResult[i].Status == ReadStatus.Unknown)
                {
                    IParameter param;
                    if (model.Parameters.TryGetValue(readResult[i].Name, out param))
                    {
                        readResult[i].SetResult(null, ReadStatus.Error, timestamp);
                        if (((FieldbusFieldDeviceModel)model.ProtocolSpecificModel).BlockParametersInfo.Any(b => b.Name == readResult[i].Name))
                        {
                            param.Value.ReadStatus.DecreaseReadCounter((int)queueOperation.Priority);
                        }
                    }
                    else
                    {
                        readResult[i].SetResult(null, ReadStatus.NoSuchParameter, timestamp);
                    }
                }
            }

            readParametersOperation.Complete(readResult, OperationResult.Good);
        }

        /// <summary>
        /// Applies one response. It finds the block parameter by the request's Index/SubIndex and
        /// lowers its read counter. It decodes the value only when the transfer succeeded with
        /// ErrorClassification 0, then writes the outcome to the parameter's device value and to
        /// the first caller result with the same name. DataChanged is raised even when the status
        /// is Error.
        /// </summary>
        protected virtual void ParseReadFieldbusDataResponse(FieldDeviceModel model, QueuePriority priority, FieldbusDataRequest dataRequest, FieldbusDataResponse dataResponse, ref List<ReadResult> readResult)
        {
            var blockParameterInfo =
                ((FieldbusFieldDeviceModel)model.ProtocolSpecificModel).BlockParametersInfo
                                                 .FirstOrDefault(info => info.Index == dataRequest.CommandData.ParameterIndex && info.SubIndex == dataRequest.CommandData.ParameterSubIndex);

            // Requires a BlockParametersInfo entry with the request's Index and SubIndex; with
            // none, blockParameterInfo is null and this line throws NullReferenceException.
            ReadResult deviceReadResult = new ReadResult(blockParameterInfo.Name);
            var parameter = model.GetParameter(blockParameterInfo.Name);
            object deviceValue = null;
            ReadStatus deviceValueReadStatus = ReadStatus.Unknown;
            // Decreased before decoding, so the counter drops even when decoding fails.
            parameter.Value.ReadStatus.DecreaseReadCounter((int)priority);

            // Process data from field device.
            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.ErrorClassification == 0)
            {
                // Any exception from decoding, such as an unsupported parameter type, becomes
                // ReadStatus.Error instead of escaping the callback.
                try
                {
                    var blockSize = parameter.Info.Size;
                    deviceValue = ParseFieldbusDataBlockValue(dataResponse.CommandData, parameter.Info.ParameterType, blockSize);
                    deviceValueReadStatus = ReadStatus.Good;
                }
                catch (Exception)
                {
                    deviceValueReadStatus = ReadStatus.Error;
                }
            }
            else
            {
                // Message transmission is not completely successful.
                deviceValueReadStatus = ReadStatus.Error;
            }

            // The response's timestamp is kept here; only names that got no response are stamped
            // with the local clock.
            deviceReadResult.SetResult(deviceValue, deviceValueReadStatus, dataResponse.Timestamp);

            // Device value update.
            parameter.Value.SetDeviceValue(deviceReadResult);

            // Contract value update.
            var contractReadResult = readResult.FirstOrDefault(r => r.Name == parameter.Info.Name);
            if (contractReadResult != null)
            {
                contractReadResult.SetResult(deviceValue, deviceValueReadStatus, dataResponse.Timestamp);
            }

            // Raise DataChanged event.
            RaiseDataChanged(new List<DataChangeNotification>()
            {
                 new DataChangeNotification(parameter.Info.Name, parameter.Value.DeviceValue)
            });
        }

        /// <summary>
        /// Queues raw fieldbus commands at the given priority and returns a SimpleOperation. Its
        /// Request is the caller's list, and once SendFieldbusDataCallback completes it, its
        /// Response is the list of FieldbusDataResponse. A null or empty list throws
        /// ArgumentException.
        /// </summary>
        public IAsyncResult BeginSendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (fieldbusRequest == null || fieldbusRequest.Count <= 0)
            {
                throw new ArgumentException("fieldbusRequest should not be empty.");
            }

            SimpleOperation sendFieldbusDataOperation = new SimpleOperation(fieldbusRequest, callback, asyncState);

            // Set data as SendDataRequest.
            var dataRequest = new List<SendDataRequest>(fieldbusRequest);
            // SendFieldbusDataCallback is registered before SetChild links the two operations, so
            // the callback can run while op.Parent is still unset; that race is handled in the
            // callback.
            var queueOperation = Connection.BeginSendData(dataRequest, priority, SendFieldbusDataCallback, null) as QueueOperation<SendDataItem>;
            sendFieldbusDataOperation.SetChild(queueOperation);
            return sendFieldbusDataOperation;
        }

        /// <summary>
        /// Waits up to int.MaxValue milliseconds (about 24.8 days), then returns Response as a
        /// list, or null if Response is not a List&lt;FieldbusDataResponse&gt;.
        /// </summary>
        public List<FieldbusDataResponse> EndSendFieldbusData(IAsyncResult asyncResult)
        {
            SimpleOperation op = asyncResult as SimpleOperation;
            if (op == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            asyncResult.AsyncWaitHandle.WaitOne(int.MaxValue);

            return op.Response as List<FieldbusDataResponse>;
        }

        public void CancelSendFieldbusData(IAsyncResult asyncResult)
        {
            CancelOperation(asyncResult);
        }

        /// <summary>
        /// Synchronous form that uses int.MaxValue milliseconds as its timeout.
        /// </summary>
        public List<FieldbusDataResponse> SendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority)
        {
            return SendFieldbusData(fieldbusRequest, priority, int.MaxValue);
        }

        /// <summary>
        /// timeout is in milliseconds, as passed to WaitOne.
        /// </summary>
        public List<FieldbusDataResponse> SendFieldbusData(List<FieldbusDataRequest> fieldbusRequest, QueuePriority priority, int timeout)
        {
            IAsyncResult ar = BeginSendFieldbusData(fieldbusRequest, priority, null, null);
            ar.AsyncWaitHandle.WaitOne(timeout);

            // Explicitly canceling an operation if it is not completed.
            if (!ar.IsCompleted)
            {
                CancelSendFieldbusData(ar);
            }

            // After a cancel, EndSendFieldbusData waits again on the same handle with
            // int.MaxValue, so this method returns only once the cancelled operation is signalled.
            return EndSendFieldbusData(ar);
        }

        /// <summary>
        /// Connection callback for a queued send. It converts each response to FieldbusDataResponse
        /// (a response of another type throws InvalidCastException), then completes the parent
        /// SimpleOperation with that list and the queue operation's result.
        /// </summary>
        private void SendFieldbusDataCallback(IAsyncResult asyncResult)
        {
            QueueOperation<SendDataItem> op = asyncResult as QueueOperation<SendDataItem>;
            if (op == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            var sendDataResponse = Connection.EndSendData(op);
            var fieldbusResponse = new List<FieldbusDataResponse>();
            foreach (var item in sendDataResponse)
            {
                fieldbusResponse.Add((FieldbusDataResponse)item);
            }

            // workaround: Thread.Sleep is used to emulate long operation and give change of execution to second thread.
            //             After one comes back this SendFieldbusDataCallback does not have reference to SendFieldbusData operation.
            if (op.Parent == null)
            {
                // For example, if BeginSendData finishes on another thread before SetChild runs,
                // Parent is still null here. After the 50 ms pause it is checked once more, and if
                // it is still missing the callback throws ArgumentException.
                Thread.Sleep(50);
                if (op.Parent == null)
                {
                    throw new ArgumentException("asyncResult is invalid");
                }
            }
            // This completion is what EndSendFieldbusData waits for, and it supplies the response
            // list that EndSendFieldbusData returns.
            op.Parent.Complete(fieldbusResponse, op.Status.Result);
        }

        /// <summary>
        /// Starts an asynchronous write. Values are encoded in PrepareWriteFieldbusDataRequest
        /// before anything is queued, so an unsupported type or an out-of-range value throws
        /// straight to the caller.
        /// </summary>
        public override IAsyncResult BeginWriteParameters(FieldDeviceModel model, List<WriteSpecifier> parameters, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }
            if (!parameters.Any())
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            if ((!Connection.IsOnline) || model.IsCommunicationFailureSimulated)
            {
                // If there is no network interface, then beginning operation result is returned.
                // End of operation is called with a result "Unknown" and end parameter values are returned with
                // status "Error".
                return base.BeginWriteParameters(model, parameters, priority, callback, asyncState);
            }

            List<FieldbusDataRequest> dataRequest = PrepareWriteFieldbusDataRequest(model, parameters);

            // The caller's WriteSpecifier list becomes the outer Request, from which
            // WriteParametersCallback builds one result per entry.
            SimpleOperation writeParametersOperation = new SimpleOperation(parameters, callback, asyncState);
            writeParametersOperation.SetChild(childCallback => BeginSendFieldbusData(dataRequest, priority, childCallback, null), ar => WriteParametersCallback(ar, model));
            return writeParametersOperation;
        }

        /// <summary>
        /// Turns each WriteSpecifier into a Write command addressed by Index/SubIndex and encodes
        /// its value by the parameter's type and Size. Entries unknown to the model or without
        /// block info produce no command.
        /// </summary>
        protected virtual List<FieldbusDataRequest> PrepareWriteFieldbusDataRequest(FieldDeviceModel model, List<WriteSpecifier> parameters)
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
            foreach (var writeSpec in parameters)
            {
                var parameter = model.GetParameter(writeSpec.Name);
                if (parameter != null)
                {
                    var blockParameterInfo =
                        ((FieldbusFieldDeviceModel)model.ProtocolSpecificModel).BlockParametersInfo
                                                         .FirstOrDefault(b => b.Name == writeSpec.Name);
                    if (blockParameterInfo != null)
                    {
                        var cmdData = new FieldbusSendCommandData(FieldbusOperation.Write,
                                                        blockParameterInfo.Index,
                                                        blockParameterInfo.SubIndex);
                        // Conversions use Convert, so out-of-range input throws. For example, 300
                        // for a 1-byte Unsigned parameter makes Convert.ToByte throw
                        // OverflowException, and preparation of the whole request fails.
                        switch (parameter.Info.ParameterType)
                        {
                            case ParameterType.Ascii:
                                cmdData.PutAscii(Convert.ToString(writeSpec.Value), parameter.Info.Size);
                                break;
                            case ParameterType.Bitfield:
                                cmdData.PutBitfield(Convert.ToUInt32(writeSpec.Value), parameter.Info.Size);
                                break;
                            case ParameterType.Integer8:
                            case ParameterType.Unsigned:
                                // Size picks the width: 1 byte, 2 bytes as UInt16, any other size
                                // as UInt32. This matches how ParseFieldbusDataBlockValue reads
                                // the block back.
                                switch (parameter.Info.Size)
                                {
                                    case 1:
                                        cmdData.PutByte(Convert.ToByte(writeSpec.Value));
                                        break;
                                    case 2:
                                        ((CommandDataBase)cmdData).PutValue(Convert.ToUInt16(writeSpec.Value));
                                        break;
                                    default:
                                        cmdData.PutValue(Convert.ToUInt32(writeSpec.Value));
                                        break;
                                }
                                break;
                            case ParameterType.Float:
                                // This is an unboxing cast, so Value must already hold a float; a
                                // boxed double or int throws InvalidCastException.
                                cmdData.PutValue((float)writeSpec.Value);
                                break;
                            default:
                                // An unsupported type aborts preparation of every entry, not just
                                // this one.
                                throw new ArgumentException("Unsupported parameter type.");
                        }

                        dataRequest.Add(new FieldbusDataRequest(cmdData));
                    }
                }
            }

            return dataRequest;
        }

        /// <summary>
        /// Same flow as ReadParametersCallback but without counter handling: results are built in
        /// caller order, responses are applied by index, and leftovers are marked Error or
        /// NoSuchParameter with the local time. ProcessRefreshRelations then runs at High priority,
        /// and the operation completes with OperationResult.Good.
        /// </summary>
        protected virtual void WriteParametersCallback(IAsyncResult asyncResult, FieldDeviceModel model)
        {
            SimpleOperation fieldbusDataOperation = asyncResult as SimpleOperation;
            if (fieldbusDataOperation == null || fieldbusDataOperation.Parent == null || !(fieldbusDataOperation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<FieldbusDataResponse> dataResponses = EndSendFieldbusData(fieldbusDataOperation);

            var dataRequests = fieldbusDataOperation.Request as List<FieldbusDataRequest>;
            SimpleOperation writeParametersOperation = fieldbusDataOperation.Parent as SimpleOperation;
            var parameters = writeParametersOperation.Request as List<WriteSpecifier>;

            if (dataRequests == null || parameters == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            List<WriteResult> writeResult = new List<WriteResult>();
            for (var i = 0; i < parameters.Count; i++)
            {
                writeResult.Add(new WriteResult(parameters[i].Name, parameters[i].Value));
            }

            for (var i = 0; i < dataResponses.Count; i++)
            {
                ParseWriteFieldbusDataResponse(model, dataRequests[i], dataResponses[i], ref writeResult);
            }

            // set status for parameters that are not responded to the write operation.
            var timestamp = DateTime.Now;
            for (var i = 0; i < writeResult.Count; i++)
            {
                if (writeResult[i].Status == WriteStatus.Unknown)
                {
                    IParameter param;
                    if (model.Parameters.TryGetValue(writeResult[i].Name, out param))
                    {
                        writeResult[i].SetResult(null, WriteStatus.Error, timestamp);
                    }
                    else
                    {
                        writeResult[i].SetResult(null, WriteStatus.NoSuchParameter, timestamp);
                    }
                }
            }

            // Process refreshRelations section of device model.
            ProcessRefreshRelations(model, writeResult, QueuePriority.High);

            // ProcessRefreshRelations runs before Complete, so it sees the final status of every
            // entry.
            writeParametersOperation.Complete(writeResult, OperationResult.Good);
        }

        /// <summary>
        /// Applies one write response. On success the stored device value is decoded from the
        /// request's command data, meaning the bytes that were sent, not from the response. For
        /// example, writing 7 to a 1-byte Unsigned parameter is encoded by PutByte and read back as
        /// 7u.
        /// </summary>
        protected virtual void ParseWriteFieldbusDataResponse(FieldDeviceModel model, FieldbusDataRequest dataRequest, FieldbusDataResponse dataResponse, ref List<WriteResult> writeResult)
        {
            WriteStatus deviceValueWriteStatus = WriteStatus.Unknown;
            var blockParameterInfo =
                ((FieldbusFieldDeviceModel)model.ProtocolSpecificModel).BlockParametersInfo
                                                 .FirstOrDefault(info => info.Index == dataRequest.CommandData.ParameterIndex && info.SubIndex == dataRequest.CommandData.ParameterSubIndex);

            // As on the read path, this needs a BlockParametersInfo entry for the request's
            // Index/SubIndex; otherwise blockParameterInfo is null and this line throws.
            WriteResult deviceWriteResult = new WriteResult(blockParameterInfo.Name, null);
            var parameter = model.GetParameter(blockParameterInfo.Name);
            object deviceValue = null;

            // Process data from field device.
            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.ErrorClassification == 0)
            {
                try
                {
                    var blockSize = parameter.Info.Size;
                    deviceValue = ParseFieldbusDataBlockValue(dataRequest.CommandData, parameter.Info.ParameterType, blockSize);
                    deviceValueWriteStatus = WriteStatus.Good;
                }
                catch (Exception)
                {
                    deviceValueWriteStatus = WriteStatus.Error;
                }
            }
            else
            {
                // Message transmission is not completely successful.
                deviceValueWriteStatus = WriteStatus.Error;
            }

            deviceWriteResult.SetResult(deviceValue, deviceValueWriteStatus, dataResponse.Timestamp);

            // Device value update.
            parameter.Value.SetDeviceValue(deviceWriteResult);

            // Contract value update.
            var contractWriteResult = writeResult.FirstOrDefault(r => r.Name == parameter.Info.Name);
            if (contractWriteResult != null)
            {
                contractWriteResult.SetResult(deviceValue, deviceValueWriteStatus, dataResponse.Timestamp);
            }

            // Raise DataChanged event.
            RaiseDataChanged(new List<DataChangeNotification>()
            {
                 new DataChangeNotification(parameter.Info.Name, parameter.Value.DeviceValue)
            });
        }

        /// <summary>
        /// Decodes a value from offset 0 of the command data by parameter type. Every integer width
        /// is returned as uint, so a 2-byte Unsigned block holding 500 yields 500u. Other types
        /// throw ArgumentException, which both parse methods turn into an Error status.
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
                case ParameterType.Integer8:
                case ParameterType.Unsigned:
                    switch (size)
                    {
                        case 1:
                            deviceValue = Convert.ToUInt32(commandData.Data[0]);
                            break;
                        case 2:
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
                    throw new ArgumentException("Unsupported parameter type.");
            }
            return deviceValue;
        }
    }
}
