/*
 * Reads and writes device registers and runs numbered device commands by tunnelling register
 * messages through one parameter block (index 1154, subindex 0). Each operation is sent as a pair:
 * a write carrying a command encoded by FieldbusMessageDataBuilder, then a read of the same block
 * that returns the device's reply. Every message carries a session id, fetched once from block
 * 1152 or generated at random, and a request number from a counter that wraps. For parameter reads
 * and writes, the two halves of a pair share a GUID in their additional info. The parse overrides
 * keep the write half's command data in commandDataBuffer until its read half arrives, so each
 * pair's write must be parsed before its read. Register lists are split into packages limited by
 * MaxRegistersInCommand, and parameters that are not registers go to the base class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Fieldbus
{
    /// <summary>
    /// Per-instance state is the request counter, the pair buffer and the cached session id; only
    /// the session-id lock is static.
    /// </summary>
    public class SolmeraFieldbusDeviceDataService : FieldbusDeviceDataService
    {
        /// <summary>
        /// Serialises the synchronous Send65kCommand overload on this instance, so a command and
        /// all of its status polling finish before the next command starts.
        /// </summary>
        private readonly object solmera65kCommandLock = new object();

        /// <summary>
        /// Maximum count of registers to read from device in a single request
        /// </summary>
        private byte maxRegistersInCommand = 50;

        /// <summary>
        /// 1153, 1154, 1155
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private static readonly List<uint> MessageDataBlockIndexes = new List<uint> { 1153, 1154, 1155 };

        /// <summary>
        /// 1154
        /// </summary>
        private readonly uint defaultMessageDataIndex = MessageDataBlockIndexes[1];

        /// <summary>
        /// 0
        /// </summary>
        private readonly uint defaultMessageDataSubindex = 0;

        /// <summary>
        /// 1152, 0 
        /// </summary>
        private readonly uint messageDataIdBlockIndex = 1152;

        /// <summary>
        /// Together with messageDataIdBlockIndex, addresses the block that GetMessageDataSessionId
        /// reads to obtain the session id.
        /// </summary>
        private readonly uint messageDataIdBlockSubIndex = 0;

        /// <summary>
        /// Timeout argument for the synchronous session-id read. The static session lock is held
        /// for the whole of that read.
        /// </summary>
        private readonly int messageDataSessionIdRequestTimeout = 60000;

        /// <summary>
        /// Number of MessageData DataExchange request
        /// </summary>
        private byte messageDataRequestNumber;

        /// <summary>
        /// Maps a pair GUID to the command data of a write half whose response succeeded. The entry
        /// is removed when the matching read half is parsed; a read half with no entry is ignored.
        /// An entry stays here if its read half is never parsed.
        /// </summary>
        private readonly ConcurrentDictionary<string, CommandDataBase> commandDataBuffer = new ConcurrentDictionary<string, CommandDataBase>();
        /// <summary>
        /// Key of the pair GUID in a request's additional info. Both halves of a pair are given the
        /// same dictionary instance, so both return the same id.
        /// </summary>
        private const string RequestPairIdKey = "REQUEST_PAIR_ID_KEY";
        /// <summary>
        /// Static, so session-id fetches from all instances wait on each other, even though each
        /// instance caches its own id.
        /// </summary>
        private static readonly object SessionIdLockObj = new object();
        /// <summary>
        /// Volatile so the unlocked null check in GetMessageDataSessionId sees a holder published
        /// by another thread. Once set it is never cleared here, so a failed fetch is never
        /// retried.
        /// </summary>
        private volatile ValueTypeWrapper<ushort> sessionIdHolder; 

        /// <summary>
        /// Encodes the command number and its two parameters as one WriteMultipleRegisters message
        /// and sends it as a write-then-read pair. The returned operation gets its Response from
        /// Send65kCommandCallback, which relies on the reply list keeping this order (index 0
        /// write, index 1 read).
        /// </summary>
        public override IAsyncResult BeginSend65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, AsyncCallback callback,
            object asyncState)
        {
            // On first use this blocks while the session id is fetched synchronously.
            var sessionId = GetMessageDataSessionId();
            var requestNumber = GetMessageDataRequestNumber();
            var writeCmd = new FieldbusMessageDataBuilder(sessionId, requestNumber, RegisterCommandType.WriteMultipleRegisters, cmdNumber, param1, param2);

            // These two requests carry no pair id, because Send65kCommandCallback reads the
            // replies by position rather than through commandDataBuffer.
            var requests = new List<FieldbusDataRequest>
            {
                new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Write,
                    defaultMessageDataIndex, defaultMessageDataSubindex, writeCmd.ToCommandDataBytes())),
                new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Read, defaultMessageDataIndex,
                    defaultMessageDataSubindex))
            };

            // This outer operation is what callers wait on. Send65kCommandCallback completes it
            // with a Solmera65kCommandResult.
            var result = new SimpleOperation(null, callback, asyncState);
            // The first lambda starts the fieldbus transfer. Send65kCommandCallback runs when it
            // finishes and reaches this outer operation through the child's Parent.
            result.SetChild(childCallback => BeginSendFieldbusData(requests, priority, childCallback, null), Send65kCommandCallback);

            return result;
        }

        /// <summary>
        /// Throws for anything that is not a SimpleOperation, then blocks on the wait handle before
        /// casting Response.
        /// </summary>
        public override Solmera65kCommandResult EndSend65kCommand(IAsyncResult asyncResult)
        {
            var res = asyncResult as SimpleOperation;
            if (res == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // int.MaxValue milliseconds is roughly 24.8 days, so in practice this waits until the
            // callback has completed the operation.
            asyncResult.AsyncWaitHandle.WaitOne(int.MaxValue);
            
            return (Solmera65kCommandResult)res.Response;
        }

        /// <summary>
        /// Defaults are a 30000 ms send timeout, a 2000 ms pause before the first status check, 20
        /// status polls and 2000 ms between polls.
        /// </summary>
        public override Solmera65kCommandResult Send65kCommand(FieldDeviceModel model, uint cmdNumber, uint param1, uint param2, QueuePriority priority)
        {
            return Send65kCommand(model, cmdNumber, param1, param2, priority, 30000, 2000, 20, 2000);
        }

        /// <summary>
        /// Sends the command and waits up to sendTimeout. It then polls the two command-status
        /// parameters up to attempts times, stopping at Success, Error or Timeout. With attempts 0,
        /// or when the send itself did not succeed, it returns the send status without polling.
        /// </summary>
        public override Solmera65kCommandResult Send65kCommand(FieldDeviceModel model, uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
        {
            // This Cancelled value is returned unchanged if no poll reads both status parameters
            // successfully.
            var result = new Solmera65kCommandResult(Solmera65kCommandStatus.Cancelled, 0);

            // start is taken before the lock and operationStart after it, so the two bracket the
            // time spent waiting for the lock; both are logged.
            DateTime start = DateTime.Now;
            lock (solmera65kCommandLock)
            {
                DateTime operationStart = DateTime.Now;
                // don't read result in callback because this causes multiple simultaneous packets sending
                IAsyncResult ar = BeginSend65kCommand(cmdNumber, param1, param2, priority, null, null);
                Logger.Trace(TraceLevel.Debug, "65k Cmd sent: {0} {1} {2} (prio {3})", cmdNumber, param1, param2, priority);
                // The wait's return value is ignored; IsCompleted decides whether the send
                // finished in time.
                ar.AsyncWaitHandle.WaitOne(sendTimeout);
                if (!ar.IsCompleted)
                {
                    // cancel operation explicitly
                    CancelOperation(ar);
                    // After a send timeout the operation has been cancelled and no verification
                    // runs.
                    result.Status = Solmera65kCommandStatus.Timeout;
                    Logger.Trace(TraceLevel.Warning, "65k cmd {0} ({1}, {2}) sent, status {3}, {4} ms timeout is not enough.", cmdNumber, param1, param2, result.Status, sendTimeout);
                    return result;
                }
                Solmera65kCommandResult is65kResult = EndSend65kCommand(ar);
                // attempts == 0 turns off verification. Any non-Success send result, such as
                // HardwareFailure with its error classification, is returned as is.
                if (attempts == 0 || is65kResult.Status != Solmera65kCommandStatus.Success)
                {
                    result.Status = is65kResult.Status;
                    result.DetailedStatus = is65kResult.DetailedStatus;
                    Logger.Trace(TraceLevel.Detail, "65k cmd {0} ({1}, {2}) sent without check, status {3}, elapsed {4:0} ms, wait {5:0} ms.", cmdNumber, param1, param2, result.Status, (DateTime.Now - operationStart).TotalMilliseconds, (start - operationStart).TotalMilliseconds);
                    return result;
                }
                // Gives the device verifyTimeout milliseconds before the first status read.
                Thread.Sleep(verifyTimeout);
                // The code treats ll[0] as the status and ll[1] as the detailed status, so the
                // order of these names matters.
                List<string> cmdParams = new List<string> { "CM_HregCmdInfo-CmdStatus", "CM_HregCmdInfo-CmdDetailedStatus" };
                for (int i = 0; i < attempts; i++)
                {
                    // There is no pause before the first poll, because verifyTimeout has just
                    // elapsed.
                    if (i != 0)
                    {
                        Thread.Sleep(attemptsTimeout);
                    }
                    IAsyncResult ar2 = BeginReadParameters(model, cmdParams, priority, null, null);
                    // Each poll reuses sendTimeout as its own time limit.
                    ar2.AsyncWaitHandle.WaitOne(sendTimeout);
                    if (ar2.IsCompleted)
                    {
                        List<ReadResult> ll = EndReadParameters(ar2);
                        // If either value fails to read, this attempt changes nothing and result
                        // keeps its previous value.
                        if (ll[0].Status == ReadStatus.Success && ll[1].Status == ReadStatus.Success)
                        {
                            result = new Solmera65kCommandResult((uint)ll[0].Value, (uint)ll[1].Value);
                            Logger.Trace(TraceLevel.Debug, result.ToString());
                            // Any other status keeps the loop polling. If the attempts run out,
                            // the last status read is returned.
                            if (result.Status == Solmera65kCommandStatus.Success || result.Status == Solmera65kCommandStatus.Error || result.Status == Solmera65kCommandStatus.Timeout)
                            {
                                break;
                            }                            
                        }
                    }
                    else
                    {
                        // A poll that does not finish within sendTimeout is cancelled, and its
                        // status is logged as a read error.
                        Logger.Trace(TraceLevel.Warning, "65k CmdStatus: cannot read due error.");
                        // cancel operation explicitly
                        CancelOperation(ar2);
                        // The loop continues after this, so a later successful poll can overwrite
                        // Cancelled.
                        result.Status = Solmera65kCommandStatus.Cancelled;
                    }
                }
                string msg = "65k cmd {0} ({1}, {2}) sent, status {3}, elapsed {4:0} ms, wait {5:0} ms.";
                Logger.Trace(TraceLevel.Detail, msg, cmdNumber, param1, param2, result.Status, (DateTime.Now - operationStart).TotalMilliseconds, (start - operationStart).TotalMilliseconds);
                return result;
            }
        }

        /// <summary>
        /// Cancels an operation returned by BeginSend65kCommand.
        /// </summary>
        public override void CancelSend65kCommand(IAsyncResult asyncResult)
        {
            CancelOperation(asyncResult);
        }

        /// <summary>
        /// Turns the transfer outcome into a command status. A failed transfer or a reply the
        /// parser marks as an error gives Cancelled. A reply with any failed response or non-zero
        /// error classification gives HardwareFailure. Otherwise the status is Success, and the
        /// reply's content is not examined further.
        /// </summary>
        private void Send65kCommandCallback(IAsyncResult asyncResult)
        {
            var result = asyncResult as SimpleOperation;
            if (result == null || result.Parent == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            // Responses come back in request order: [0] is the write, [1] is the read.
            var dataResponses = EndSendFieldbusData(result);

            Solmera65kCommandResult response;

            var status = Solmera65kCommandStatus.Success;
            var errClassification = 0U;

            if (result.Status.Result == OperationResult.Success)
            {
                // Only the read reply is parsed, and only its IsError flag is used here.
                var readResult = new FieldbusMessageDataParser(dataResponses[1].CommandData.Data, false);
                if (!readResult.IsError)
                {
                    // Checks both the write and the read, so either half failing marks the command
                    // as failed.
                    var packagesOk = dataResponses.All(
                        r =>
                            r.Status == AsyncStatus.Success && r.CommandData.ErrorClassification == 0);
                    if (!packagesOk)
                    {
                        status = Solmera65kCommandStatus.HardwareFailure;
                        // The classification always comes from the write response, so it can be 0
                        // even when the read half is the one that failed.
                        errClassification = dataResponses[0].CommandData.ErrorClassification;
                    }
                }
                else
                {
                    status = Solmera65kCommandStatus.Cancelled;
                }
            }
            else
            {
                status = Solmera65kCommandStatus.Cancelled;
            }

            response = new Solmera65kCommandResult(status, errClassification);
            // The outer operation receives the status result together with the transfer's own
            // OperationResult.
            result.Parent.Complete(response, result.Status.Result);
        }

        /// <summary>
        /// Maximum count of registers to read from device in a single request
        /// </summary>
        public byte MaxRegistersInCommand
        {
            get { return maxRegistersInCommand; }
            // Values above 50 are clamped to 50, and lower values are stored unchanged. For
            // example, 80 becomes 50 and 20 stays 20.
            set
            {
                if (value > 50)
                {
                    maxRegistersInCommand = 50;
                }
                else
                {
                    maxRegistersInCommand = value;
                }
            }
        }

        /// <summary>
        /// Generates number of MessageData DataExchange request
        /// </summary>
        private byte GetMessageDataRequestNumber()
        {
            // Returns the next number after incrementing; 255 wraps to 0. The first call returns
            // 1, and the sequence runs 1..255, 0, 1, and so on.
            if (messageDataRequestNumber < byte.MaxValue)
            {
                messageDataRequestNumber++;
            }
            else
            {
                messageDataRequestNumber = 0;
            }

            return messageDataRequestNumber;
        }

        #region Read Raw Device Data

        /// <summary>
        /// Reads byteCount raw bytes starting at a register address. The read starts at the even
        /// address at or below it, spanning enough registers to cover the requested bytes, and is
        /// split into chunks of at most MaxRegistersInCommand registers, each sent as a
        /// write-then-read pair. ReadRawDeviceDataCallback later joins, byte-swaps and trims the
        /// data.
        /// </summary>
        public override IAsyncResult BeginReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority,
            AsyncCallback callback, object asyncState)
        {
            // Calculate address
            uint startAddress = (address / 2) * 2;
            // startOffset is 1 for odd addresses. In that case the aligned first pair of registers
            // contributes only (2 - 1) * 2 = 2 useful bytes instead of 4.
            uint startOffset = address % 2;

            // Example: address 5, byteCount 7 gives startAddress 4 and startOffset 1. The first
            // pair supplies 2 bytes, leaving 5 bytes, so regCountToRead = 2 + 5 / 2 = 4.
            uint byteCountWithoutFirstBytes = byteCount > (2 - startOffset) * 2 ? byteCount - (2 - startOffset) * 2 : 0;

            // Calculate total register count for reading required value
            uint regCountToRead = 2 + byteCountWithoutFirstBytes / 2;
            // Continuing the example, 5 % 4 = 1, so one register is added, giving 5 registers read
            // from address 4.
            if (byteCountWithoutFirstBytes % 4 != 0)
            {
                regCountToRead++;
            }

            // Ceiling division. Example: 120 registers with a maximum of 50 gives 120 / 50 = 2
            // with remainder 20, so 3 operations of 50, 50 and 20 registers.
            int operationsCount = (int)(regCountToRead / MaxRegistersInCommand);
            if (regCountToRead % MaxRegistersInCommand != 0)
            {
                operationsCount++;
            }

            var fbRegisterType = RegisterCommandType.Undefined;

            // Any register type other than Holding is read as input registers.
            if (registerType == RegisterType.Holding)
            {
                fbRegisterType = RegisterCommandType.ReadHoldingRegisters;
            }
            else
            {
                fbRegisterType = RegisterCommandType.ReadInputRegisters;
            }

            // One session id serves every chunk, while each chunk draws its own request number.
            var sessionId = GetMessageDataSessionId();

            uint currentCountInBuffer = regCountToRead;

            List<FieldbusDataRequest> dataRequest = new List<FieldbusDataRequest>();

            for (int i = 0; i < operationsCount; i++)
            {
                var requestNumber = GetMessageDataRequestNumber();
                // Chunk i starts at startAddress + i * MaxRegistersInCommand, cast to ushort. It
                // requests the remaining count, capped at the maximum.
                var registerReadRequest = new FieldbusMessageDataBuilder(sessionId, requestNumber, fbRegisterType,
                    (ushort)(startAddress + (i * MaxRegistersInCommand)), currentCountInBuffer > MaxRegistersInCommand ? MaxRegistersInCommand : (ushort)currentCountInBuffer);
                dataRequest.Add(new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                    defaultMessageDataSubindex, registerReadRequest.ToCommandDataBytes())));
                dataRequest.Add(new FieldbusDataRequest(new FieldbusSendCommandData(FieldbusOperation.Read,
                    defaultMessageDataIndex, defaultMessageDataSubindex)));
                // In the default unchecked context, a remainder smaller than the maximum makes
                // this difference wrap to a negative int, so nothing is subtracted. That only
                // happens on the last chunk.
                if ((int)(currentCountInBuffer - MaxRegistersInCommand) >= 0)
                {
                    currentCountInBuffer -= MaxRegistersInCommand;
                }
            }

            var result = new SimpleOperation(null, callback, asyncState);

            // address and byteCount are captured so the callback can trim the joined bytes to the
            // requested window.
            result.SetChild(childCallback => BeginSendFieldbusData(dataRequest, priority, childCallback, null), ar => ReadRawDeviceDataCallback(ar, address, byteCount));

            return result;
        }

        /// <summary>
        /// Same pattern as EndSend65kCommand, but it returns the byte array set by
        /// ReadRawDeviceDataCallback.
        /// </summary>
        public override byte[] EndReadRawDeviceData(IAsyncResult asyncResult)
        {
            var res = asyncResult as SimpleOperation;
            if (res == null)
            {
                throw new ArgumentException("asyncResult is invalid");
            }
            asyncResult.AsyncWaitHandle.WaitOne(int.MaxValue);

            return (byte[])res.Response;
        }

        /// <summary>
        /// Completes the outer operation with the requested bytes. Any failure yields an empty
        /// array, yet the operation is still completed with OperationResult.Success. Callers can
        /// only detect failure from the array's length.
        /// </summary>
        private void ReadRawDeviceDataCallback(IAsyncResult asyncResult, uint address, uint byteCount)
        {
            var result = asyncResult as SimpleOperation;
            if (result == null || result.Parent == null || !(result.Parent is SimpleOperation))
            {
                throw new ArgumentException("asyncResult is invalid");
            }

            var responses = EndSendFieldbusData(result);
            var requests = result.Request as List<FieldbusDataRequest>;
            var sourceResult = result.Parent as SimpleOperation;

            var bytes = new List<byte>();

            // If a single response failed or has a non-zero classification, no data is collected
            // and the result is empty.
            if (responses.All(r => r.Status == AsyncStatus.Success && r.CommandData.ErrorClassification == 0))
            {
                // Odd indexes are the read replies. Each is parsed together with the preceding
                // write, whose encoded command the parser needs to interpret the reply.
                for (var i = 1; i < responses.Count; i += 2)
                {
                    var request = requests[i - 1];
                    var response = responses[i];

                    var dataParser = new FieldbusMessageDataParser(request.CommandData.Data, response.CommandData.Data);
                    if (dataParser.IsError)
                    {
                        // One bad chunk discards the data from every chunk, not just its own.
                        bytes.Clear();
                        break;
                    }

                    bytes.AddRange(dataParser.RawData);
                }
            }

            // Swap odd and even bytes
            // {1, 2, 3, 4} => {2, 1, 4, 3}
            var byteData = SwapOddAndEvenPairs(bytes).ToArray();

            var res = new byte[0];
            // 0 for even addresses and 2 for odd ones. Because the read started at the even
            // address below, the first register's two bytes are skipped.
            var trimmedAddress = address % 2 * 2;
            // When there are too few bytes to cover the window, res stays empty. For address 5 and
            // 7 bytes, at least 9 bytes are needed.
            if (byteData.Length >= trimmedAddress + byteCount)
            {
                res = new byte[byteCount];
                Array.Copy(byteData, trimmedAddress, res, 0, byteCount);
            }

            sourceResult.Complete(res.ToArray(), OperationResult.Success);
        }

        private List<T> SwapOddAndEvenPairs<T>(List<T> source)
        {
            // Works on a copy, so the caller's list is unchanged. An odd trailing element stays in
            // place: {1, 2, 3} becomes {2, 1, 3}.
            var list = source.ToList();
            for (var i = 0; i < list.Count; i += 2)
            {
                if (i != list.Count - 1)
                {
                    list.Reverse(i, 2);
                }
            }

            return list;
        }
        #endregion
        #region Fieldbus Data Read

        /// <summary>
        /// Validates its arguments, then sorts the requested names into input and holding register
        /// maps keyed by address. Each map is turned into paired message-data requests, and every
        /// other known parameter goes to the base class. Requests are ordered input, then holding,
        /// then simple parameters, and paramsToRead is extended with the registers each pair
        /// covers.
        /// </summary>
        protected override List<FieldbusDataRequest> PrepareReadFieldbusDataRequest(FieldDeviceModel model,
            List<string> parameters, ref List<IParameter> paramsToRead)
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

            // SortedDictionary keeps addresses ascending, which PrepareReadRegistersRequest needs
            // for its window splitting.
            var holdingRegs = new SortedDictionary<ushort, IParameter>();
            var inputRegs = new SortedDictionary<ushort, IParameter>();
            var simpleParams = new List<string>();

            foreach (var param in parameters)
            {
                // Names the model does not know return null and are skipped without any error.
                var paramInfo = model.GetParameter(param);
                if (paramInfo != null)
                {
                    var reg = paramInfo as IRegister;
                    if (reg != null)
                    {
                        var address = reg.RegisterInfo.Address;
                        switch (reg.RegisterInfo.RegisterType)
                        {
                            case RegisterType.Input:
                                // When two names map to the same address, the first one wins and
                                // the later one is dropped.
                                if (!inputRegs.ContainsKey(address))
                                {
                                    inputRegs.Add(address, reg);
                                }
                                break;

                            case RegisterType.Holding:
                                if (!holdingRegs.ContainsKey(address))
                                {
                                    holdingRegs.Add(address, reg);
                                }
                                break;
                        }
                    }
                    else
                    {
                        // Only parameters that are not registers reach the base implementation. A
                        // register of any type other than Input or Holding matches no case and is
                        // silently dropped.
                        simpleParams.Add(param);
                    }
                }
            }

            var dataRequest = new List<FieldbusDataRequest>();

            // Both register groups append to the same dataRequest list.
            if (inputRegs.Count > 0)
            {
                PrepareReadRegistersRequest(model, ref dataRequest, inputRegs, RegisterType.Input,
                    ref paramsToRead);
            }

            if (holdingRegs.Count > 0)
            {
                PrepareReadRegistersRequest(model, ref dataRequest, holdingRegs, RegisterType.Holding,
                    ref paramsToRead);
            }

            if (simpleParams.Count > 0)
            {
                var simpleReadDataRequest = base.PrepareReadFieldbusDataRequest(model, simpleParams, ref paramsToRead);
                dataRequest.AddRange(simpleReadDataRequest);
            }

            return dataRequest;
        }

        /// <summary>
        /// Handles the replies to message-data pairs and passes anything on other blocks to the
        /// base class. A successful write half is stored under its pair id. The read half later
        /// takes that entry back and decodes the register values from the stored command plus the
        /// reply. Each failure path marks the requested registers as Error.
        /// </summary>
        protected override void ParseReadFieldbusDataResponse(FieldDeviceModel model, QueuePriority priority,
            FieldbusDataRequest dataRequest, FieldbusDataResponse dataResponse, ref List<ReadResult> readResult)
        {
            // Replies for blocks other than 1153, 1154 and 1155 are plain parameters, so the base
            // class parses them.
            if (!MessageDataBlockIndexes.Contains(dataRequest.CommandData.ParameterIndex))
            {
                base.ParseReadFieldbusDataResponse(model, priority, dataRequest, dataResponse, ref readResult);
                return;
            }

            // For the write half, the only job is to remember the command, or to fail its
            // registers. The check below then returns, since this is not a read.
            if (dataRequest.CommandData.OperationType == FieldbusOperation.Write)
            {
                // The parser decodes the command's operation type. Anything other than
                // ReadInputRegisters selects the holding map as register storage.
                var ownParser = new FieldbusMessageDataParser(dataRequest.CommandData.Data, true, null);
                var ownRegs = ownParser.OperationType == RegisterCommandType.ReadInputRegisters
                    ? model.InputRegisters
                    : model.HoldingRegisters;
                ownParser.SetRegistersStorage(ownRegs.Select(kv => kv.Value).Cast<IRegister>());

                // A write half counts as successful only with AsyncStatus.Success and a zero error
                // classification.
                if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.ErrorClassification == 0)
                {
                    string requestPairId;

                    if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairId))
                    {
                        throw new ArgumentException(
                            string.Format("dataRequest must contain additional info retrieved by {0} key",
                                RequestPairIdKey), "dataRequest");
                    }

                    CommandDataBase temporaryOut;

                    // Removing before adding replaces any stale entry under the same id, so TryAdd
                    // cannot fail on a duplicate.
                    commandDataBuffer.TryRemove(requestPairId, out temporaryOut);
                    commandDataBuffer.TryAdd(requestPairId, dataRequest.CommandData);
                }
                else
                {
                    // A failed write means no reply will be decoded, so each register in the
                    // command gets its read counter decreased and is marked Error.
                    foreach (var register in ownParser.Registers)
                    {
                        register.Value.ReadStatus.DecreaseReadCounter((int)priority);
                        var readRes = readResult.FirstOrDefault(r => r.Name == register.Info.Name);
                        if (readRes != null)
                        {
                            readRes.SetResult(null, ReadStatus.Error, dataResponse.Timestamp);
                            register.Value.SetDeviceValue(readRes);
                        }
                    }
                }
            }

            // Anything that is neither a read nor a write ends here.
            if (dataRequest.CommandData.OperationType != FieldbusOperation.Read)
                return;

            var changedValues = new List<DataChangeNotification>();

            string requestPairIdKey;

            if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairIdKey))
            {
                throw new ArgumentException(
                    string.Format("DataRequest must contain additional info retrieved by {0} key", RequestPairIdKey),
                    "dataRequest");
            }

            CommandDataBase val;

            // No entry means the write half failed and was already handled, or this read arrived
            // before its write was parsed. In both cases the reply is dropped.
            if (!commandDataBuffer.TryRemove(requestPairIdKey, out val))
            {
                return;
            }

            var requestParser = new FieldbusMessageDataParser(val.Data, true, null);
            var requestRegs = requestParser.OperationType == RegisterCommandType.ReadInputRegisters
                ? model.InputRegisters
                : model.HoldingRegisters;
            var regsStorage = requestRegs.Select(kv => kv.Value).Cast<IRegister>();

            // The success branch relies on the reply parser's IsError flag rather than on the
            // error classification.
            if (dataResponse.Status == AsyncStatus.Success)
            {
                var dataParser = new FieldbusMessageDataParser(val.Data, dataResponse.CommandData.Data, regsStorage);

                if (!dataParser.IsError)
                {
                    foreach (var reg in dataParser.Registers)
                    {
                        reg.Value.ReadStatus.DecreaseReadCounter((int)priority);
                    }

                    // A notification is queued for every decoded value, including values flagged
                    // as errors. Matching entries in readResult are updated as well.
                    foreach (var item in dataParser.Values)
                    {
                        var resultComplete = item.IsError ? ReadStatus.Error : ReadStatus.Success;

                        var readRes = new ReadResult(item.Register.Info.Name);
                        readRes.SetResult(item.Value, resultComplete, dataResponse.Timestamp);
                        item.Register.Value.SetDeviceValue(readRes);
                        // DeviceValue is read after SetDeviceValue, so the notification carries
                        // the value just stored.
                        changedValues.Add(new DataChangeNotification(item.Register.Info.Name, item.Register.Value.DeviceValue));

                        var result = readResult.FirstOrDefault(r => r.Name == item.Register.Info.Name);
                        if (result != null)
                        {
                            result.SetResult(item.Value, resultComplete, dataResponse.Timestamp);
                        }
                    }
                }
                else
                {
                    // When the reply cannot be parsed, the stored command alone is re-parsed to
                    // learn which registers were requested, and each of them is marked Error.
                    var dataParserWithError = new FieldbusMessageDataParser(val.Data, true, regsStorage);

                    foreach (var reg in dataParserWithError.Registers)
                    {
                        reg.Value.ReadStatus.DecreaseReadCounter((int)priority);
                        var readRes = readResult.FirstOrDefault(r => r.Name == reg.Info.Name);
                        if (readRes != null)
                        {
                            readRes.SetResult(null, ReadStatus.Error, dataResponse.Timestamp);
                            reg.Value.SetDeviceValue(readRes);
                        }
                    }
                }
            }
            else
            {
                // Transport failure of the read half is handled the same way as a reply that
                // cannot be parsed.
                var dataParser = new FieldbusMessageDataParser(val.Data, true, regsStorage);

                foreach (var reg in dataParser.Registers)
                {
                    reg.Value.ReadStatus.DecreaseReadCounter((int)priority);
                    var readRes = readResult.FirstOrDefault(r => r.Name == reg.Info.Name);
                    if (readRes != null)
                    {
                        readRes.SetResult(null, ReadStatus.Error, dataResponse.Timestamp);
                        reg.Value.SetDeviceValue(readRes);
                    }
                }
            }

            // DataChanged is raised once per reply, and only when values were decoded.
            if (changedValues.Count > 0)
            {
                RaiseDataChanged(changedValues);
            }
        }

        /// <summary>
        /// Splits the ascending register map into windows. A window ends before the first register
        /// whose end (address + Size / 2) lies more than MaxRegistersInCommand past the window
        /// start; the registers before it are emitted as one pair, and the rest are processed
        /// recursively. Example with a maximum of 50: registers at 0, 10 and 60, each of size 4,
        /// give windows [0, 10] and [60]. Gaps inside a window are allowed.
        /// </summary>
        private void PrepareReadRegistersRequest(FieldDeviceModel model, ref List<FieldbusDataRequest> dataRequest, SortedDictionary<ushort, IParameter> regs,
            RegisterType regType, ref List<IParameter> paramsToRead)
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

            // The keys are sorted, so the first key is the lowest address and starts the window.
            ushort startAddress = regs.Keys.First();

            ushort previousAddress = startAddress;

            foreach (var address in regs.Keys)
            {
                // Example: a register at 60 of size 4 ends at 62. Since 62 - 0 > 50, the window
                // that started at 0 closes before it.
                var regSizeSum = (ushort)(address + regs[address].Info.Size / 2);

                // Subtract start address from the sum to understand how much registers we need to read from specified starting address
                if ((regSizeSum - startAddress) > MaxRegistersInCommand)
                {
                    var addr = address;

                    // When the very first register alone is too large, previousAddress still
                    // equals startAddress, so that register is emitted on its own.
                    var registersToRead = regs.Where(r => r.Key >= startAddress && r.Key <= previousAddress).Select(r => r.Value).Cast<IRegister>();
                    CreateAndEnqueueRequestsPairForReadingRegisters(model, registersToRead, regType, ref dataRequest,
                        ref paramsToRead);

                    // The condition Key > startAddress excludes the window's first register, so
                    // each recursion has fewer registers and the recursion ends.
                    var newRegs = regs.Where(item => item.Key >= addr && item.Key > startAddress).ToDictionary(i => i.Key, i => i.Value);
                    PrepareReadRegistersRequest(model, ref dataRequest, new SortedDictionary<ushort, IParameter>(newRegs), regType,
                        ref paramsToRead);
                    break;
                }

                // Reaching the last key without overflowing emits everything from the window start
                // onwards.
                if (address == regs.Keys.Last())
                {
                    var registersToRead = regs.Where(r => r.Key >= startAddress && r.Key <= address).Select(r => r.Value).Cast<IRegister>();
                    CreateAndEnqueueRequestsPairForReadingRegisters(model, registersToRead, regType, ref dataRequest,
                        ref paramsToRead);
                }
                previousAddress = address;
            }
        }

        /// <summary>
        /// Emits one write-then-read pair for a window of registers. Both halves share a single
        /// additional-info dictionary with a fresh GUID, which the parse overrides use to match
        /// them. The model registers in the encoded range are then added to paramsToRead.
        /// </summary>
        private void CreateAndEnqueueRequestsPairForReadingRegisters(FieldDeviceModel model, IEnumerable<IRegister> registers, RegisterType registerType, ref List<FieldbusDataRequest> dataRequest, ref List<IParameter> paramsToRead)
        {
            var sessionId = GetMessageDataSessionId();
            var requestNumber = GetMessageDataRequestNumber();

            var fbRegisterType = RegisterCommandType.Undefined;

            switch (registerType)
            {
                case RegisterType.Holding:
                    fbRegisterType = RegisterCommandType.ReadHoldingRegisters;
                    break;
                case RegisterType.Input:
                    fbRegisterType = RegisterCommandType.ReadInputRegisters;
                    break;
                // Types other than Holding and Input return without adding anything, even though a
                // session id and a request number were already drawn.
                default:
                    return;
            }

            var registerReadRequest =
                new FieldbusMessageDataBuilder(sessionId, requestNumber, fbRegisterType, registers);

            var commandData = new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                defaultMessageDataSubindex, registerReadRequest.ToCommandDataBytes());

            // A new GUID per pair keeps commandDataBuffer entries apart even when request numbers
            // repeat after wrapping.
            var additonalInfo = new Dictionary<string, object>() { { RequestPairIdKey, Guid.NewGuid().ToString() } };

            dataRequest.Add(new FieldbusDataRequest(commandData, additonalInfo));

            var readCommand = new FieldbusSendCommandData(FieldbusOperation.Read, defaultMessageDataIndex,
                defaultMessageDataSubindex);
            dataRequest.Add(new FieldbusDataRequest(readCommand, additonalInfo));

            // The range starts at the lowest register address and covers the builder's
            // RegistersCount addresses. As a result, model registers inside the range that were
            // not requested are also added.
            paramsToRead.AddRange(GetRegistersFromAddressRange(model,
                    registers.Min(r => r.RegisterInfo.Address), (ushort)(registerReadRequest.RegistersCount / 2),
                    registerType));
        }

        /// <summary>
        /// Collects model registers at even addresses from startAddr up to startAddr + count * 2.
        /// Example: start 10, count 3 checks 10, 12 and 14. Addresses with no register are skipped,
        /// and a register type other than Holding or Input yields an empty list.
        /// </summary>
        private List<IParameter> GetRegistersFromAddressRange(FieldDeviceModel model, ushort startAddr, ushort count, RegisterType regType)
        {
            var result = new List<IParameter>();

            SortedDictionary<ushort, IParameter> regs = null;

            switch (regType)
            {
                case RegisterType.Holding:
                    regs = model.HoldingRegisters;
                    break;
                case RegisterType.Input:
                    regs = model.InputRegisters;
                    break;
            }

            if (regs != null)
            {
                // count is a number of two-address steps, so the end is start + count * 2, and the
                // end itself is excluded.
                var countTo = (ushort)(startAddr + count * 2);
                for (ushort addr = startAddr; addr < countTo; addr += 2)
                {
                    if (regs.ContainsKey(addr))
                    {
                        result.Add(regs[addr]);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lazily fetches the session id, using a double-checked lock.
        /// </summary>
        private ushort GetMessageDataSessionId()
        {
            // Fast path: once a holder exists, no lock is taken.
            if (sessionIdHolder == null)
            {
                lock (SessionIdLockObj)
                {
                    if (sessionIdHolder == null)
                    {
                        try
                        {
                            // Send read request to receive session Id
                            var sessionIdCommand = new FieldbusSendCommandData(FieldbusOperation.Read, messageDataIdBlockIndex, messageDataIdBlockSubIndex);
                            // Synchronous read at Low priority. Any exception from it, or from
                            // First() on an empty reply, is swallowed so that the fallback below
                            // runs.
                            var dataResponses = SendFieldbusData(
                                   new List<FieldbusDataRequest> { new FieldbusDataRequest(sessionIdCommand) }, QueuePriority.Low, messageDataSessionIdRequestTimeout);

                            var dataResponse = dataResponses.First();
                            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.ErrorClassification == 0)
                            {
                                // The session id is the first 16-bit value of the reply.
                                var receivedValue = dataResponse.CommandData.GetUInt16(0);
                                sessionIdHolder = new ValueTypeWrapper<ushort>(receivedValue);
                            }
                        }
                        catch (Exception)
                        {
                            // ignored 
                        }
                    }

                    // Runs when the read failed or threw. The random id is cached like a received
                    // one and is never replaced.
                    if (sessionIdHolder == null)
                    {
                        // Generate random number
                        var rand = new Random();
                        // Next(65536) returns 0..65535, covering every ushort value.
                        var value = (ushort)(rand.Next(ushort.MaxValue + 1));
                        Logger.Trace(TraceLevel.Warning, "Failed to receive session ID. Generated random value - {0}", value);
                        sessionIdHolder = new ValueTypeWrapper<ushort>(value);
                    }
                }
            }

            return sessionIdHolder.Value;
        }

        #endregion

        #region Fieldbus Data Write

        /// <summary>
        /// Validates the list, sends holding registers as message-data pairs and passes every other
        /// known parameter that is not a register to the base class. Input registers and unknown
        /// names are dropped silently.
        /// </summary>
        protected override List<FieldbusDataRequest> PrepareWriteFieldbusDataRequest(FieldDeviceModel model, List<WriteSpecifier> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
            }

            if (parameters.Count <= 0)
            {
                throw new ArgumentException("Passed parameters list is empty.", "parameters");
            }

            var possibleHoldingRegs = new SortedDictionary<ushort, IParameter>();
            var holdingRegsWithOrigWs = new SortedDictionary<ushort, WriteSpecifier>();
            var simpleParams = new List<WriteSpecifier>();

            foreach (var param in parameters)
            {
                var paramInfo = model.GetParameter(param.Name);
                if (paramInfo != null)
                {
                    var reg = paramInfo as IRegister;
                    if (reg != null)
                    {
                        var address = reg.RegisterInfo.Address;

                        // Only holding registers are collected for writing. An input register is
                        // neither written nor forwarded.
                        if (reg.RegisterInfo.RegisterType == RegisterType.Holding)
                        {
                            // When two specifiers share an address, the first is kept in both
                            // maps, so their keys always stay identical.
                            if (!possibleHoldingRegs.ContainsKey(address))
                            {
                                possibleHoldingRegs.Add(address, reg);
                                holdingRegsWithOrigWs.Add(address, param);
                            }
                        }
                    }
                    else
                    {
                        simpleParams.Add(param);
                    }
                }
            }

            var dataRequest = new List<FieldbusDataRequest>();

            if (possibleHoldingRegs.Count > 0)
            {
                PrepareWriteRegistersRequest(ref dataRequest, possibleHoldingRegs, holdingRegsWithOrigWs);
            }

            if (simpleParams.Count > 0)
            {
                var simpleWriteDataRequest = base.PrepareWriteFieldbusDataRequest(model, simpleParams);
                dataRequest.AddRange(simpleWriteDataRequest);
            }
            return dataRequest;
        }

        /// <summary>
        /// Parses the replies to write pairs in the same way as ParseReadFieldbusDataResponse,
        /// except that register storage is always the holding map and the results are WriteResult
        /// entries. The read half's reply is decoded against the stored write command to confirm
        /// the written values.
        /// </summary>
        protected override void ParseWriteFieldbusDataResponse(FieldDeviceModel model, FieldbusDataRequest dataRequest,
            FieldbusDataResponse dataResponse, ref List<WriteResult> writeResult)
        {
            if (!MessageDataBlockIndexes.Contains(dataRequest.CommandData.ParameterIndex))
            {
                base.ParseWriteFieldbusDataResponse(model, dataRequest, dataResponse, ref writeResult);
                return;
            }

            // Writes go to holding registers only, so the holding map is the storage for every
            // parser in this method.
            var ownRegStorage = model.HoldingRegisters.Select(kv => kv.Value).Cast<IRegister>();

            if (dataRequest.CommandData.OperationType == FieldbusOperation.Write)
            {
                var ownParser = new FieldbusMessageDataParser(dataRequest.CommandData.Data, true, ownRegStorage);

                // Unlike the read path, only the error classification decides whether the write
                // half succeeded; its AsyncStatus is not checked.
                if (dataResponse.CommandData.ErrorClassification == 0)
                {
                    string requestPairId;

                    if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairId))
                    {
                        throw new ArgumentException(
                            string.Format("dataRequest must contain additional info retrieved by {0} key",
                                RequestPairIdKey), "dataRequest");
                    }

                    CommandDataBase temporaryOut;

                    // Replaces any stale entry before storing this write's command for its read
                    // half.
                    commandDataBuffer.TryRemove(requestPairId, out temporaryOut);
                    commandDataBuffer.TryAdd(requestPairId, dataRequest.CommandData);
                }
                else
                {
                    // A rejected write marks each register named in the command as a write Error.
                    foreach (var register in ownParser.Registers)
                    {
                        var writeRes = writeResult.FirstOrDefault(r => r.Name == register.Info.Name);
                        if (writeRes != null)
                        {
                            writeRes.SetResult(null, WriteStatus.Error, dataResponse.Timestamp);
                            register.Value.SetDeviceValue(writeRes);
                        }
                    }
                }
            }
            var changedValues = new List<DataChangeNotification>();

            if (dataRequest.CommandData.OperationType == FieldbusOperation.Read)
            {
                var dataParser = new FieldbusMessageDataParser(dataResponse.CommandData.Data, false, ownRegStorage);

                string requestPairIdKey;

                if (!dataRequest.TryGetInfo(RequestPairIdKey, out requestPairIdKey))
                {
                    throw new ArgumentException(
                        string.Format("dataRequest must contain additional info retrieved by {0} key", RequestPairIdKey),
                        "dataRequest");
                }

                CommandDataBase val;

                // With no stored write, because the write failed or its read arrived first, the
                // reply is ignored.
                if (!commandDataBuffer.TryRemove(requestPairIdKey, out val))
                {
                    return;
                }

                if (dataResponse.Status == AsyncStatus.Success)
                {
                    var forWriteOperationDataParser = new
                        FieldbusMessageDataParser(val.Data, dataResponse.CommandData.Data, ownRegStorage);
                    // The stored command and the reply are parsed together. Each value becomes the
                    // register's device value, produces a notification and updates any matching
                    // writeResult entry.
                    if (!forWriteOperationDataParser.IsError)
                    {
                        foreach (var item in forWriteOperationDataParser.Values)
                        {
                            var status = item.IsError ? WriteStatus.Error : WriteStatus.Success;

                            var writeRes = new WriteResult(item.Register.Info.Name, null);
                            writeRes.SetResult(item.Value, status, dataResponse.Timestamp);
                            item.Register.Value.SetDeviceValue(writeRes);
                            changedValues.Add(new DataChangeNotification(item.Register.Info.Name, item.Register.Value.DeviceValue));

                            var result = writeResult.FirstOrDefault(r => r.Name == item.Register.Info.Name);
                            if (result != null)
                            {
                                result.SetResult(item.Value, status, dataResponse.Timestamp);
                            }
                        }
                    }
                    else
                    {
                        // When the reply cannot be parsed, the registers listed in the stored
                        // write command are marked Error.
                        var forWriteOperationDataParserWithError = new
                            FieldbusMessageDataParser(val.Data, true, ownRegStorage);

                        foreach (var reg in forWriteOperationDataParserWithError.Registers)
                        {
                            var writeRes = writeResult.FirstOrDefault(r => r.Name == reg.Info.Name);
                            if (writeRes != null)
                            {
                                writeRes.SetResult(null, WriteStatus.Error, dataResponse.Timestamp);
                                reg.Value.SetDeviceValue(writeRes);
                            }
                        }
                    }
                }
                else
                {
                    // Transport failure of the read half produces the same Error marking as an
                    // unparsable reply.
                    var forWriteOperationDataParserWithError = new
                            FieldbusMessageDataParser(val.Data, true, ownRegStorage);

                    foreach (var reg in forWriteOperationDataParserWithError.Registers)
                    {
                        var writeRes = writeResult.FirstOrDefault(r => r.Name == reg.Info.Name);
                        if (writeRes != null)
                        {
                            writeRes.SetResult(null, WriteStatus.Error, dataResponse.Timestamp);
                            reg.Value.SetDeviceValue(writeRes);
                        }
                    }
                }
            }

            if (changedValues.Count > 0)
            {
                RaiseDataChanged(changedValues);
            }
        }

        /// <summary>
        /// Validates its inputs and then builds one write-then-read pair per contiguous package
        /// from SplitRegistersIntoSeparatePackages. Each pair gets its own request number and GUID.
        /// </summary>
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

            // Each package is a list of addresses that are keys in both regs and regsWs, so the
            // lookups below always find them.
            var splittedRegGroupes = SplitRegistersIntoSeparatePackages(regs);
            foreach (var splittedRegGrouped in splittedRegGroupes)
            {
                var sessionId = GetMessageDataSessionId();
                var requestNumber = GetMessageDataRequestNumber();

                var dictForRegWriting = new Dictionary<IRegister, WriteSpecifier>();

                foreach (var address in splittedRegGrouped)
                {
                    var parameter = regs[address];
                    var writeSpec = regsWs[address];
                    // Each register is paired with its own write specifier, so the builder can
                    // encode the value to write.
                    dictForRegWriting.Add((IRegister)parameter, writeSpec);
                }

                var regWriteReq = new FieldbusMessageDataBuilder(sessionId, requestNumber,
                    RegisterCommandType.WriteMultipleRegisters, dictForRegWriting);

                // Both halves share this dictionary, so the pair id can be found from either the
                // write or the read response.
                var additionalInfo = new Dictionary<string, object>() { { RequestPairIdKey, Guid.NewGuid().ToString() } };
                var regWriteReqCmd = new FieldbusSendCommandData(FieldbusOperation.Write, defaultMessageDataIndex,
                    defaultMessageDataSubindex, regWriteReq.ToCommandDataBytes());

                // Only the write half uses the overload that takes a timestamp.
                dataRequest.Add(new FieldbusDataRequest(regWriteReqCmd, DateTime.Now, additionalInfo));

                var regReadReqCmd = new FieldbusSendCommandData(FieldbusOperation.Read, defaultMessageDataIndex,
                    defaultMessageDataSubindex);
                dataRequest.Add(new FieldbusDataRequest(regReadReqCmd, additionalInfo));
            }
        }

        /// <summary>
        /// Groups ascending addresses into packages of registers that follow each other without
        /// gaps. Each register occupies ceil(Size / 4) * 2 addresses. A register joins the current
        /// package only if it starts exactly where the previous one ends and the package then spans
        /// at most MaxRegistersInCommand addresses. Any gap starts a new package.
        /// </summary>
        private List<List<ushort>> SplitRegistersIntoSeparatePackages(SortedDictionary<ushort, IParameter> regs)
        {
            var result = new List<List<ushort>>();

            ushort packageStartAddress = 0x00;

            // List of registers consision in one package to write
            var resultPayload = new List<ushort>();

            foreach (var address in regs.Keys)
            {
                // The first register always opens a package.
                if (!resultPayload.Any())
                {
                    packageStartAddress = address;

                    resultPayload.Add(address);
                    continue;
                }

                var previousRegisterAddress = resultPayload.Last();

                ushort bytesCountInPrevReg = regs[previousRegisterAddress].Info.Size;
                // Rounds the size up to whole 4-byte units. Example: size 6 gives 6 / 4 = 1, and
                // remainder 2 raises it to 2 units, which is 4 addresses.
                int dividedByFourForPrevReg = bytesCountInPrevReg / 4;
                if (bytesCountInPrevReg % 4 > 0)
                {
                    dividedByFourForPrevReg++;
                }
                // Two addresses per 4-byte unit. A register of size 4 at address 0 therefore ends
                // at 2, which is where the next one must start.
                ushort regForPrevAddrCount = (ushort)(dividedByFourForPrevReg * 2);
                ushort nextAddressForLastReg = (ushort)(previousRegisterAddress + regForPrevAddrCount);

                ushort bytesCountInCurrReg = regs[address].Info.Size;
                int dividedByFourForCurrReg = bytesCountInCurrReg / 4;
                if (bytesCountInCurrReg % 4 > 0)
                {
                    dividedByFourForCurrReg++;
                }
                ushort regForCurrAddrCount = (ushort)(dividedByFourForCurrReg * 2);
                ushort nextAddrForCurr = (ushort)(address + regForCurrAddrCount);

                // Example with a maximum of 50: a register at 2 of size 6 ends at 6, and 6 - 0 ≤
                // 50, so it joins the package started at 0. A register at 10 after it would start
                // a new package.
                if (address == nextAddressForLastReg && !((nextAddrForCurr - packageStartAddress) > this.MaxRegistersInCommand))
                {
                    resultPayload.Add(address);
                }
                else
                {
                    result.Add(resultPayload);
                    resultPayload = new List<ushort>();

                    packageStartAddress = address;

                    resultPayload.Add(address);
                }
            }

            // Closes the last open package. An empty input yields an empty list.
            if (resultPayload.Any())
            {
                result.Add(resultPayload);
            }

            return result;
        }
        #endregion
    }
}
