using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Threading;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Represents fieldbus device and defines functionality and behavior that are unique for SOLMERA fieldbus devices.
    /// Base fieldbus functionality in inherited from abstract FiledbusFieldDevice class.
    /// </summary>
    public class SolmeraFieldbusFieldDevice : FieldbusFieldDevice, ISolmeraFieldDevice, ISolmeraDeviceAdditions, ISolmeraFieldDeviceLoad
    {
        /// <summary>
        /// Serializes Send65kCommand calls on this device, from sending through status polling.
        /// </summary>
        private readonly object solmera65kCommandLock = new object();
        private readonly Dictionary<string, Solmera65kCommand> solmera65kCommands = new Dictionary<string, Solmera65kCommand>();

        #region 65k commands

        /// <summary>
        /// Gets solmera65kCommands bypassing solmera65kCommandLock
        /// since the collection is not supposed to be changed after initialization
        /// </summary>
        public Dictionary<string, Solmera65kCommand> Solmera65kCommands { get { return solmera65kCommands; } }

        /// <summary>
        /// Begins async operation of sending a 65k command.
        /// </summary>
        /// <param name="commandNumber">65k command number.</param>
        /// <param name="param1">First 65k command parameter.</param>
        /// <param name="param2">Second 65k command parameter.</param>
        /// <param name="priority">Operation priority.</param>
        /// <param name="callback">The System.AsyncCallback delegate.</param>
        /// <param name="asyncState">An object that contains state information for this request.</param>
        ///   <returns>
        /// An System.IAsyncResult that references the asynchronous operation.
        /// </returns>
        public IAsyncResult BeginSend65kCommand(uint commandNumber, uint param1, uint param2, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // The first call on a device can block here for up to
            // messageDataSessionIdRequestTimeout while the session id is read.
            var sessionId = GetMessageDataSessionId();
            var reqNum = GetMessageDataRequestNumber();
            FieldbusMessageDataBuilder messageDataBuilder = new FieldbusMessageDataBuilder(
                sessionId, reqNum, RegisterCommandType.WriteMultipleHoldingRegisters,
                commandNumber, param1, param2);
            List<FieldbusDataRequest> dataRequest = new List<FieldbusDataRequest>
            {
                new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                                                                    defaultMessageDataSubindex, messageDataBuilder.ToCommandDataBytes())),
                new FieldbusDataRequest(new FieldbusSendCommandData(
                                            FieldbusOperation.Read,
                                            defaultMessageDataIndex,
                                            defaultMessageDataSubindex))
            };

            // The parent carries no request. The child sends the write/read pair, and
            // Send65kCommandCallback completes the parent with a Solmera65kCommandResult.
            var result = new SimpleOperation(null, callback, asyncState);
            result.SetChild(childCallback => BeginSendFieldbusData(dataRequest, priority, childCallback, null), Send65kCommandCallback);
            return result;
        }

        /// <summary>
        /// Ends async operation of setting a 65k command.
        /// </summary>
        /// <param name="asyncResult">The System.IAsyncResult that is the result of a field device's BeginSend65kCommand method call.</param>
        /// <exception cref="System.ArgumentException">asyncResult is invalid.</exception>
        /// <returns>65k command result object.</returns>
        public Solmera65kCommandResult EndSend65kCommand(IAsyncResult asyncResult)
        {
            var o = asyncResult as SimpleOperation;
            if (!(asyncResult is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // Int32.MaxValue ms is about 24.8 days, so in effect this waits until the operation is
            // signalled.
            asyncResult.AsyncWaitHandle.WaitOne(Int32.MaxValue);

            return (Solmera65kCommandResult)o.Response;
        }

        /// <summary>
        /// Sends 65k command and gets process variable values.
        /// </summary>
        /// <param name="cmdNumber">65k command number.</param>
        /// <param name="param1">First 65k command parameter.</param>
        /// <param name="param2">Second 65k command parameter.</param>
        /// <param name="priority">Command priority.</param>
        /// <returns>65k command result object.</returns>
        public Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority)
        {
            // Defaults are 30 s per fieldbus exchange, 2 s before the first status poll, and up to
            // 20 polls 2 s apart. The worst case while holding the lock is 30000 + 2000 + 20 ×
            // 30000 + 19 × 2000 = 670000 ms.
            return Send65kCommand(cmdNumber, param1, param2, priority, 30000, 2000, 20, 2000);
        }

        /// <summary>
        /// Sends 65k commands under lock of solmera65kCommandLock object.
        /// First of all command is sent through fieldbus and then 65k registers states is verified
        /// until end-of-processing state is achived or error occured.
        /// </summary>
        /// <param name="cmdNumber">65k command number.</param>
        /// <param name="param1">First 65k command parameter.</param>
        /// <param name="param2">Second 65k command parameter.</param>
        /// <param name="priority">Operation priority.</param>
        /// <param name="sendTimeout">Timeout is milliseconds for getting a response for fieldbus command that sent 65k command.</param>
        /// <param name="verifyTimeout">Timeout is milliseconds between send fieldbus command and verify operation status.</param>
        /// <param name="attempts">Number of attempts for veryfy the processing of 65k command.</param>
        /// <param name="attemptsTimeout">Timeout in millisecond between attempts for getting operation status.</param>
        /// <returns>65k command result.</returns>
        public Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
        {
            // This stays ReadError when every poll returns a parameter read error, because those
            // polls leave result untouched.
            var result = new Solmera65kCommandResult(Solmera65kCommandStatus.ReadError, 0);

            DateTime stop = DateTime.Now;
            // Among callers of this method, only one 65k command per device is in flight. The
            // status registers polled below therefore belong to the command this call sent.
            lock (solmera65kCommandLock)
            {
                DateTime start = DateTime.Now;

                var operation = BeginSend65kCommand(cmdNumber, param1, param2, priority, null, null);
                Logger.Trace(TraceLevel.Verbose, "65k Cmd sent: {0} {1} {2} (prio {3})", cmdNumber, param1, param2, priority);
                // No callback is passed. This thread waits on the handle and cancels if the
                // exchange does not finish within sendTimeout.
                operation.AsyncWaitHandle.WaitOne(sendTimeout);

                if (!operation.IsCompleted)
                {
                    CancelOperation(operation);
                    result.Status = Solmera65kCommandStatus.Error;
                    Logger.Trace(TraceLevel.Error, "65k cmd {0} ({1}, {2}) sent, status {3}, {4} ms timeout is not enough.", cmdNumber,
                    param1, param2, result.Status, sendTimeout);
                    return result;
                }

                var r = EndSend65kCommand(operation);
                // With attempts at 0, the write outcome is returned without polling. A failed
                // write is also returned as it is, since there is no status to poll.
                if (attempts ==0 || r.Status != Solmera65kCommandStatus.Ok)
                {
                    result.Status = r.Status;
                    result.DetailedStatus = r.DetailedStatus;
                    const string message = "65k cmd {0} ({1}, {2}) sent without check, status {3}, elapsed {4:0} ms, wait {5:0} ms.";
                    Logger.Trace(TraceLevel.Info, message, cmdNumber, param1, param2, result.Status, (DateTime.Now - start).TotalMilliseconds, (stop - start).TotalMilliseconds);

                    return result;
                }
                // wait for 65k command processing
                Thread.Sleep(verifyTimeout);

                // CmdStatus must stay first and CmdDetailedStatus second, to match values[0] and
                // values[1] below.
                var params65k = new List<string> { "CM_HregCmdInfo-CmdStatus", "CM_HregCmdInfo-CmdDetailedStatus" };
                for (int i = 0; i < attempts; i++)
                {
                    // need to wait before next attempt
                    if (i != 0)
                    {
                        Thread.Sleep(attemptsTimeout);
                    }

                    operation = BeginReadParameters(params65k, priority, null, null);
                    operation.AsyncWaitHandle.WaitOne(sendTimeout);
                    // read request was successfull
                    if (operation.IsCompleted)
                    {
                        var values = EndReadParameters(operation);
                        // Read request was successfull but some parameters have read errors
                        if (values[0].Status != ReadStatus.Ok || values[1].Status != ReadStatus.Ok) continue;

                        // Unboxing needs both values to be boxed uint. Any other boxed type throws
                        // InvalidCastException.
                        result = new Solmera65kCommandResult((uint)values[0].Value, (uint)values[1].Value);
                        Logger.Trace(TraceLevel.Verbose, result.ToString());

                        // Ok, EndOfProcess and Error end polling. Any other status means the
                        // command is still being processed, so it is polled again.
                        if (result.Status == Solmera65kCommandStatus.Ok ||
                            result.Status == Solmera65kCommandStatus.EndOfProcess)
                        {
                            break;
                        }
                        // verify again, Operation Progressing or Error
                        if (result.Status != Solmera65kCommandStatus.Error)
                            continue;
                        break;
                    }

                    // couldn't read commandstatus and commanddetailedstatus parameters
                    Logger.Trace(TraceLevel.Error, "65k CmdStatus: cannot read due error.");
                    // A poll that does not finish within sendTimeout is cancelled and marks the
                    // result ReadError. The loop goes on, so a later successful poll replaces that
                    // status. If attempts run out, the last status seen is returned, which may
                    // still be an in-progress one.
                    CancelOperation(operation);
                    result.Status = Solmera65kCommandStatus.ReadError;
                }
                const string message2 = "65k cmd {0} ({1}, {2}) sent, status {3}, elapsed {4:0} ms, wait {5:0} ms.";
                Logger.Trace(TraceLevel.Info, message2, cmdNumber, param1, param2, result.Status, (DateTime.Now - start).TotalMilliseconds, (stop - start).TotalMilliseconds);
            }

            return result;
        }

        /// <summary>
        /// Cancels async operation of sending a 65k command.
        /// </summary>
        /// <param name="asyncResult">The System.IAsyncResult that is the result of a field device's BeginSend65kCommand method call.</param>
        public void CancelSend65kCommand(IAsyncResult asyncResult)
        {
            CancelOperation(asyncResult);
        }

        /// <summary>
        /// Send 65k command callback method is triggered when write and read process is completed.
        /// </summary>
        /// <param name="asyncResult">The object that represents the results of an sent 65k command.</param>
        private void Send65kCommandCallback(IAsyncResult asyncResult)
        {
            var operation = asyncResult as SimpleOperation;
            if (operation == null || operation.Parent == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            var response = EndSendFieldbusData(operation);

            Solmera65kCommandResult result;
            Solmera65kCommandStatus status = Solmera65kCommandStatus.Ok;
            uint errorClassification = 0;
            if (operation.Status.Result == OperationResult.Successful)
            {
                // response[1] is the read half of the pair. Its reply decides ReadError before the
                // write status is looked at.
                var readResponse = new FieldbusMessageDataParser(response[1].CommandData.Data, false);
                if (!readResponse.IsError)
                {
                    // Any entry that is not Successful, or carries an error classification, makes
                    // this a WriteError. It is reported with the classification of the write
                    // entry.
                    if (!response.All(r => r.Status == AsyncStatus.Successful &&
                          r.CommandData.ErrorClassification == 0))
                    {
                        status = Solmera65kCommandStatus.WriteError;
                        errorClassification = response[0].CommandData.ErrorClassification;
                    }
                }
                else
                {
                    status = Solmera65kCommandStatus.ReadError;
                }
            }
            else
            {
                status = Solmera65kCommandStatus.ReadError;
            }

            result = new Solmera65kCommandResult(status, errorClassification);
            // Every branch completes the parent with a result object and the child's operation
            // result, so EndSend65kCommand always receives a Solmera65kCommandResult.
            operation.Parent.Complete(result, operation.Status.Result);
        }
        
        #endregion

        #region Constructors

        public SolmeraFieldbusFieldDevice(FieldDeviceInfo deviceInformation, IConnection connection, IUnitConverter unitConverter, IUnitConverter rangeUnitConverter, IFieldDeviceOptions options)
            : base(deviceInformation, connection, unitConverter, rangeUnitConverter, options)
        {
            // Both collections are created once here. UnloadDeviceInfo only clears them, so
            // references held elsewhere stay valid.
            InputRegisters = new SortedDictionary<ushort, IParameter>();
            HoldingRegisters = new SortedDictionary<ushort, IParameter>();
        }

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Collection of device input registers (fieldbus parameters)
        /// Key is a register address
        /// </summary>
        public SortedDictionary<ushort, IParameter> InputRegisters { get; }

        /// <summary>
        /// Collection of device holding/output registers (fieldbus parameters)
        /// Key is a register address
        /// </summary>
        public SortedDictionary<ushort, IParameter> HoldingRegisters { get; }

        /// <summary>
        /// The setter caps this at 50, so 60 becomes 50, while values up to 50, including 0, are
        /// kept. BeginReadRawDeviceData divides by this value, so it must not be set to 0.
        /// </summary>
        private byte maxRegistersInCommand = 50;
        /// <summary>
        /// Maximum of registers to process in one SOLMERA message data command.
        /// </summary>
        public byte MaxRegistersInCommand
        {
            get { return maxRegistersInCommand; }
            set
            {
                //max message data request/response size is 128
                //128/2 = 64
                //64 - write (9), read(8) header bytes =47
                maxRegistersInCommand = value > 50 ? (byte)50 : value;
            }
        }

        #endregion

        #region IFieldDevice Members

        /// <summary>
        /// Load field device information from XML file and initialize associated fieldbus parameters.
        /// </summary>
        /// <param name="deviceInformation">FieldDeviceInfo class object with information retrived from file.</param>
        /// <param name="deviceFilesAssembly">Assembly that owns device files.</param>
        public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
        {
            // This runs first so that registers and 65k commands from an earlier load do not
            // remain.
            UnloadDeviceInfo();

            SetDeviceState(FieldDeviceState.Loading);
            DeviceInformationLoader loader = new SolmeraDeviceInformationLoader(new FieldbusDeviceXmlFileLoader(), new DeviceIniFileLoader());
            // On failure the state stays Loading. Only a successful load updates the device
            // information and sets Loaded.
            if (loader.LoadDeviceInfo(deviceInformation, this, deviceFilesAssembly))
            {
                UpdateDeviceInformation(deviceInformation);
                SetDeviceState(FieldDeviceState.Loaded);
            }
        }

        /// <summary>
        /// Unload current field device settings.
        /// </summary>
        public override void UnloadDeviceInfo()
        {
            base.UnloadDeviceInfo();

            InputRegisters.Clear();
            HoldingRegisters.Clear();
            Solmera65kCommands.Clear();
        }

        #endregion

        /// <summary>
        /// Gets sequential request number for message data command (starts from 1).
        /// </summary>
        /// <returns>Request number of message data command.</returns>
        private byte messageDataRequestNumber;

        private byte GetMessageDataRequestNumber()
        {
            // Counts 1 to 255, then 0, then 1 again. The first call on a new device returns 1.
            if (messageDataRequestNumber < 255) messageDataRequestNumber++;
            else messageDataRequestNumber = 0;

            return messageDataRequestNumber;
        }
     
        #region IonFieldDevice Members

        /// <summary>
        /// Begins async operation of reading raw data from a device over the fieldbus.
        /// </summary>
        /// <param name="address">Starting address of data.</param>
        /// <param name="byteCount">Count of bytes to read.</param>
        /// <param name="registerType">Register type to read.</param>
        /// <param name="priority">Priority of read operation.</param>
        /// <param name="callback">The System.AsyncCallback delegate.</param>
        /// <param name="asyncState">An object that contains state information for this request.</param>
        /// <returns>An System.IAsyncResult that references the asynchronous operation.</returns>
        public IAsyncResult BeginReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // Reads start on an even address. An odd address starts one unit lower, and the extra
            // leading bytes are cut off in ReadRawDeviceDataCallback. Example: address 5 and
            // byteCount 10 give alignedAddress 4, offset 1, tailByteCount 10 - 2 = 8 and
            // registerCount 2 + 4 = 6.
            uint alignedAddress = (address / 2) * 2;
            uint alignedAddressOffset = address % 2;
            // This counts the bytes beyond what the first two registers cover at this offset. It
            // is 0 when byteCount fits there: address 4 and byteCount 3 give a tail of 0, and
            // registerCount stays 2.
            uint tailByteCount = byteCount > (2 - alignedAddressOffset) * 2 ? byteCount - ((2 - alignedAddressOffset) * 2) : 0;
            uint registerCount = 2 + tailByteCount / 2;
            if (tailByteCount % 4 > 0) registerCount++;

            // Ceiling division by MaxRegistersInCommand, which must therefore stay above zero. 6
            // registers give one command; 120 give three.
            int commandsCount = (int)(registerCount / MaxRegistersInCommand);
            if (registerCount % MaxRegistersInCommand > 0) commandsCount++;

            //command type
            RegisterCommandType regCmdType = RegisterCommandType.Undefined;
            if (registerType == RegisterType.Holding)
            {
                regCmdType = RegisterCommandType.ReadHoldingRegisters;
            }
            else
            {
                regCmdType = RegisterCommandType.ReadInputRegisters;
            }

            var sessionId = GetMessageDataSessionId();
            var registerCountTemp = registerCount;
            List<FieldbusDataRequest> dataRequest = new List<FieldbusDataRequest>();
            for (int i = 0; i < commandsCount; i++)
            {
                var reqNum = GetMessageDataRequestNumber();
                FieldbusMessageDataBuilder messageDataBuilder = new FieldbusMessageDataBuilder(
                    sessionId, reqNum, regCmdType,
                    (ushort)(alignedAddress + i * MaxRegistersInCommand),
                    registerCountTemp > MaxRegistersInCommand ? MaxRegistersInCommand : (ushort)registerCountTemp);
                dataRequest.Add(new FieldbusDataRequest(
                                    new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                                                                defaultMessageDataSubindex,
                                                                messageDataBuilder.ToCommandDataBytes())));
                dataRequest.Add(new FieldbusDataRequest(
                                    new FieldbusSendCommandData(
                                        FieldbusOperation.Read,
                                        defaultMessageDataIndex,
                                        defaultMessageDataSubindex)));

                // Only full packages are subtracted, so the last command asks for the remainder.
                // 120 registers with a limit of 50 give 50, 50 and 20.
                if (((int)registerCountTemp - MaxRegistersInCommand) >= 0)
                {
                    registerCountTemp -= MaxRegistersInCommand;
                }
            }

            var result = new SimpleOperation(null, callback, asyncState);
            // address and byteCount are captured so the callback can trim the aligned reply to the
            // requested bytes.
            result.SetChild(childCallback => BeginSendFieldbusData(dataRequest, priority, childCallback, null), ar => ReadRawDeviceDataCallback(ar, address, byteCount));
            return result;
        }

        /// <summary>
        /// Ends async operation of reading raw data from a device over the fieldbus.
        /// </summary>
        /// <param name="asyncResult">The System.IAsyncResult that is the result of a field device's BeginReadRawDeviceData method call.</param>
        /// <exception cref="System.ArgumentException">asyncResult is invalid.</exception>
        /// <returns>Data that was read from the fieldbus device.</returns>
        public byte[] EndReadRawDeviceData(IAsyncResult asyncResult)
        {
            var operation = asyncResult as SimpleOperation;

            if (!(asyncResult is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            asyncResult.AsyncWaitHandle.WaitOne(Int32.MaxValue);

            return (byte[])operation.Response;
        }

        /// <summary>
        /// Reads data from a device over the fieldbus.
        /// </summary>
        /// <param name="address">Starting address of data.</param>
        /// <param name="byteCount">Count of bytes to read.</param>
        /// <param name="registerType">Register type to read.</param>
        /// <param name="priority">Priority of read operation.</param>
        /// <returns>Data that was read from the fieldbus device.</returns>
        public byte[] ReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority)
        {
            return ReadRawDeviceData(address, byteCount, registerType, priority, Int32.MaxValue);
        }

        /// <summary>
        /// Reads data from a device over the fieldbus.
        /// </summary>
        /// <param name="address">Starting address of data.</param>
        /// <param name="byteCount">Count of bytes to read.</param>
        /// <param name="registerType">Register type to read.</param>
        /// <param name="priority">Priority of read operation.</param>
        /// <param name="timeout">Response timeout.</param>
        /// <returns>Data that was read from the fieldbus device.</returns>
        public byte[] ReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority, int timeout)
        {
            var operation = BeginReadRawDeviceData(address, byteCount, registerType, priority, null, null);
            operation.AsyncWaitHandle.WaitOne(timeout);
            // EndReadRawDeviceData then waits on the same handle with no practical limit. This
            // call therefore returns only once the cancelled operation is signalled.
            if (!operation.IsCompleted)
                ((Operation)operation).Cancel();

            return EndReadRawDeviceData(operation);
        }

        /// <summary>
        /// Cancels async operation of reading raw data from a fieldbus device.
        /// </summary>
        /// <param name="asyncResult">The System.IAsyncResult that is the result of a field device's BeginReadRawDeviceData method call.</param>
        public void CancelReadRawDeviceData(IAsyncResult asyncResult)
        {
            CancelOperation(asyncResult);
        }

        /// <summary>
        /// Read raw device data callback method is triggered when write and read process is completed.
        /// </summary>
        /// <param name="asyncResult">The object that represents the results of an sent fieldbus data request.</param>
        /// <param name="address">Starting address of data.</param>
        /// <param name="byteCount">Count of bytes to read.</param>
        private void ReadRawDeviceDataCallback(IAsyncResult asyncResult, uint address, uint byteCount)
        {
            var operation = asyncResult as SimpleOperation;
            if (operation == null || operation.Parent == null || !(operation.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            var response = EndSendFieldbusData(operation);
            var request = operation.Request as List<FieldbusDataRequest>;

            SimpleOperation ownerOperation = operation.Parent as SimpleOperation;

            List<byte> resultData = new List<byte>();

            if (response.All(r => r.Status == AsyncStatus.Successful && r.CommandData.ErrorClassification == 0))
            {
                // Requests and responses come as write/read pairs. Odd indexes are the read
                // replies, and request[i - 1] is the write that described them.
                for (int i = 1; i < response.Count; i += 2)
                {
                    var dataReq = request[i - 1];
                    var dataResp = response[i];
                    FieldbusMessageDataParser messageData = new FieldbusMessageDataParser(dataReq.CommandData.Data, dataResp.CommandData.Data);
                    if (messageData.IsError)
                    {
                        // One bad block discards every block read so far, so partial data is never
                        // returned.
                        resultData.Clear();
                        break;
                    }
                    
                    resultData.AddRange(messageData.RawData);
                }
            }

            // Bytes are swapped within each pair before trimming, so the offset below applies to
            // the swapped data.
            var resultDataBytes = SwapOddAndEvenPairs(resultData).ToArray();

            var returnContent = new byte[0];
            // This undoes the alignment from BeginReadRawDeviceData. An odd address skips the
            // first 2 bytes of the swapped data, so address 5 with byteCount 10 copies bytes 2 to
            // 11.
            var adjustedOffset = (address % 2) * 2;
            // A reply shorter than offset plus byteCount returns an empty array. This includes the
            // empty list left by a parse error.
            if (resultDataBytes.Length >= adjustedOffset + byteCount)
            {
                returnContent = new byte[byteCount];
                Array.Copy(resultDataBytes, (long)adjustedOffset, returnContent, 0L, (long)byteCount);
            }
            // The owner always completes as Successful, so callers detect a failed read by the
            // empty array.
            ownerOperation.Complete(returnContent.ToArray(), OperationResult.Successful);
        }
        #region Odd and Event bytes swap utility method

        /// <summary>
        /// Swaps all odd and even registers
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        private List<T> SwapOddAndEvenPairs<T>(List<T> source)
        {
            var swappedList = source.ToList();

            // A trailing element without a partner stays in place: [a, b, c, d, e] becomes [b, a,
            // d, c, e]. The work is done on a copy, so source is left unchanged.
            for (int i = 0; i < swappedList.Count; i += 2)
            {
                if (i != swappedList.Count - 1)
                {
                    swappedList.Reverse(i, 2);
                }
            }
            
            return swappedList;
        }
        #endregion
        #endregion

        #region Prepare and Parse requests and responses

        /// <summary>
        /// Prepares write field data requests for provided parameters.
        /// </summary>
        /// <param name="parameters">Parameters to prepare field data requests for.</param>
        /// <returns>A list of prepared field data requests.</returns>
        protected override List<FieldbusDataRequest> PrepareWriteFieldbusDataRequest(List<WriteSpecifier> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }
            if (parameters.Count <= 0)
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            var sortedRegisters = new SortedDictionary<ushort, IParameter>();
            var sortedRegistersWs = new SortedDictionary<ushort, WriteSpecifier>();
            var ordinaryRegisters = new List<WriteSpecifier>();

            // Unknown names are skipped without error. A list made only of unknown names yields an
            // empty request list.
            foreach (WriteSpecifier ws in parameters)
            {
                var parameter = GetParameter(ws.Name);
                if (parameter == null) continue;

                var register = parameter as IRegister;
                if (register != null)
                {
                    var address = register.RegisterInfo.Address;
                    switch (register.RegisterInfo.RegisterType)
                    {
                        case RegisterType.Holding:
                            // For duplicate addresses the first write specifier wins, and later
                            // ones are dropped.
                            if (!sortedRegisters.ContainsKey(address))
                            {
                                sortedRegisters.Add(address, parameter);
                                sortedRegistersWs.Add(address, ws);
                            }
                            break;
                    }
                    // Register parameters other than holding registers are skipped. They are not
                    // passed to the base class either.
                    continue;
                }
                ordinaryRegisters.Add(ws);
            }

            var dataRequest = new List<FieldbusDataRequest>();

            if (sortedRegisters.Count > 0)
            {
                // Register writes are placed before the base class requests, so they go out first.
                this.PrepareWriteRegistersRequest(ref dataRequest, sortedRegisters, sortedRegistersWs);
            }

            if (ordinaryRegisters.Count > 0)
            {
                var fieldbusDataRequest = base.PrepareWriteFieldbusDataRequest(ordinaryRegisters);
                dataRequest.AddRange(fieldbusDataRequest);
            }

            return dataRequest;
        }

        /// <summary>
        /// Parses write field data response and updates appropriate write result and parameter values.
        /// </summary>
        /// <param name="dataRequest">Fieldbus data request.</param>
        /// <param name="dataResponse">Fieldbus data response.</param>
        /// <param name="writeResult">Write result.</param>
        protected override void ParseWriteFieldbusDataResponse(FieldbusDataRequest dataRequest, FieldbusDataResponse dataResponse, ref List<WriteResult> writeResult)
        {
            // Only responses on the message data block indexes are parsed here. Everything else
            // goes to the base class.
            if (!MessageDataBlockIndexes.Contains(dataRequest.CommandData.ParameterIndex))
            {
                base.ParseWriteFieldbusDataResponse(dataRequest, dataResponse, ref writeResult);
                return;
            }

            IEnumerable<IRegister> registers = (from kv in HoldingRegisters select kv.Value).Cast<IRegister>();
            // Message data arrives as pairs. The write response stores the request's command data
            // under the pair id, and the matching read response takes it out to parse the reply.
            if (dataRequest.CommandData.OperationType == FieldbusOperation.Write)
            {
                FieldbusMessageDataParser parser = new FieldbusMessageDataParser(dataRequest.CommandData.Data, true, registers);
                if (dataResponse.CommandData.ErrorClassification == 0)
                {
                    string requestPairId;
                    if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairId))
                        throw new ArgumentException(string.Format("dataRequest must contain additional info retrieved by {0} key", RequestPairIdKey), "dataRequest");
                    CommandDataBase oldRequestValueParams;
                    // TryAdd does not overwrite, so any entry left under the same id is removed
                    // first.
                    commandDataBuffer.TryRemove(requestPairId, out oldRequestValueParams);
                    commandDataBuffer.TryAdd(requestPairId, dataRequest.CommandData);
               }
                else
                {
                    // A failed write marks every register of the block as Error. Nothing is
                    // buffered, so its paired read returns early below.
                    foreach (var register in parser.Registers)
                    {
                        var writeResultItem = writeResult.FirstOrDefault(r => r.Name == register.Info.Name);
                        if (writeResultItem != null)
                        {
                            writeResultItem.SetResult(null, WriteStatus.Error, dataResponse.Timestamp);
                            register.Value.SetDeviceValue(writeResultItem);
                        }
                    }
                }
            }
            else
            {
                var dataChangeNotifications = new List<DataChangeNotification>();

                if (dataRequest.CommandData.OperationType == FieldbusOperation.Read)
                {
                    var parserWrite =
                        new FieldbusMessageDataParser(dataResponse.CommandData.Data, false, registers);
                    string requestPairId;
                    if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairId))
                        throw new ArgumentException(string.Format("dataRequest must contain additional info retrieved by {0} key", RequestPairIdKey), "dataRequest");
                    CommandDataBase oldRequestValueParams;
                    // With no buffered write for this pair, because the write failed or was
                    // already consumed, there is nothing to parse.
                    if (!commandDataBuffer.TryRemove(requestPairId, out oldRequestValueParams)) return;
                    // through an intermittent errors some light devices read response may be contains an error flag
                    if (dataResponse.Status == AsyncStatus.Successful)
                    {
                        
                        // The reply is parsed against the buffered write, which holds the
                        // addresses the block covered.
                        var parser = new FieldbusMessageDataParser(oldRequestValueParams.Data, dataResponse.CommandData.Data, registers);
                        if (!parser.IsError)
                        {
                            foreach (var item in parser.Values)
                            {
                                var writeStatus = item.IsError ? WriteStatus.Error : WriteStatus.Ok;
                                var writeResultItem = new WriteResult(item.Register.Info.Name, null);
                                writeResultItem.SetResult(item.Value, writeStatus, dataResponse.Timestamp);

                                item.Register.Value.SetDeviceValue(writeResultItem);
                                dataChangeNotifications.Add(new DataChangeNotification(item.Register.Info.Name, item.Register.Value.DeviceValue));

                                var wr = writeResult.FirstOrDefault(r => r.Name == item.Register.Info.Name);
                                if (wr != null)
                                {
                                    wr.SetResult(item.Value, writeStatus, dataResponse.Timestamp);
                                }
                            }
                        }
                        else
                        {
                            var parserError = new FieldbusMessageDataParser(oldRequestValueParams.Data, true, registers);

                            foreach (var register in parserError.Registers)
                            {
                                var writeResultItem = writeResult.FirstOrDefault(r => r.Name == register.Info.Name);
                                if (writeResultItem != null)
                                {
                                    writeResultItem.SetResult(null, WriteStatus.Error, dataResponse.Timestamp);
                                    register.Value.SetDeviceValue(writeResultItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        var parserError = new FieldbusMessageDataParser(oldRequestValueParams.Data, true, registers);

                        foreach (var register in parserError.Registers)
                        {
                            var writeResultItem = writeResult.FirstOrDefault(r => r.Name == register.Info.Name);
                            if (writeResultItem != null)
                            {
                                writeResultItem.SetResult(null, WriteStatus.Error, dataResponse.Timestamp);
                                register.Value.SetDeviceValue(writeResultItem);
                            }
                        }
                    }
                }

                // Subscribers are notified only after every value of the block is set.
                if (dataChangeNotifications.Count > 0)
                {
                    base.ProcessSubscriptionDataChanges(dataChangeNotifications);
                }
            }
        }

        /// <summary>
        /// Prepares read field data requests for provided parameters.
        /// </summary>
        /// <param name="parameters">Parameters to prepare field data requests for.</param>
        /// <param name="paramsToRead">Resulted parameters list that are prepared for read.</param>
        /// <returns>A list of prepared field data requests.</returns>
        protected override List<FieldbusDataRequest> PrepareReadFieldbusDataRequest(List<string> parameters, ref List<IParameter> paramsToRead)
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

            // Sorting by address lets contiguous registers be grouped into packages. Duplicate
            // addresses are read once.
            var inputRegs = new SortedDictionary<ushort, IParameter>();
            var holdingRegs = new SortedDictionary<ushort, IParameter>();
            var ordinaryRegs = new List<string>();

            foreach (string parameterName in parameters)
            {
                var parameter = GetParameter(parameterName);
                if (parameter == null) continue;

                var register = parameter as IRegister;
                if (register != null)
                {
                    var address = register.RegisterInfo.Address;
                    switch (register.RegisterInfo.RegisterType)
                    {
                        case RegisterType.Input:
                            if (!inputRegs.ContainsKey(address))
                                inputRegs.Add(address, register);
                            break;

                        case RegisterType.Holding:
                            if (!holdingRegs.ContainsKey(address))
                                holdingRegs.Add(address, register);
                            break;
                    }
                    continue;
                }

                ordinaryRegs.Add(parameterName);
            }

            var dataRequest = new List<FieldbusDataRequest>();

            // Input register requests come first, then holding, then the base class requests.
            if (inputRegs.Count > 0)
            {
                this.PrepareReadRegistersRequest(ref dataRequest, inputRegs, RegisterType.Input, ref paramsToRead);
            }

            if (holdingRegs.Count > 0)
            {
                this.PrepareReadRegistersRequest(ref dataRequest, holdingRegs, RegisterType.Holding, ref paramsToRead);
            }

            if (ordinaryRegs.Count > 0)
            {
                var fieldbusDataRequest = base.PrepareReadFieldbusDataRequest(ordinaryRegs, ref paramsToRead);
                dataRequest.AddRange(fieldbusDataRequest);
            }

            return dataRequest;
        }

        /// <summary>
        /// Parses read field data response and updates appropriate read result and parameter values.
        /// </summary>
        /// <param name="priority">request priority.</param>
        /// <param name="dataRequest">Fieldbus data request.</param>
        /// <param name="dataResponse">Fieldbus data response.</param>
        /// <param name="readResult">Read result.</param>
        protected override void ParseReadFieldbusDataResponse(QueuePriority priority, FieldbusDataRequest dataRequest, FieldbusDataResponse dataResponse, ref List<ReadResult> readResult)
        {
            // Only responses on the message data block indexes are parsed here. Everything else
            // goes to the base class.
            if (!MessageDataBlockIndexes.Contains(dataRequest.CommandData.ParameterIndex))
            {
                base.ParseReadFieldbusDataResponse(priority, dataRequest, dataResponse, ref readResult);
                return;
            }

            var dataChangeNotifications = new List<DataChangeNotification>();
            if (dataRequest.CommandData.OperationType == FieldbusOperation.Write)
            {
                var parser = new FieldbusMessageDataParser(dataRequest.CommandData.Data, true);
                // The command type in the write block decides whether addresses refer to input or
                // holding registers.
                var storageRegisters = parser.OperationType == RegisterCommandType.ReadInputRegisters ? InputRegisters : HoldingRegisters;
                parser.SetRegistersStorage(storageRegisters.Select(kv => kv.Value).Cast<IRegister>());

                if (dataResponse.Status == AsyncStatus.Successful && dataResponse.CommandData.ErrorClassification == 0)
                {
                    string requestPairId;
                    if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairId))
                        throw new ArgumentException(string.Format("dataRequest must contain additional info retrieved by {0} key", RequestPairIdKey), "dataRequest");
                    CommandDataBase oldRequestValueParams;
                    commandDataBuffer.TryRemove(requestPairId, out oldRequestValueParams);
                    commandDataBuffer.TryAdd(requestPairId, dataRequest.CommandData);
                }
                else
                {
                    foreach (var register in parser.Registers)
                    {
                        // Registers of a failed block have their read counter for this priority
                        // decreased here. Their paired read then returns early, so each pair
                        // decreases a register's counter once.
                        register.Value.ReadStatus.DecreaseReadCounter((int)priority);
                        var readResultItem = readResult.FirstOrDefault(r => r.Name == register.Info.Name);
                        if (readResultItem != null)
                        {
                            readResultItem.SetResult(null, ReadStatus.Error, dataResponse.Timestamp);
                            register.Value.SetDeviceValue(readResultItem);
                        }
                    }
                }
            }
            else
            {
                if (dataRequest.CommandData.OperationType == FieldbusOperation.Read)
                {
                    string requestPairId;
                    if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairId))
                        throw new ArgumentException(string.Format("DataRequest must contain additional info retrieved by {0} key", RequestPairIdKey), "dataRequest");
                    CommandDataBase oldRequestValueParams;
                    // This returns without touching counters, because a failed write has already
                    // decreased them.
                    if (!commandDataBuffer.TryRemove(requestPairId, out oldRequestValueParams)) return;

                    var oldRequestValues = new FieldbusMessageDataParser(oldRequestValueParams.Data, true);
                    var storageRegisters = (oldRequestValues.OperationType == RegisterCommandType.ReadInputRegisters
                                                ? InputRegisters
                                                : HoldingRegisters).Select(kv => kv.Value).Cast<IRegister>();

                    if (dataResponse.Status == AsyncStatus.Successful)
                    {
                        var writeResponse = new FieldbusMessageDataParser(
                            oldRequestValueParams.Data, dataResponse.CommandData.Data, storageRegisters);
                        if (!writeResponse.IsError)
                        {
                            // Counters are decreased for every register of the block, including
                            // those with no value in the reply.
                            foreach (var r in writeResponse.Registers)
                            {
                                r.Value.ReadStatus.DecreaseReadCounter((int)priority);
                            }

                            foreach (var item in writeResponse.Values)
                            {
                                var readStatus = item.IsError ? ReadStatus.Error : ReadStatus.Ok;
                                var readResultItem = new ReadResult(item.Register.Info.Name);
                                readResultItem.SetResult(item.Value, readStatus, dataResponse.Timestamp);
                                item.Register.Value.SetDeviceValue(readResultItem);
                                dataChangeNotifications.Add(new DataChangeNotification(item.Register.Info.Name, item.Register.Value.DeviceValue));

                                var rr = readResult.FirstOrDefault(r => r.Name == item.Register.Info.Name);
                                if (rr != null)
                                {
                                    rr.SetResult(item.Value, readStatus, dataResponse.Timestamp);
                                }
                            }
                        }
                        else
                        {
                            var readErrorParser = new FieldbusMessageDataParser(oldRequestValueParams.Data, true, storageRegisters);
                            foreach (var register in readErrorParser.Registers)
                            {
                                register.Value.ReadStatus.DecreaseReadCounter((int)priority);
                                var readResultItem = readResult.FirstOrDefault(r => r.Name == register.Info.Name);
                                if (readResultItem != null)
                                {
                                    readResultItem.SetResult(null, ReadStatus.Error, dataResponse.Timestamp);
                                    register.Value.SetDeviceValue(readResultItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        var readErrorParser = new FieldbusMessageDataParser(oldRequestValueParams.Data, true, storageRegisters);
                        foreach (var register in readErrorParser.Registers)
                        {
                            register.Value.ReadStatus.DecreaseReadCounter((int)priority);
                            var readResultItem = readResult.FirstOrDefault(r => r.Name == register.Info.Name);
                            if (readResultItem != null)
                            {
                                readResultItem.SetResult(null, ReadStatus.Error, dataResponse.Timestamp);
                                register.Value.SetDeviceValue(readResultItem);
                            }
                        }
                    }
                }
            }
            
            if (dataChangeNotifications.Count > 0)
            {
                base.ProcessSubscriptionDataChanges(dataChangeNotifications);
            }
        }

        /// <summary>
        /// Prepare write registers request and add request to common data request list.
        /// </summary>
        /// <param name="dataRequest">Common data request list.</param>
        /// <param name="regs">Registers to read.</param>
        /// <param name="regsWs">Write specifiers information for registers which are proviced for write.</param>
        private void PrepareWriteRegistersRequest(ref List<FieldbusDataRequest> dataRequest, SortedDictionary<ushort, IParameter> regs, SortedDictionary<ushort, WriteSpecifier> regsWs)
        {
            if (dataRequest == null)
            {
                throw new ArgumentNullException("dataRequest", "Passed data request list is not valid.");
            }
            if (regs == null)
            {
                throw new ArgumentNullException("regs", "Passed registers list is not valid.");
            }
            if (!regs.Any())
            {
                throw new ArgumentException("Passed registers list is empty.", "regs");
            }
            if (regsWs == null)
            {
                throw new ArgumentNullException("regsWs", "Passed write specifiers list is not valid.");
            }
            if (!regsWs.Any())
            {
                throw new ArgumentException("Passed write specifiers list is empty.", "regsWs");
            }

            // Each package becomes its own write/read pair with its own request number.
            var splittedLists = SplitRegistersIntoSeparatePackages(regs);
            foreach (var splittedList in splittedLists)
            {
                // create SOLMERA message data write block
                var sessionId = GetMessageDataSessionId();
                var reqNum = GetMessageDataRequestNumber();
                Dictionary<IRegister, WriteSpecifier> regs2 = new Dictionary<IRegister, WriteSpecifier>();
                foreach (var address in splittedList)
                {
                    IParameter reg = regs[address];
                    WriteSpecifier regWs = regsWs[address];
                    regs2.Add((IRegister)reg, regWs);
                }

                FieldbusMessageDataBuilder messageDataBuilder = new FieldbusMessageDataBuilder(
                    sessionId, reqNum, RegisterCommandType.WriteMultipleHoldingRegisters, regs2);

                // The write and read requests share this dictionary, so both carry the pair id
                // that links them in commandDataBuffer.
                var additionalInfo = new Dictionary<string, object>
                {
                    { RequestPairIdKey, Guid.NewGuid().ToString() }
                };

                // insert solmera message data write block write request
                var writeRequestCommand = new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                                                                      defaultMessageDataSubindex,
                                                                      messageDataBuilder.ToCommandDataBytes());
                dataRequest.Add(new FieldbusDataRequest(writeRequestCommand, DateTime.Now, additionalInfo));

                // insert solmera message data read block read request
                var readRequestCommand = new FieldbusSendCommandData(FieldbusOperation.Read,
                                                                     defaultMessageDataIndex,
                                                                     defaultMessageDataSubindex);
                dataRequest.Add(new FieldbusDataRequest(readRequestCommand, additionalInfo));
            }
        }

        /// <summary>
        /// Split provided list of registers into separate packages of SOLMERA fieldbus message data command.
        /// </summary>
        /// <param name="regs">Registers to write.</param>
        /// <returns>
        /// List of list of register addresses to split.
        /// Each list item contains registers that fits to maximum fieldbus message data size.
        /// </returns>
        private List<List<ushort>> SplitRegistersIntoSeparatePackages(SortedDictionary<ushort, IParameter> regs)
        {
            var splittedList = new List<List<ushort>>();

            ushort startAddress = 0;
            var splittedArray = new List<ushort>();

            // split registers into separate packages
            foreach (var address in regs.Keys)
            {
                // if array is empty - add
                if (!splittedArray.Any())
                {
                    startAddress = address;
                    splittedArray.Add(address);
                    continue;
                }

                // if array is not empty
                // check next register maximal address and next register address (must be the same - no missing registers)
                var previousAddress = splittedArray.Last();
                var previousRegisterSize = regs[previousAddress].Info.Size;
                var previousRegisterSizeInRegs = previousRegisterSize / 4;
                // if previous register size in bytes is odd - size in register is greater
                if (previousRegisterSize % 4 > 0) previousRegisterSizeInRegs++;
                // The address advances by 2 per started 4-byte unit. A 4-byte register at 10
                // expects the next one at 12; a 6-byte one expects 14.
                var nextExpectedAddress = (ushort)(previousAddress + previousRegisterSizeInRegs * 2);

                var registerSize = regs[address].Info.Size;
                var registerSizeInRegs = registerSize / 4;
                // if register size in bytes is odd - size in register is greater
                if (registerSize % 4 > 0) registerSizeInRegs++;
                var nextAddress = (ushort)(address + registerSizeInRegs * 2);
                // A package grows only while registers are contiguous and its end stays within
                // MaxRegistersInCommand of its start. A 4-byte register at 10 followed by an
                // 8-byte one at 12 ends at 16, a span of 6. A gap or an overflow starts a new
                // package at the current address.
                if (address == nextExpectedAddress && nextAddress - startAddress <= MaxRegistersInCommand)
                {
                    splittedArray.Add(address);
                }
                else
                {
                    splittedList.Add(splittedArray);
                    splittedArray = new List<ushort>();
                    startAddress = address;
                    splittedArray.Add(address);
                }
            }
            // check if last chunk is not empty
            if (splittedArray.Any()) splittedList.Add(splittedArray);

            return splittedList;
        }

        /// <summary>
        /// Prepare read registers request and add request to common data request list.
        /// </summary>
        /// <param name="dataRequest">Common data request list.</param>
        /// <param name="regs">Registers to read.</param>
        /// <param name="regType">Register type to read.</param>
        /// <param name="paramsToRead">Resulted parameters list that are prepared for read.</param>
        private void PrepareReadRegistersRequest(ref List<FieldbusDataRequest> dataRequest, SortedDictionary<ushort, IParameter> regs, RegisterType regType, ref List<IParameter> paramsToRead)
        {
            if (dataRequest == null)
            {
                throw new ArgumentNullException("dataRequest", "Passed data request list is not valid.");
            }
            if (regs == null)
            {
                throw new ArgumentNullException("regs", "Passed registers list is not valid.");
            }
            if (!regs.Any())
            {
                throw new ArgumentException("Passed registers list is empty.", "regs");
            }
            if (paramsToRead == null)
            {
                throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");
            }

            // regs is sorted, so First is the lowest address.
            var startAddress = regs.Keys.First();
            var previousAddress = startAddress;
            foreach (var address in regs.Keys)
            {
                // reading maximum 64 registers (set to 50) is possible.
                if (address + regs[address].Info.Size / 2 - startAddress > MaxRegistersInCommand)
                {
                    // prepare read request from start addess to previous address
                    var registersToRead4 = regs.Where(r => r.Key >= startAddress && r.Key <= previousAddress)
                        .Select(r => r.Value).Cast<IRegister>();

                    this.CreateAndEnqueueRequestsPairForReadingRegisters(registersToRead4, regType, ref dataRequest,
                                                                         ref paramsToRead);

                    // prepare read request from current to last address
                    var rest2 = regs.Where(item => item.Key >= address && item.Key > startAddress).ToDictionary(i => i.Key, i => i.Value);
                    this.PrepareReadRegistersRequest(ref dataRequest, new SortedDictionary<ushort, IParameter>(rest2), regType, ref paramsToRead);
                    return;
                }

                // check if this is the last address
                if (address == regs.Keys.Last())
                {
                    var registersToRead3 = regs.Where(r => r.Key >= startAddress && r.Key <= address)
                        .Select(r => r.Value).Cast<IRegister>();
                    this.CreateAndEnqueueRequestsPairForReadingRegisters(registersToRead3, regType, ref dataRequest,
                                                                         ref paramsToRead);
                }
                previousAddress = address;
            }
        }

        /// <summary>
        /// Create SOLMERA message data read request and add request to common data request list.
        /// </summary>
        /// <param name="registers">Register collection.</param>
        /// <param name="registerType">Register type to read.</param>
        /// <param name="dataRequest">Common data request list.</param>
        /// <param name="paramsToRead">Parameters that are prepared for read.</param>
        private void CreateAndEnqueueRequestsPairForReadingRegisters(IEnumerable<IRegister> registers, RegisterType registerType,
            ref List<FieldbusDataRequest> dataRequest, ref List<IParameter> paramsToRead)
        {
            // create SOLMERA message data read block
            var sessionId = GetMessageDataSessionId();
            var reqNum = GetMessageDataRequestNumber();

            RegisterCommandType fieldbusCommandType = RegisterCommandType.Undefined;
            switch (registerType)
            {
                case RegisterType.Holding:
                    fieldbusCommandType = RegisterCommandType.ReadHoldingRegisters;
                    break;
                case RegisterType.Input:
                    fieldbusCommandType = RegisterCommandType.ReadInputRegisters;
                    break;
                default:
                    // Other register types add no requests and no parameters, though a request
                    // number has already been used.
                    return;
            }

            var messageDataBuilder = new FieldbusMessageDataBuilder(sessionId, reqNum, fieldbusCommandType, registers);

            //insert field data read block write request
            var writeCommand = new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                                                           defaultMessageDataSubindex,
                                                           messageDataBuilder.ToCommandDataBytes());

            // The write and read requests share this dictionary, so both carry the pair id that
            // links them in commandDataBuffer.
            var additionalInfo = new Dictionary<string, object>
                                {
                                    { RequestPairIdKey, Guid.NewGuid().ToString() }
                                };

            dataRequest.Add(new FieldbusDataRequest(writeCommand, additionalInfo));

            // insert field data read block read request
            var readCommand = new FieldbusSendCommandData(FieldbusOperation.Read,
                                                          defaultMessageDataIndex,
                                                          defaultMessageDataSubindex);
            dataRequest.Add(new FieldbusDataRequest(readCommand, additionalInfo));

            // This marks as read every known register at an even address, starting at the lowest
            // address and running RegistersCount / 2 steps. A minimum of 100 with RegistersCount 6
            // gives 100, 102 and 104.
            paramsToRead.AddRange(
                GetRegistersFromAddressRange(registers.Min(r => r.RegisterInfo.Address),
                                             (ushort)(messageDataBuilder.RegistersCount / 2), registerType));
        }

        #endregion

        #region SOLMERA message data commands

        /// <summary>
        /// Data on these indexes is treated as message data by ParseReadFieldbusDataResponse and
        /// ParseWriteFieldbusDataResponse.
        /// </summary>
        private static readonly List<uint> MessageDataBlockIndexes =
          new List<uint>
          {
            1153u,
            1154u,
            1155u
          };

        private static readonly object SessionIdLockObj = new object();

        /// <summary>
        /// This reads the static list, which the type initializer fills before any instance field
        /// initializer runs.
        /// </summary>
        private readonly uint defaultMessageDataIndex = MessageDataBlockIndexes[1];
        private readonly uint messageDataIdBlockIndex = 1152u;
        private readonly uint defaultMessageDataSubindex;
        private readonly uint messageDataIdBlockSubIndex;
        private volatile ValueTypeWrapper<UInt16> sessionIdHolder;

        /// <summary>
        /// Holds the write command data of each message data pair, from its write response until
        /// its read response, keyed by the shared pair id.
        /// </summary>
        private readonly ConcurrentDictionary<string, CommandDataBase> commandDataBuffer = new ConcurrentDictionary<string, CommandDataBase>();
        private const string RequestPairIdKey = "REQUEST_PAIR_ID_KEY";

        private readonly int messageDataSessionIdRequestTimeout = 60000;

        /// <summary>
        /// Gets session id for read/write message data fieldbus commands.
        /// This feature is implemented in SOLMERA IONs.
        /// </summary>
        /// <returns>Session id</returns>
        private ushort GetMessageDataSessionId()
        {
            // The unlocked test skips the lock once an id is set. The volatile field makes a value
            // written under the lock visible to other threads.
            if (sessionIdHolder == null)
            {
                // The lock object is static. A session id request on one device therefore makes
                // every other device still needing its own id wait, for up to the 60 s request
                // timeout.
                lock (SessionIdLockObj)
                {
                    // Requires lock here since sessionIdHolder must be set only once.
                    if (sessionIdHolder == null)
                    {
                        try
                        {
                            var fdd = new FieldbusSendCommandData(FieldbusOperation.Read, messageDataIdBlockIndex,
                                                                  messageDataIdBlockSubIndex);

                            var resp = SendFieldbusData(new List<FieldbusDataRequest>
                                                            {
                                                                new FieldbusDataRequest(fdd)
                                                            },
                                                        QueuePriority.High, messageDataSessionIdRequestTimeout).First();

                            if (resp.Status == AsyncStatus.Successful &&
                                resp.CommandData.ErrorClassification == 0)
                            {
                                // The session id is the 16-bit value at offset 0 of the reply.
                                var sessionId = resp.CommandData.GetUInt16(0);
                                sessionIdHolder = new ValueTypeWrapper<UInt16>(sessionId);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // This is reached when the read failed, returned an error or threw. The random
                    // id is stored like a read one, so the device is not asked again for the life
                    // of this instance.
                    if (sessionIdHolder == null)
                    {
                        // use random session id value
                        var rnd = new Random();
                        // The upper bound of Next is exclusive, so the id covers 0 to 65535.
                        ushort sessionId = (ushort)rnd.Next(ushort.MaxValue + 1);
                        Logger.Trace(TraceLevel.Error, "Failed to receive session ID. Generated random value - {0}", sessionId);
                        sessionIdHolder = new ValueTypeWrapper<UInt16>(sessionId);
                    }
                }
            }

            return sessionIdHolder.Value;
        }

        /// <summary>
        /// Gets collection of registers from specified address range and register type.
        /// </summary>
        /// <param name="startAddr">Range start address.</param>
        /// <param name="count">Count of registers in address range includes the registers at start address.</param>
        /// <param name="regType">Register type.</param>
        /// <returns>Collection of registers.</returns>
        private List<IParameter> GetRegistersFromAddressRange(ushort startAddr, ushort count, RegisterType regType)
        {
            List<IParameter> paramList = new List<IParameter>();
            SortedDictionary<ushort, IParameter> sortedDictionary = null;
            // Any other register type yields an empty list.
            switch (regType)
            {
                case RegisterType.Holding:
                    sortedDictionary = HoldingRegisters;
                    break;
                case RegisterType.Input:
                    sortedDictionary = InputRegisters;
                    break;
            }
            if (sortedDictionary != null)
            {
                // count is in steps of 2 addresses. startAddr 100 with count 3 gives endAddr 106
                // and checks 100, 102 and 104; missing addresses are skipped.
                var endAddr = (ushort)(startAddr + count * 2);
                for (var i = startAddr; i < endAddr; i += 2)
                {
                    if (sortedDictionary.ContainsKey(i))
                    {
                        paramList.Add(sortedDictionary[i]);
                    }
                }
            }
            return paramList;
        }
        #endregion

        #region reprogramming lock
        private const uint MaxReprogramRequestAttemptCount = 10;

        public bool SendReprogramData(ReprogramSubfunctionCode subfunctionCode, byte[] data = null)
        {
            // The message, with its session id and request number, is built once and resent
            // unchanged on every attempt.
            IMessageDataRequest messageData = FieldbusMessageDataBuilder.CreateReprogramRequest(
                GetMessageDataSessionId(), GetMessageDataRequestNumber(), subfunctionCode, data);

            var isRequestAccepted = false;

            var attempt = 0u;
            // Up to MaxReprogramRequestAttemptCount write/read exchanges run one right after
            // another, with no pause between them.
            while (!isRequestAccepted && attempt < MaxReprogramRequestAttemptCount)
            {
                attempt++;
                var dataRequest = new List<FieldbusDataRequest>
                {
                    new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Write,
                        defaultMessageDataIndex, defaultMessageDataSubindex, messageData.ToCommandDataBytes())),
                    new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Read,
                        defaultMessageDataIndex, defaultMessageDataSubindex))
                };
            
                var response = this.SendFieldbusData(dataRequest, QueuePriority.Low);
                // A request counts as accepted only when both exchanges report no error and the
                // fourth byte of the read reply is 0x0D. Any other outcome counts as a failed
                // attempt.
                if (response.All(res => res.Status == AsyncStatus.Successful && res.CommandData.ErrorClassification == 0 &&
                    res.CommandData.ErrorDetails == 0) && response[1].CommandData.Data[3] == 0x0D)
                {
                    isRequestAccepted = true;
                }
            }

            return isRequestAccepted;
        }
        #endregion
    }
}
