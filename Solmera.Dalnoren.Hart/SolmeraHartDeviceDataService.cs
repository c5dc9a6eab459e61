/*
 * Exchanges model parameters and raw bytes with a field device through 32-bit registers. Registers
 * are addressed in steps of two, and three configurable device commands carry the reads and
 * writes. 65k commands work by writing three values to a register block and then polling two
 * status parameters. The Prepare overrides sort requested parameters by address into grouped read
 * or write requests and hand non-register parameters to the HartDeviceDataService base. The Parse
 * overrides decode each response back into model values, result lists and change notifications.
 * Asynchronous calls wrap a child BeginSendHartData in a SimpleOperation whose callback completes
 * the parent, and MaxRegistersInCommand and MaxQueryLength bound every grouped request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
    public class SolmeraHartDeviceDataService : HartDeviceDataService
    {
        /// <summary>
        /// Serializes the synchronous Send65kCommand on one instance, so one command's write and
        /// status polling are not interleaved with another Send65kCommand. BeginSend65kCommand does
        /// not take this lock.
        /// </summary>
        readonly object solmera65kCommandLock = new object();

        /// <summary>
        /// Register limit per command. It starts at 45, which is also the highest value the
        /// MaxRegistersInCommand setter accepts.
        /// </summary>
        byte maxRegistersInCommand = 45;
        /// <summary>
        /// Byte limit per request payload. It starts at 72, the lowest value MaxQueryLength
        /// accepts; at four bytes per register, 72 allows 18 registers.
        /// </summary>
        uint maxQueryLength = 72;


        /// <summary>
        /// Initializes a new instance of the SolmeraHartDeviceDataService class.
        /// </summary>
        public SolmeraHartDeviceDataService()
        {
            // Default command numbers for input reads, holding reads and holding writes.
            // WriteHoldingRegistersCommand also carries the 65k command block.
            ReadInputRegistersCommand = 210;
            ReadHoldingRegistersCommand = 211;
            WriteHoldingRegistersCommand = 212;
        }

        /// <summary>
        /// Gets or sets ReadInputRegistersCommand.
        /// </summary>
        public UInt16 ReadInputRegistersCommand
        {
            // Command number for reading input registers. It must differ from
            // ReadHoldingRegistersCommand, because ParseReadHartDataResponse picks InputRegisters
            // whenever a response's command equals this value. Setting it to 0 makes
            // PrepareReadRegistersRequest build no input-register requests.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets ReadHoldingRegistersCommand.
        /// </summary>
        public UInt16 ReadHoldingRegistersCommand
        {
            // Command number for reading holding registers. BeginReadRawDeviceData uses it for
            // Holding, the grouped parameter reads use it, and ParseReadHartDataResponse matches
            // against it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets WriteHoldingRegistersCommand.
        /// </summary>
        public UInt16 WriteHoldingRegistersCommand
        {
            // Command number for writing holding registers. ParseWriteHartDataResponse handles
            // only responses to this number and passes all others to the base class.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets MaxRegistersInCommand.
        /// </summary>
        public Byte MaxRegistersInCommand
        {
            get
            {
                return maxRegistersInCommand;
            }
            set
            {
                // Values above 45 are stored as 45; anything lower is kept as given, with no lower
                // bound. The value caps both raw-read chunks and grouped parameter requests.
                if (value > 45)
                    maxRegistersInCommand = 45;
                else
                    maxRegistersInCommand = value;
            }
        }

        /// <summary>
        /// Gets or sets MaxQueryLength.
        /// </summary>
        public UInt32 MaxQueryLength
        {
            get
            {
                return maxQueryLength;
            }
            set
            {
                // Clamps to the range 72 to 180; for example, 200 becomes 180 and 10 becomes 72.
                if (value > 180)
                    maxQueryLength = 180;
                else if (value < 72)
                    maxQueryLength = 72;
                else
                    maxQueryLength = value;
            }
        }





        #region Overriden

        /// <summary>
        /// Starts an 65k command that can be waited on, polled, or given a System.AsyncCallback delegate to call when the 65k command completes.
        /// </summary>
        /// <param name="cmdNumber">65k command number.</param>
        /// <param name="param1">65k command first parameter.</param>
        /// <param name="param2">65k command second parameter.</param>
        /// <param name="priority">Request priority.</param>
        /// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the 65k command is submitted.</param>
        /// <param name="asyncState">A user-provided object that distinguishes this particular asynchronous 65k command submit request from other requests.</param>
        /// <returns>An System.IAsyncResult instance that references the asynchronous 65k command.</returns>
        public override IAsyncResult BeginSend65kCommand(uint cmdNumber, uint param1, uint param2,
            QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // Packs the command number and the two parameters as three 32-bit values, twelve bytes
            // in all. The block is anchored at 65000 by the RegistersData32 constructor, the same
            // way PrepareWriteRegistersRequest anchors each write block at its first register
            // address.
            RegistersData32 rd = new RegistersData32(65000);

            rd.PutUInt32(cmdNumber);
            rd.PutUInt32(param1);
            rd.PutUInt32(param2);

            // A single write request carries the whole block, and Send65kCommandCallback judges
            // the device's reply to it.
            List<HartDataRequest> dr = new List<HartDataRequest>()
            {
                new HartDataRequest(new HartCommandData(WriteHoldingRegistersCommand, rd.GetDataBytes()))
            };

            // The returned operation has no response of its own until Send65kCommandCallback
            // completes it with a Solmera65kCommandResult, which EndSend65kCommand then reads.
            SimpleOperation so = new SimpleOperation(null, callback, asyncState);
            so.SetChild(childCallback => BeginSendHartData(dr, priority, childCallback, null), Send65kCommandCallback);

            return so;
        }

        /// <summary>
        /// Handles the end of an asynchronous 65k command submit.
        /// </summary>
        /// <param name="asyncResult">An System.IAsyncResult instance that references the pending asynchronous request.</param>
        /// <returns>Submit 65k command result.</returns>
        public override Solmera65kCommandResult EndSend65kCommand(IAsyncResult asyncResult)
        {
            // Any IAsyncResult that is not a SimpleOperation is rejected with ArgumentException.
            SimpleOperation so = asyncResult as SimpleOperation;
            if ((so == null))
                throw new System.ArgumentException("asyncResult is invalid");

            // Blocks without a time limit until the operation completes, so the Response cast
            // below sees the callback's result.
            asyncResult.AsyncWaitHandle.WaitOne();

            return (Solmera65kCommandResult)so.Response;
        }

        /// <summary>
        /// Submits 65k command to device.
        /// </summary>
        /// <param name="model">Field Device Model.</param>
        /// <param name="cmdNumber">65k command number.</param>
        /// <param name="param1">65k command first parameter.</param>
        /// <param name="param2">65k command second parameter.</param>
        /// <param name="priority">Request priority.</param>
        /// <returns>Submit 65k command result.</returns>
        public override Solmera65kCommandResult Send65kCommand(FieldDeviceModel model, uint cmdNumber, uint param1, uint param2, QueuePriority priority)
        {
            // Defaults are 30000 ms per send or status read, 2000 ms before the first status read,
            // and 20 status reads with 2000 ms between them. If fast status reads never reach a
            // final status, the call still takes about 40 s (2000 + 19 × 2000 ms).
            return Send65kCommand(model, cmdNumber, param1, param2, priority, 30000, 2000, 20, 2000);
        }

        /// <summary>
        /// Submits 65k command to device.
        /// </summary>
        /// <param name="model">Field Device Model.</param>
        /// <param name="cmdNumber">65k command number.</param>
        /// <param name="param1">65k command first parameter.</param>
        /// <param name="param2">65k command second parameter.</param>
        /// <param name="priority">Request priority.</param>
        /// <param name="sendTimeout">A timeout interval on sending command.</param>
        /// <param name="verifyTimeout">A timeout interval after sending command to verify result, except 0.</param>
        /// <param name="attempts">A number of attempts to verify result, greater or equal 0.</param>
        /// <param name="attemptsTimeout">A timeout interval between attempts to verify result.</param>
        /// <returns>Submit 65k command result.</returns>
        public override Solmera65kCommandResult Send65kCommand(FieldDeviceModel model, uint cmdNumber, uint param1, uint param2,
            QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
        {
            // Starts as ErrorDevice, which is what comes back if no status read in the polling
            // loop succeeds.
            Solmera65kCommandResult solmeraResult = new Solmera65kCommandResult(Solmera65kCommandStatus.ErrorDevice, 0);
            List<ReadResult> rea;
            Solmera65kCommandResult sendResult;

            // Taken before the lock. The logged wait figure is this time minus Start, and Start is
            // taken once the lock is held.
            DateTime beforeStart = DateTime.Now;

            lock (solmera65kCommandLock)
            {
                DateTime Start = DateTime.Now;
                IAsyncResult ar = BeginSend65kCommand(cmdNumber, param1, param2, priority, null, null);

                Logger.Trace(TraceLevel.Data, "65k Cmd sent: {0} {1} {2} (prio {3})", cmdNumber, param1, param2, priority);

                // The return value of WaitOne is ignored; IsCompleted decides whether the send
                // finished within sendTimeout. On a timeout the pending send is cancelled and
                // ErrorTimeout is returned without any polling.
                ar.AsyncWaitHandle.WaitOne(sendTimeout);
                if (ar.IsCompleted == false)
                {
                    base.CancelOperation(ar);
                    solmeraResult.Status = Solmera65kCommandStatus.ErrorTimeout;
                    
                    Logger.Trace(TraceLevel.Error, "65k cmd {0} ({1}, {2}) sent, status {3}, {4} ms timeout is not enough."
                        , cmdNumber, param1, param2, solmeraResult.Status, sendTimeout);
                    
                    return solmeraResult;
                }
                else
                {
                    // IsCompleted is already true here, so this call returns at once with the
                    // status built in Send65kCommandCallback.
                    sendResult = EndSend65kCommand(ar);

                    // A rejected write is returned as is, and attempts of 0 skips verification. In
                    // that case Succeeded only means the device accepted the block.
                    if ((attempts == 0) || (sendResult.Status != Solmera65kCommandStatus.Succeeded))
                    {
                        solmeraResult.Status = sendResult.Status;
                        solmeraResult.DetailedStatus = sendResult.DetailedStatus;

                        string msgFinal = "65k cmd {0} ({1}, {2}) sent without check, status {3}, elapsed {4:0} ms, wait {5:0} ms.";
                        Logger.Trace(TraceLevel.Warning, msgFinal
                            , cmdNumber, param1, param2, solmeraResult.Status, (DateTime.Now - Start).TotalMilliseconds, (beforeStart - Start).TotalMilliseconds);
                    
                        return solmeraResult;
                    }

                    // Gives the device verifyTimeout ms to act on the command before the first
                    // status read.
                    Thread.Sleep(verifyTimeout);


                    // The two status values are read as model parameters by name. rea[0] and
                    // rea[1] are then taken as these two, in this order, and passed to the
                    // Solmera65kCommandResult constructor as status and detailed status.
                    List<string> regsCmd = new List<string>() 
                        { 
                            "CM_HregCmdInfo-CmdStatus",
                            "CM_HregCmdInfo-CmdDetailedStatus"
                        };

                    for (int i = 0; i < attempts; i++)
                    {
                        // No pause before the first read, because verifyTimeout already covered
                        // that wait.
                        if (i != 0) Thread.Sleep(attemptsTimeout);

                        ar = BeginReadParameters(model, regsCmd, priority, null, null);

                        ar.AsyncWaitHandle.WaitOne(sendTimeout);
                        if (ar.IsCompleted)
                        {
                            rea = EndReadParameters(ar);

                            // If either value fails to read, solmeraResult keeps its previous
                            // value and the loop moves on to the next attempt.
                            if ((rea[0].Status == ReadStatus.Success) && (rea[1].Status == ReadStatus.Success))
                            {
                                solmeraResult = new Solmera65kCommandResult((UInt32)rea[0].Value, (UInt32)rea[1].Value);
                                Logger.Trace(TraceLevel.Data, solmeraResult.ToString());

                                // Succeeded, Failed and ErrorTimeout end polling. Any other status
                                // leads to another attempt, and if attempts run out, the last
                                // status read is returned.
                                if ((solmeraResult.Status == Solmera65kCommandStatus.Succeeded) ||
                                    (solmeraResult.Status == Solmera65kCommandStatus.Failed) ||
                                    (solmeraResult.Status == Solmera65kCommandStatus.ErrorTimeout))
                                    break;
                                else
                                    continue;
                            }
                        }
                        else
                        {
                            // A status read that misses sendTimeout is cancelled and recorded as
                            // ErrorDevice, but the loop still tries the remaining attempts.
                            Logger.Trace(TraceLevel.Error, "65k CmdStatus: cannot read due error.");
                            base.CancelOperation(ar);
                            solmeraResult.Status = Solmera65kCommandStatus.ErrorDevice;
                        }
                    }

                    string msg = "65k cmd {0} ({1}, {2}) sent, status {3}, elapsed {4:0} ms, wait {5:0} ms.";

                    Logger.Trace(TraceLevel.Warning, msg, cmdNumber, param1, param2, solmeraResult.Status,
                        (DateTime.Now - Start).TotalMilliseconds, (beforeStart - Start).TotalMilliseconds);
                    
                    return solmeraResult;
                }
            }
        }

        /// <summary>
        /// Cancels an pending asynchronous 65k command submit request.
        /// </summary>
        /// <param name="asyncResult">An System.IAsyncResult instance that references the asynchronous 65k command submit request to cancel.</param>
        public override void CancelSend65kCommand(IAsyncResult asyncResult)
        {
            // Passes straight to the base CancelOperation, which Send65kCommand also calls on its
            // own timeouts.
            base.CancelOperation(asyncResult);
        }

        /// <summary>
        /// Child completion handler for BeginSend65kCommand. A failed transfer or a reply shorter
        /// than two bytes gives ErrorDevice, and a nonzero first reply byte gives ErrorCommand with
        /// that byte as detailed status. Otherwise the result is Succeeded with detailed status 0.
        /// The parent completes with the child's own OperationResult, so a Success operation can
        /// carry an ErrorCommand status.
        /// </summary>
        private void Send65kCommandCallback(IAsyncResult asyncResult)
        {
            SimpleOperation so = asyncResult as SimpleOperation;
            if ((so == null) || (so.Parent == null))
                throw new System.ArgumentException("asyncResult is invalid");

            List<HartDataResponse> result = EndSendHartData(so);

            Solmera65kCommandResult rRes;
            Solmera65kCommandStatus rStat = Solmera65kCommandStatus.Succeeded;
            UInt32 rDetailesStatus = 0;

            if (so.Status.Result == OperationResult.Success)
            {
                if (result[0].CommandData.Data.Length >= 2)
                {
                    if (result[0].CommandData.Data[0] != 0)
                    {
                        rStat = Solmera65kCommandStatus.ErrorCommand;
                        rDetailesStatus = result[0].CommandData.Data[0];
                    }
                }
                else
                {
                    rStat = Solmera65kCommandStatus.ErrorDevice;
                }
            }
            else
            {
                rStat = Solmera65kCommandStatus.ErrorDevice;
            }

            rRes = new Solmera65kCommandResult(rStat, rDetailesStatus);
            
            so.Parent.Complete(rRes, so.Status.Result);
        }
        
        #endregion



        #region Raw Data Reading

        /// <summary>
        /// Starts a request to read raw data from device, that can be waited on, polled, or given a System.AsyncCallback delegate to call when the operation completes.
        /// </summary>
        /// <param name="address">A register's address in device.</param>
        /// <param name="byteCount">A byte count to read.</param>
        /// <param name="registerType">Type of register which starts at the given address.</param>
        /// <param name="priority">Request priority.</param>
        /// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the asynchronous operation completes.</param>
        /// <param name="asyncState">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>An System.IAsyncResult instance that references the asynchronous request.</returns>
        public override IAsyncResult BeginReadRawDeviceData(uint address, uint byteCount, RegisterType registerType,
            QueuePriority priority, AsyncCallback callback, object asyncState)
        {
            // Addresses step by two per 32-bit register, so registers sit at even addresses.
            // Example: address 5 with byteCount 10 gives regAddressAdj 4 and addrOffs 1. The first
            // register then supplies only 2 bytes, leaving byteCountAdj 8, so countOfReg = 1 + 2 =
            // 3 registers (12 bytes) at 4, 6 and 8.
            uint regAddressAdj = (address / 2) * 2; //first register to read
            uint addrOffs = address % 2; //first byte offset
            uint byteCountAdj = byteCount > 2*(2 - addrOffs) ? byteCount - 2*(2 - addrOffs) : 0; //1st register bytes len
            // A byteCount of 0 still reads one register; the callback then copies nothing out of
            // it.
            uint countOfReg = 1 + (byteCountAdj / 4 + ((byteCountAdj % 4 == 0)?0u:1u)); // number of registers to read

            // With the default 72 bytes this allows 18 registers per request. At the 180-byte
            // maximum it allows 45, which matches the MaxRegistersInCommand cap.
            uint possibleVectorLen = maxQueryLength / 4; //possible vector length, determined by max query length

            if (possibleVectorLen > MaxRegistersInCommand) possibleVectorLen = MaxRegistersInCommand; // HART limitaion

            // Ceiling division: 40 registers at 18 per request gives 3 requests, of 18, 18 and 4
            // registers.
            int requestCount = (int)(countOfReg / possibleVectorLen);
            if (countOfReg % possibleVectorLen != 0) requestCount++;

            UInt16 readCommand = 0;
            if (registerType == RegisterType.Holding)
                readCommand = ReadHoldingRegistersCommand;
            else
                readCommand = ReadInputRegistersCommand;

            uint regCount = countOfReg;
            List<HartDataRequest> requests = new List<HartDataRequest>();
            for (int i = 0; i < requestCount; i++)
            {
                HartCommandData commandData = new HartCommandData(readCommand);
                // Each request starts possibleVectorLen registers (twice that in address units)
                // after the previous one. The UInt16 cast cuts the sum to 16 bits.
                commandData.PutValue((UInt16)(((ulong)regAddressAdj) + ((ulong)i) * ((ulong)possibleVectorLen) * 2)); // offset
                // The last request asks only for the registers that remain; earlier ones ask for a
                // full chunk.
                commandData.PutValue((UInt16)((regCount > possibleVectorLen) ? possibleVectorLen : regCount)); // count
                requests.Add(new HartDataRequest(commandData));
                // regCount tracks the registers still to request. It is reduced only while a full
                // chunk remains, so the final partial count is left in place after the loop.
                if (((int)regCount - (int)possibleVectorLen) >= 0)
                    regCount = regCount - possibleVectorLen;
            }

            SimpleOperation so = new SimpleOperation(null, callback, asyncState);
            // address and byteCount are captured in the lambda because the callback needs the
            // original, unaligned request to trim the result.
            so.SetChild(childCallback => BeginSendHartData(requests, priority, childCallback, null), ar => ReadRawDeviceDataCallback(ar, address, byteCount));

            return so;
        }

        /// <summary>
        /// Handles the end of an asynchronous read request.
        /// </summary>
        /// <param name="asyncResult">An System.IAsyncResult instance that references the pending asynchronous request.</param>
        /// <returns>Array of bytes, read from device.</returns>
        public override byte[] EndReadRawDeviceData(IAsyncResult asyncResult)
        {
            SimpleOperation so = asyncResult as SimpleOperation;
            if ((so == null))
                throw new System.ArgumentException("asyncResult is invalid");

            asyncResult.AsyncWaitHandle.WaitOne();

            // Returns an empty array rather than null when the read failed; see
            // ReadRawDeviceDataCallback.
            return (byte[])so.Response;
        }

        // Callback to process raw registers
        private void ReadRawDeviceDataCallback(IAsyncResult asyncResult, uint address, uint byteCount)
        {
            // Completion handler for the child send of BeginReadRawDeviceData. It joins all
            // responses into one byte array and completes the parent.
            SimpleOperation so = asyncResult as SimpleOperation;
            if ((so == null) || (so.Parent == null) || !(so.Parent is SimpleOperation))
                throw new System.ArgumentException("asyncResult is invalid");

            List<HartDataResponse> result = EndSendHartData(so);

            SimpleOperation r_o = so.Parent as SimpleOperation;
            
            byte[] bytes = new byte[] {};
            bool isCompleted = true;
            // Any response that failed, or that carries six bytes or fewer, stops assembly. The
            // parent still completes with OperationResult.Success but with an empty array, so
            // callers must check the length.
            for (int i = 0; i < result.Count; i++)
            {
                if (result[i].Status == AsyncStatus.Success && result[i].CommandData.Data.Length > 6)
                {
                    continue;
                }
                else
                {
                    isCompleted = false;
                    break;
                }
            }
            if (isCompleted)
            {
                byte[] reg = new byte[] { };

                // Drops the first six bytes of each response and appends the rest, following the
                // order of the response list.
                for (int i = 0; i < result.Count; i++)
                {
                    int len1 = reg.Length;
                    int len2 = result[i].CommandData.Data.Length - 6;
                    Array.Resize<byte>(ref reg, len1 + len2);
                    Array.Copy(result[i].CommandData.Data, 6, reg, len1, len2);
                }

                // Reverses the byte order inside each whole 4-byte register. Trailing bytes that
                // do not fill a register are left as received.
                int lenbeforerev = reg.Length / 4;
                for (int i = 0; i < lenbeforerev; i++)
                {
                    Array.Reverse(reg, i * 4, 4);
                }

                // remove the unwanted bytes
                uint startAddrOffs = (address % 2) * 2;

                // An odd start address skips the first 2 bytes: for address 5 and byteCount 10,
                // bytes 2 to 11 of the 12 assembled bytes are returned. If fewer bytes arrived
                // than needed, the empty array stands.
                if (reg.Length >= (startAddrOffs + byteCount))
                {
                    bytes = new byte[byteCount];
                    Array.Copy(reg, startAddrOffs, bytes, 0, byteCount);
                }
            }

            r_o.Complete(bytes, OperationResult.Success);

        }

        #endregion
        #region Read Parameters

        /// <summary>
        /// Comprise a request(s) from the model to read model parameter(s) from device.
        /// </summary>
        /// <param name="model">Field device model.</param>
        /// <param name="parameters">List of parameter names to read.</param>
        /// <param name="paramsToRead">A list of parameters to read.</param>
        /// <returns>Reading request(s).</returns>
        protected override List<HartDataRequest> PrepareReadHartDataRequest(
            FieldDeviceModel model, List<string> parameters, ref List<IParameter> paramsToRead)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");

            if (parameters.Count <= 0)
                throw new ArgumentException("Passed parameters list is empty.", "parameters");

            if (paramsToRead == null)
                throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");

            
            // Sorted by address so PrepareReadRegistersRequest can walk registers in ascending
            // order. Because the key is the address, a later parameter at an address already seen
            // is dropped and only the first one is read.
            SortedDictionary<UInt16, IParameter> iregs = new SortedDictionary<ushort, IParameter>();
            SortedDictionary<UInt16, IParameter> hregs = new SortedDictionary<ushort, IParameter>();

            List<string> regularParams = new List<string>();

            foreach (string f_p in parameters)
            {
                // Names the model does not know are skipped silently, as are registers of any type
                // other than Holding or Input.
                IParameter p = model.GetParameter(f_p);

                if (p != null)
                {
                    // check if it is a Register
                    if (p is IRegister)
                    {
                        UInt16 addr = (p as IRegister).RegisterInfo.Address;

                        switch ((p as IRegister).RegisterInfo.RegisterType)
                        {
                            case RegisterType.Holding:
                                if (hregs.ContainsKey(addr) == false)
                                    hregs.Add(addr, p as IRegister);
                                break;
                            case RegisterType.Input:
                                if (iregs.ContainsKey(addr) == false)
                                    iregs.Add(addr, p as IRegister);
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        regularParams.Add(f_p);
                    }
                }
            }

            List<HartDataRequest> requests = new List<HartDataRequest>();

            // Requests come out in this order: input registers, holding registers, then the base
            // class's requests for ordinary parameters. paramsToRead is filled by the register
            // helper and by the base call.
            if (iregs.Count > 0)
                PrepareReadRegistersRequest(model, ref requests, iregs, RegisterType.Input, ref paramsToRead);

            if (hregs.Count > 0)
                PrepareReadRegistersRequest(model, ref requests, hregs, RegisterType.Holding, ref paramsToRead);

            if (regularParams.Count > 0)
            {
                // Only parameters that are not IRegister reach the base implementation.
                List<HartDataRequest> tmpReq = base.PrepareReadHartDataRequest(model, regularParams, ref paramsToRead);
                requests.AddRange(tmpReq);
            }
            
            return requests;
        }

        /// <summary>
        /// Parses data received from device.
        /// </summary>
        /// <param name="model">Field device model.</param>
        /// <param name="priority">Request priority.</param>
        /// <param name="dataRequest">Data request sent to device.</param>
        /// <param name="dataResponse">Data received from device.</param>
        /// <param name="readResult">Read results</param>
        protected override void ParseReadHartDataResponse(FieldDeviceModel model,
            QueuePriority priority,
            HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<ReadResult> readResult)
        {
            // Responses to commands other than the two register reads are parsed by the base
            // class.
            if (dataRequest.CommandData.CommandNumber != ReadInputRegistersCommand && dataRequest.CommandData.CommandNumber != ReadHoldingRegistersCommand)
            {
                base.ParseReadHartDataResponse(model, priority, dataRequest, dataResponse, ref readResult);
                return; // TRANSFERRED TO PARENT
            }

            // GET REGS TYPE
            SortedDictionary<UInt16, IParameter> targetRegisters = dataRequest.CommandData.CommandNumber == ReadInputRegistersCommand ? model.InputRegisters : model.HoldingRegisters;
            
            // Read Response Codes
            byte responseCode, deviceStatus;
            
            responseCode = 0;
            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.Data.Length >= 2)
            {
                // [Response Code] [Device Status] [data bytes ...]
                responseCode = dataResponse.CommandData.Data[0];
                deviceStatus = dataResponse.CommandData.Data[1];
            }
            else
            {
                // Any nonzero code sends the response to the failure branch below. 128 is set here
                // for a failed transfer or a reply shorter than two bytes.
                responseCode = 128;// BAD RESPONSE 
            }

            // GET RESULTS
            List<DataChangeNotification> notify = new List<DataChangeNotification>();

            // Needs at least six bytes, and the two status bytes are stripped before decoding.
            if (responseCode == 0 && dataResponse.CommandData.Data.Length >= 6)
            {
                // Create RegistersData Object with has offset param as the Register's first address
                byte[] valData = new byte[dataResponse.CommandData.Data.Length - 2];
                Array.Copy(dataResponse.CommandData.Data, 2, valData, 0, valData.Length);

                RegistersData32 regsData = new RegistersData32(valData);
                
                for (int i=0; i<regsData.Count; i++)
                {
                    // Get Value based on the register address, SUCCESS or default(0)
                    object valParse = null;

                    // Find the Register in target list
                    IParameter regParam = null;

                    // Value i lives at address Offset + 2i. Indexes whose address has no entry in
                    // the model's map are skipped. That includes addresses inside a wider
                    // parameter when the map holds it only under its start address.
                    if (targetRegisters.TryGetValue((ushort)(regsData.Offset + i * 2), out regParam))
                    {
                        // Every register found here is counted off against the read counter for
                        // this priority, whether or not decoding succeeds.
                        regParam.Value.ReadStatus.DecreaseReadCounter((int)priority);

                        ReadStatus status;

                        try
                        {
                            // SByte and Byte are decoded as a whole 32-bit value. PackedAscii
                            // takes Size * 4 / 3 characters, so 12 bytes give 16 characters.
                            switch (regParam.Info.ParameterType)
                            {
                                case ParameterType.Float:
                                    valParse = regsData.GetFloat(i);
                                    break;
                                case ParameterType.UInt32:
                                    valParse = regsData.GetUInt32(i);
                                    break;
                                case ParameterType.Ascii:
                                    valParse = regsData.GetAscii(i, (int)(regParam.Info.Size));
                                    break;
                                case ParameterType.ReverseAscii:
                                    valParse = regsData.GetReverseAscii(i, (int)(regParam.Info.Size));
                                    break;
                                case ParameterType.PackedAscii:
                                    valParse = regsData.GetPackedAscii(i, regParam.Info.Size * 4 / 3);
                                    break;
                                case ParameterType.Date:
                                    valParse = regsData.GetDate(i);
                                    break;
                                case ParameterType.SByte:
                                    valParse = regsData.GetUInt32(i);
                                    break;
                                case ParameterType.Byte:
                                    valParse = regsData.GetUInt32(i);
                                    break;
                                default:
                                    // An unknown type throws inside the try, so it is recorded as
                                    // ReadStatus.Error with a null value instead of escaping.
                                    throw new Exception("Unsupported parameter type.");
                            }
                            status = ReadStatus.Success;
                        }
                        catch (Exception)
                        {
                            status = ReadStatus.Error;
                        }

                        ReadResult res = new ReadResult(regParam.Info.Name);
                        res.SetResult(valParse, status, dataResponse.Timestamp);
                        
                        // Every register found in the range gets its device value set and a
                        // notification, even if it was not asked for. The readResult list is
                        // updated only where an entry has the same name, and only the first match.
                        regParam.Value.SetDeviceValue(res);
                        notify.Add(new DataChangeNotification(regParam.Info.Name, regParam.Value.DeviceValue));

                        for (int j = 0; j < readResult.Count; j++)
                        {
                            if (readResult[j].Name == regParam.Info.Name)
                            {
                                readResult[j].SetResult(valParse, status, dataResponse.Timestamp);
                                break;
                            }
                        }

                    }
                    else
                    {
                        // parameter not found
                    }
                }

            }
            else
            {
                // fail
                UInt16 count = dataRequest.CommandData.GetUInt16(2);
                // Reads the start address and register count back from the request payload, the
                // two UInt16 values the read requests were built with. It then marks each matching
                // requested register as an error.
                UInt16 start = dataRequest.CommandData.GetUInt16(0);

                DateTime startOp = DateTime.Now;

                for (int i = 0; i < count; i++)
                {
                    IParameter regParam = null;

                    if (targetRegisters.TryGetValue((ushort)(start + i * 2), out regParam))
                    {
                        regParam.Value.ReadStatus.DecreaseReadCounter((int)priority);

                        for (int j = 0; j < readResult.Count; j++)
                        {
                            if (readResult[j].Name == regParam.Info.Name)
                            {
                                readResult[j].SetResult(null, ReadStatus.Error, startOp);
                                // Device values are set only for registers that have an entry in
                                // readResult; others in the range keep their previous value. No
                                // change notification is raised on this path.
                                regParam.Value.SetDeviceValue(readResult[j]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // parameter not found
                    }
                }
            }
            if (notify.Count > 0)
                RaiseDataChanged(notify);
        }

        /// <summary>
        /// Cuts the address-sorted registers into read commands, each covering a start and count
        /// span. A span may include unrequested gaps, as long as it stays within
        /// MaxRegistersInCommand registers and MaxQueryLength bytes. Every model register inside
        /// each span is added to paramsToRead. Example with default limits: registers at 0, 2 and
        /// 40, each 4 bytes, give spans 0 with count 2 and 40 with count 1. Reaching 40 would need
        /// 42 address units, 84 bytes, which is above 72.
        /// </summary>
        private void PrepareReadRegistersRequest(FieldDeviceModel model, ref List<HartDataRequest> dataRequest,
            SortedDictionary<UInt16, IParameter> regs,
            RegisterType regType, ref List<IParameter> paramsToRead)
        {
            if (dataRequest == null)
                throw new ArgumentNullException("dataRequest", "Passed data request list is not valid.");

            // Parameters

            if (regs == null)
                throw new ArgumentNullException("regs", "Passed registers list is not valid.");

            if (regs.Count <= 0)
                throw new ArgumentException("Passed registers list is empty.", "regs");

            if (paramsToRead == null)
                throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");


            // Read Codes based on type
            UInt16 readCommand = 0;

            // Other register types leave readCommand at 0, as does a command number set to 0, and
            // then no request is made.
            switch (regType)
            {
                case RegisterType.Holding:
                    readCommand = ReadHoldingRegistersCommand;
                    break;
                case RegisterType.Input:
                    readCommand = ReadInputRegistersCommand;
                    break;
            }


            // If unknown register type
            if (readCommand == 0)
                return;

            // CREATE READ REQUESTS

            HartCommandData commandData = null;

            UInt16 mStart = 0;
            UInt16 mCount = 0;

            UInt16 cntrStart = 0;

            foreach (UInt16 add in regs.Keys)
            {
                // [K]
                // check if overcharged

                if (commandData != null)
                {
                    // End address of this register: Size is in bytes and each address unit is 2
                    // bytes, so a 4-byte register at 40 ends at 42.
                    cntrStart = (UInt16)(add + (UInt16)(regs[add].Info.Size / 2));

                    // The span in registers is address units / 2, and the span in bytes is address
                    // units × 2.
                    if (
                        (cntrStart - mStart) / 2 > MaxRegistersInCommand ||
                        ((cntrStart - mStart) * 2) > MaxQueryLength
                        )
                    {
                        // add commandData to the list

                        commandData.PutValue(mCount);
                        // The current register is not part of the command just closed. With
                        // commandData now null, the block below starts a new command at it.
                        dataRequest.Add(new HartDataRequest(commandData));
                        commandData = null;

                        // get list of registers to read

                        paramsToRead.AddRange(
                            this.GetRegistersFromAddressRange(model, mStart, mCount, regType)
                            );
                    }
                    else
                    {
                        // The count covers every register from mStart through this one, gaps
                        // included, with Size rounded up to whole 4-byte registers. For example, a
                        // 6-byte register at mStart + 4 gives 2 + 2 = 4.
                        mCount = (ushort)((int)((add - mStart) / 2) + regs[add].Info.Size / 4);

                        if (regs[add].Info.Size % 4 > 0)
                            mCount ++;
                    }

                }
                
                // [M]

                if (commandData == null)
                {
                    // Opens a command at this address. Its start is written now, and its count
                    // only when the command closes.
                    mStart = add;
                    mCount = (ushort)(regs[add].Info.Size / 4);

                    if (regs[add].Info.Size % 4 > 0)
                        mCount++;

                    commandData = new HartCommandData(readCommand);
                    commandData.PutValue(add);
                }
            }

            // Closes the last open command. regs is non-empty and the loop always ends with a
            // command open, so this branch always runs.
            if (commandData != null)
            {
                commandData.PutValue(mCount);
                dataRequest.Add(new HartDataRequest(commandData));
                commandData = null;

                // get list of registers to read

                paramsToRead.AddRange(
                    this.GetRegistersFromAddressRange(model, mStart, mCount, regType)
                    );
            }

        }

        /// <summary>
        /// Lists the model's registers of the given type at each even address from startAddr across
        /// count registers, so registers in gaps between requested ones are included. The end
        /// address is computed in 16 bits.
        /// </summary>
        private List<IParameter> GetRegistersFromAddressRange(FieldDeviceModel model, ushort startAddr, ushort count, RegisterType regType)
        {
            List<IParameter> res = new List<IParameter>();

            SortedDictionary<UInt16, IParameter> regs = null;

            switch (regType)
            {
                case RegisterType.Holding:
                    regs = model.HoldingRegisters;
                    break;
                case RegisterType.Input:
                    regs = model.InputRegisters;
                    break;
            }
            // An unknown register type returns an empty list.
            if (regs != null)
            {
                ushort end = (ushort)(startAddr + count * 2);
                for (UInt16 i = startAddr; i < end; i += 2)
                {
                    if (regs.ContainsKey(i))
                        res.Add(regs[i]);
                }
            }

            return res;
        }
               
        #endregion

        #region Write Parameters

        /// <summary>
        /// Only holding registers are written through register commands. Input registers, other
        /// register types and names the model does not know are dropped, and non-register
        /// parameters go to the base class after the register requests. For a repeated address the
        /// first WriteSpecifier wins, so hregs and hregsWs always share the same keys.
        /// </summary>
        protected override List<HartDataRequest> PrepareWriteHartDataRequest(FieldDeviceModel model, List<WriteSpecifier> parameters)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");

            if (parameters.Count <= 0)
                throw new ArgumentException("Passed parameters list is empty.", "parameters");

            SortedDictionary<UInt16, IParameter> hregs = new SortedDictionary<ushort, IParameter>();
            SortedDictionary<UInt16, WriteSpecifier> hregsWs = new SortedDictionary<ushort, WriteSpecifier>();

            List<WriteSpecifier> regularParams = new List<WriteSpecifier>();

            foreach (WriteSpecifier ws in parameters)
            {
                IParameter p = model.GetParameter(ws.Name);

                if (p != null)
                {
                    // check if it is a Register
                    if (p is IRegister)
                    {
                        IRegister ireg = p as IRegister;
                        UInt16 addr = ireg.RegisterInfo.Address;

                        switch (ireg.RegisterInfo.RegisterType)
                        {
                            case RegisterType.Holding:
                                if (hregs.ContainsKey(addr) == false)
                                {
                                    hregs.Add(addr, p as IRegister);
                                    hregsWs.Add(addr, ws);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        regularParams.Add(ws);
                    }
                }
            }

            List<HartDataRequest> requests = new List<HartDataRequest>();

            if (hregs.Count > 0)
                PrepareWriteRegistersRequest(ref requests, hregs, hregsWs);

            if (regularParams.Count > 0)
            {
                List<HartDataRequest> tmpReq = base.PrepareWriteHartDataRequest(model, regularParams);
                requests.AddRange(tmpReq);
            }

            return requests;
        }

        /// <summary>
        /// Decodes the write reply the same way reads are decoded. It sets each register's device
        /// value from the returned data and fills the matching WriteResult.
        /// </summary>
        protected override void ParseWriteHartDataResponse(FieldDeviceModel model, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<WriteResult> writeResult)
        {
            if (dataRequest.CommandData.CommandNumber != WriteHoldingRegistersCommand)
            {
                base.ParseWriteHartDataResponse(model, dataRequest, dataResponse, ref writeResult);
                return;// TRANSFERRED TO PARENT
            }

            SortedDictionary<UInt16, IParameter> targetRegisters = model.HoldingRegisters;

            byte responseCode, deviceStatus;

            responseCode = 0;
            if (dataResponse.Status == AsyncStatus.Success && dataResponse.CommandData.Data.Length >= 2)
            {
                // [Response Code] [Device Status] [data bytes ...]
                responseCode = dataResponse.CommandData.Data[0];
                deviceStatus = dataResponse.CommandData.Data[1];
            }
            else
            {
                responseCode = 128;// BAD RESPONSE 
            }

            // GET RESULTS
            List<DataChangeNotification> notify = new List<DataChangeNotification>();

            // Requires at least six bytes. With fewer bytes, or with a nonzero response code,
            // every register in the request's range is marked as failed.
            if (responseCode == 0 && dataResponse.CommandData.Data.Length >= 6)
            {
                // Create RegistersData Object with has offset param as the Register's first address
                byte[] valData = new byte[dataResponse.CommandData.Data.Length - 2];
                Array.Copy(dataResponse.CommandData.Data, 2, valData, 0, valData.Length);

                RegistersData32 regsData = new RegistersData32(valData);

                for (int i = 0; i < regsData.Count; i++)
                {
                    // Get Value based on the register address, SUCCESS or default(0)
                    object valParse = null;

                    // Find the Register in target list
                    IParameter regParam = null;

                    
                    // Uses the same address stepping and skipping as ParseReadHartDataResponse,
                    // but read counters are not touched here.
                    if (targetRegisters.TryGetValue((ushort)(regsData.Offset + i * 2), out regParam))
                    {
                        WriteStatus status;

                        try
                        {
                            switch (regParam.Info.ParameterType)
                            {
                                case ParameterType.Float:
                                    valParse = regsData.GetFloat(i);
                                    break;
                                case ParameterType.UInt32:
                                    valParse = regsData.GetUInt32(i);
                                    break;
                                case ParameterType.Ascii:
                                    valParse = regsData.GetAscii(i, (int)(regParam.Info.Size));
                                    break;
                                case ParameterType.ReverseAscii:
                                    valParse = regsData.GetReverseAscii(i, (int)(regParam.Info.Size));
                                    break;
                                case ParameterType.PackedAscii:
                                    valParse = regsData.GetPackedAscii(i, regParam.Info.Size * 4 / 3);
                                    break;
                                case ParameterType.Date:
                                    valParse = regsData.GetDate(i);
                                    break;
                                case ParameterType.SByte:
                                    valParse = regsData.GetUInt32(i);
                                    break;
                                case ParameterType.Byte:
                                    valParse = regsData.GetUInt32(i);
                                    break;
                                default:
                                    // Caught just below, so the register is recorded as
                                    // WriteStatus.Error with a null value.
                                    throw new ArgumentException("Unsupported parameter type.");
                            }
                            status = WriteStatus.Success;
                        }
                        catch (Exception)
                        {
                            status = WriteStatus.Error;
                        }

                        // A new WriteResult is applied as the device value. The caller's first
                        // entry with the same name gets the same value and status.
                        WriteResult res = new WriteResult(regParam.Info.Name, null);
                        res.SetResult(valParse, status, dataResponse.Timestamp);
                        
                        regParam.Value.SetDeviceValue(res);
                        notify.Add(new DataChangeNotification(regParam.Info.Name, regParam.Value.DeviceValue));


                        for (int j = 0; j < writeResult.Count; j++)
                        {
                            if (writeResult[j].Name == regParam.Info.Name)
                            {
                                writeResult[j].SetResult(valParse, status, dataResponse.Timestamp);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // parameter not found
                    }
                }
            }
            else
            {
                // fail

                UInt16 count = dataRequest.CommandData.GetUInt16(2);
                // Takes the first two UInt16 values of the request payload as start and count, the
                // same layout the read requests use.
                UInt16 start = dataRequest.CommandData.GetUInt16(0);

                DateTime startOp = DateTime.Now;

                for (int i = 0; i < count; i++)
                {
                    IParameter regParam = null;

                    if (targetRegisters.TryGetValue((ushort)(start + i * 2), out regParam))
                    {
                        for (int j = 0; j < writeResult.Count; j++)
                        {
                            if (writeResult[j].Name == regParam.Info.Name)
                            {
                                writeResult[j].SetResult(null, WriteStatus.Error, startOp);
                                // Only registers with a WriteResult entry get an error device
                                // value, and no notification is raised in this branch.
                                regParam.Value.SetDeviceValue(writeResult[j]);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // parameter not found
                    }
                }
            }

            if (notify.Count > 0)
                RaiseDataChanged(notify);
        }

        /// <summary>
        /// Splits holding registers into write commands, each carrying values for one run of
        /// back-to-back registers. A run ends at a gap, since its payload holds bytes only for its
        /// own members. It also ends when adding a register would exceed MaxRegistersInCommand
        /// registers or MaxQueryLength bytes. Example: registers at 10 (4 bytes), 12 (8 bytes), 16
        /// (4 bytes) and 30 (4 bytes) give runs 10 to 16 and 30, because after 16 the next expected
        /// address is 18.
        /// </summary>
        private void PrepareWriteRegistersRequest(ref List<HartDataRequest> dataRequest, 
                SortedDictionary<UInt16, IParameter> regs, SortedDictionary<UInt16, WriteSpecifier> regsWs)
        {
            if (dataRequest == null)
                throw new ArgumentNullException("dataRequest", "Passed data request list is not valid.");

            // Parameters

            if (regs == null)
                throw new ArgumentNullException("regs", "Passed registers list is not valid.");

            if (regs.Count <= 0)
                throw new ArgumentException("Passed registers list is empty.", "regs");

            if (regsWs == null)
                throw new ArgumentNullException("regsWs", "Passed write specifiers list is not valid.");

            if (regsWs.Count <= 0)
                throw new ArgumentException("Passed write specifiers list is empty.", "regsWs");
            

            // Write Codes based on type
            HartCommandData commandData;

            UInt16 writeCommand = WriteHoldingRegistersCommand;
            
            RegistersData32 regsData;

            // CREATE Contiguous REQUESTS 

            // Firstly, group the registers to writing queries
            
            List<List<UInt16>> writeQueries = new List<List<UInt16>>();
            
            // queryFirstAddress tracks where currentQuery starts, for the size checks below.
            List<UInt16> currentQuery = new List<UInt16>();
            UInt16 queryFirstAddress = 0;

            foreach (UInt16 add in regs.Keys)
            {
                // next register - check if continious

                // regiter WS is the next 
                if (currentQuery.Count == 0)
                {
                    queryFirstAddress = add;
                    currentQuery.Add(add);
                    continue;
                }


                UInt16 lastaddress = currentQuery[currentQuery.Count - 1];

                UInt16 lastsize = regs[lastaddress].Info.Size;

                int lastcount = lastsize / 4;
                if (lastsize % 4 > 0) lastcount++;

                // The address right after the last register in the run. Sizes round up to whole
                // 4-byte registers, so an 8-byte register at 12 predicts 16.
                UInt16 nextaddrpredicted = (UInt16)(lastaddress + lastcount * 2);


                UInt16 nextsize = regs[add].Info.Size;

                int nextcount = nextsize / 4;
                if (nextsize % 4 > 0) nextcount++;

                // The end address if this register joins the run. The limits are checked against
                // it as (end − first) / 2 registers and (end − first) × 2 bytes.
                UInt16 nextaddrend = (UInt16)(add + nextcount * 2);



                // b is not the next and vector overflow handling
                if ((
                    (add == nextaddrpredicted) 
                    &&
                    (((nextaddrend - queryFirstAddress) / 2) <= MaxRegistersInCommand)
                    &&
                    (((nextaddrend - queryFirstAddress) * 2) <= MaxQueryLength)
                    ))
                {
                    // add to the cur group
                    currentQuery.Add(add);
                }
                else
                {
                    // not the next create request
                    writeQueries.Add(currentQuery);
                    // Starts a new list rather than clearing the current one, because the finished
                    // list is kept in writeQueries.
                    currentQuery = new List<UInt16>();

                    queryFirstAddress = add;
                    currentQuery.Add(add);
                    
                    continue;
                }


            }

            // The loop leaves the last run unsaved; regs is non-empty, so this always adds one.
            writeQueries.Add(currentQuery);
            

            foreach (List<UInt16> dtList in writeQueries)
            {
                // Each block is anchored at its run's first address, and values follow in address
                // order.
                regsData = new RegistersData32(dtList[0]);

                for (int i = 0; i < dtList.Count; i++)
                {
                    IParameter p = regs[dtList[i]];
                    WriteSpecifier r = regsWs[dtList[i]];

                    // Values go through Convert, so one that cannot be converted throws out of
                    // this method. Requests already added for earlier runs stay in dataRequest.
                    // Undefined adds no bytes, SByte and Byte are sent as 32-bit values, and
                    // PackedAscii takes Size * 4 / 3 characters.
                    switch (p.Info.ParameterType)
                    {
                        case ParameterType.Undefined:
                            break;
                        case ParameterType.Float:
                            regsData.PutFloat(Convert.ToSingle(r.Value));
                            break;
                        case ParameterType.UInt32:
                            regsData.PutUInt32(Convert.ToUInt32(r.Value));
                            break;
                        case ParameterType.Ascii:
                            regsData.PutAscii(Convert.ToString(r.Value), (int)p.Info.Size);
                            break;
                        case ParameterType.ReverseAscii:
                            regsData.PutReverseAscii(Convert.ToString(r.Value), (int)p.Info.Size);
                            break;
                        case ParameterType.PackedAscii:
                            regsData.PutPackedAscii(Convert.ToString(r.Value), p.Info.Size * 4 / 3);
                            break;
                        case ParameterType.Date:
                            regsData.PutDate(Convert.ToDateTime(r.Value));
                            break;
                        case ParameterType.SByte:
                            regsData.PutUInt32(Convert.ToUInt32(r.Value));
                            break;
                        case ParameterType.Byte:
                            regsData.PutUInt32(Convert.ToUInt32(r.Value));
                            break;
                    }
                }


                commandData = new HartCommandData(writeCommand);
                // Each run becomes one write command carrying its encoded block bytes.
                commandData.PutBytes(regsData.GetDataBytes());
                dataRequest.Add(new HartDataRequest(commandData));
            }



        }

        #endregion

    }
}
