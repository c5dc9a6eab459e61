/*
 * Maps named device parameters onto 32-bit registers addressed in steps of two and turns reads and
 * writes into batched HART commands. Read and write requests are split into register parameters,
 * which get merged range commands, and other parameters, which go to the base class. Reply parsers
 * look each register address up in the InputRegisters or HoldingRegisters maps, decode the value
 * by parameter type, and push results and change notifications. It also reads raw bytes from
 * register memory and runs a "65k" command by writing a block at register 65000 and then polling
 * two status parameters, one command at a time under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Hart
{
  public class SolmeraHartFieldDevice : HartFieldDevice, ISolmeraFieldDevice, ISolmeraFieldDeviceLoad
  {
    #region Private Members

    /// <summary>
    /// Held for the whole of Send65kCommand, so a second caller waits until the first command's
    /// send and all its polling have finished.
    /// </summary>
    private readonly object solmera65kCommandLock = new object();
    /// <summary>
    /// Emptied by UnloadDeviceInfo along with both register maps. It is exposed directly through
    /// Solmera65kCommands, so callers share this one instance.
    /// </summary>
    private readonly Dictionary<string, Solmera65kCommand> solmera65kCommands = new Dictionary<string, Solmera65kCommand>();
    /// <summary>
    /// Upper bound on registers in one command. The property setter caps it at 45.
    /// </summary>
    private byte maxRegistersInCommand = 45;
    /// <summary>
    /// Query length limit in bytes, kept between 72 and 180 by the property setter. Divided by four
    /// it gives a register count of 18 to 45.
    /// </summary>
    private uint maxQueryLength = 72;

    #endregion

    #region Public Members

    public Dictionary<string, Solmera65kCommand> Solmera65kCommands { get { return solmera65kCommands; } }

    /// <summary>
    /// Packs the command number and both parameters as three 32-bit values into a block starting at
    /// register 65000. It then sends the block with the write-holding-registers command. The
    /// returned parent operation finishes only when Send65kCommandCallback completes it with a
    /// Solmera65kCommandResult.
    /// </summary>
    public IAsyncResult BeginSend65kCommand(uint commandNumber, uint param1, uint param2, QueuePriority priority, AsyncCallback callback, object asyncState)
    {
      var parameters = new RegistersData32(65000);
      parameters.PutUInt32(commandNumber);
      parameters.PutUInt32(param1);
      parameters.PutUInt32(param2);

      var hartDataRequest = new List<HartDataRequest>();
      hartDataRequest.Add(new HartDataRequest(new HartCommandData(WriteHoldingRegistersCommand, parameters.GetDataBytes())));

      var operation = new SimpleOperation(null, callback, asyncState);
      // The child HART send is linked to this parent, and its completion is routed to
      // Send65kCommandCallback, which must call Parent.Complete or the parent never signals.
      operation.SetChild(childCallback => BeginSendHartData(hartDataRequest, priority, childCallback, null), Send65kCommandCallback);

      return operation;
    }

    /// <summary>
    /// Blocks on the wait handle for up to Int32.MaxValue milliseconds, which is in effect forever.
    /// It then casts Response, so it must only be given operations returned by BeginSend65kCommand.
    /// </summary>
    public Solmera65kCommandResult EndSend65kCommand(IAsyncResult asyncResult)
    {
      var operation = asyncResult as SimpleOperation;
      if (null == asyncResult || null == operation)
      {
        throw new ArgumentException("asyncResult is invalid");
      }

      asyncResult.AsyncWaitHandle.WaitOne(Int32.MaxValue);

      return (Solmera65kCommandResult)operation.Response;
    }

    /// <summary>
    /// Uses a 30 s send timeout, a 2 s wait before the first status check, and up to 20 status
    /// reads 2 s apart. In the worst case that is 2 + 19 × 2 = 40 s of sleeping, plus the time
    /// taken by the reads.
    /// </summary>
    public Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority)
    {
      return Send65kCommand(cmdNumber, param1, param2, priority, 30000, 2000, 20, 2000);
    }

    /// <summary>
    /// Sends the command synchronously. If attempts is nonzero and the send reports Ok, it then
    /// polls the device's command status and detailed status parameters until the status is Ok,
    /// Running or Timeout, or the attempts run out. The returned result holds the last status it
    /// saw. A completed read whose items are not both Ok leaves the previous result unchanged.
    /// </summary>
    public Solmera65kCommandResult Send65kCommand(uint cmdNumber, uint param1, uint param2, QueuePriority priority, int sendTimeout, int verifyTimeout, int attempts, int attemptsTimeout)
    {
      // Default result for when every status read fails. It is returned unchanged only if no
      // status read ever succeeds.
      var result = new Solmera65kCommandResult(Solmera65kCommandStatus.SendingError, 0);
      var readResult = new List<ReadResult>();

      // Taken before the lock, while operationStartTime is taken after it, so the two differ by
      // the time spent waiting for other callers to release the lock.
      var startTime = DateTime.Now;
      lock (solmera65kCommandLock)
      {
        var operationStartTime = DateTime.Now;
        var operation = BeginSend65kCommand(cmdNumber, param1, param2, priority, null, null);
        Logger.Trace(TraceLevel.Service, "65k Cmd sent: {0} {1} {2} (prio {3})", cmdNumber, param1, param2, priority);

        // If the send does not finish within sendTimeout, it is cancelled and Timeout is returned
        // without any polling.
        operation.AsyncWaitHandle.WaitOne(sendTimeout);
        if (!operation.IsCompleted)
        {
          CancelOperation(operation);
          result.Status = Solmera65kCommandStatus.Timeout;
          Logger.Trace(TraceLevel.Error, "65k cmd {0} ({1}, {2}) sent, status {3}, {4} ms timeout is not enough.", cmdNumber, param1, param2, result.Status, sendTimeout);
          return result;
        }

        var result65kcom = EndSend65kCommand(operation);
        // Setting attempts to 0 skips verification and returns the write's own status. A failed
        // write also returns at this point, because there is no command to poll.
        if (0 == attempts || Solmera65kCommandStatus.Ok != result65kcom.Status)
        {
          result.Status = result65kcom.Status;
          result.DetailedStatus = result65kcom.DetailedStatus;
          Logger.Trace(TraceLevel.Info, "65k cmd {0} ({1}, {2}) sent without check, status {3}, elapsed {4:0} ms, wait {5:0} ms.", cmdNumber, param1, param2, result.Status, (DateTime.Now - operationStartTime).TotalMilliseconds, (startTime - operationStartTime).TotalMilliseconds);
          return result;
        }

        // Gives the device verifyTimeout milliseconds before the first status read. Later reads
        // are spaced by attemptsTimeout instead.
        Thread.Sleep(verifyTimeout);
        var addresses = new List<string>(new string[] { "CM_HregCmdInfo-CmdStatus", "CM_HregCmdInfo-CmdDetailedStatus"});
        for (int i = 0; i < attempts; i++)
        {
          if (0 != i)
            Thread.Sleep(attemptsTimeout);

          operation = BeginReadParameters(addresses, priority, null, null);
          operation.AsyncWaitHandle.WaitOne(sendTimeout);
          if (operation.IsCompleted)
          {
            readResult = EndReadParameters(operation);
            // Both items must be Ok before the two raw values are turned into a status and a
            // detailed status.
            if (ReadStatus.Ok == readResult[0].Status && ReadStatus.Ok == readResult[1].Status)
            {
              result = new Solmera65kCommandResult((uint)readResult[0].Value, (uint)readResult[1].Value);
              Logger.Trace(TraceLevel.Service, result.ToString());
              // Ok, Running and Timeout all end the polling. Any other decoded status leads to
              // another read while attempts remain.
              if (Solmera65kCommandStatus.Ok == result.Status || Solmera65kCommandStatus.Running == result.Status)
                break;
              else if (Solmera65kCommandStatus.Timeout == result.Status)
                break;
            }
          }
          else
          {
            Logger.Trace(TraceLevel.Error, "65k CmdStatus: cannot read due error.");
            CancelOperation(operation);
            result.Status = Solmera65kCommandStatus.SendingError;
          }
        }

        Logger.Trace(TraceLevel.Info, "65k cmd {0} ({1}, {2}) sent, status {3}, elapsed {4:0} ms, wait {5:0} ms.", cmdNumber, param1, param2, result.Status, (DateTime.Now - operationStartTime).TotalMilliseconds, (startTime - operationStartTime).TotalMilliseconds);
      }

      return result;
    }

    public void CancelSend65kCommand(IAsyncResult asyncResult)
    {
      CancelOperation(asyncResult);
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Completes the parent 65k operation from the first HART reply. The status is SendingError
    /// when the transfer failed or the reply is shorter than 2 bytes, and DeviceError when byte 0
    /// is nonzero, with that byte kept as the detail. Otherwise it is Ok.
    /// </summary>
    private void Send65kCommandCallback(IAsyncResult asyncResult)
    {
      var operation = asyncResult as SimpleOperation;
      if (null == operation || null == operation.Parent)
      {
        throw new ArgumentException("asyncResult is invalid");
      }
      // EndSendHartData is called before the status check, so the child operation is always ended,
      // even when it failed.
      var hresult = EndSendHartData(operation);

      Solmera65kCommandResult solmeraResult;
      var reply = Solmera65kCommandStatus.Ok;
      uint solmeraReply = 0;
      if (OperationResult.Ok == operation.Status.Result)
      {
        if (hresult.First().CommandData.Data.Length >= 2)
        {
          // A nonzero first response byte is treated as a device-reported error code. For example,
          // a reply starting 0x05 gives DeviceError with detail 5.
          if (0 != hresult.First().CommandData.Data[0])
          {
            reply = Solmera65kCommandStatus.DeviceError;
            solmeraReply = hresult.First().CommandData.Data[0]; 
          }
        }
        else
        {
          reply = Solmera65kCommandStatus.SendingError;
        }
      }
      else
      {
        reply = Solmera65kCommandStatus.SendingError;
      }

      solmeraResult = new Solmera65kCommandResult(reply, solmeraReply);
      // Passes the child's OperationResult to the parent, so a failed transfer reports both
      // SendingError and a failed operation result.
      operation.Parent.Complete(solmeraResult, operation.Status.Result);
    }

    #endregion

    #region Construction

    /// <summary>
    /// Starts with empty register maps and sets default command numbers for reading input
    /// registers, reading holding registers and writing holding registers. All three can be changed
    /// through their setters.
    /// </summary>
    public SolmeraHartFieldDevice(FieldDeviceInfo deviceInformation, IConnection connection, IUnitConverter unitConverter, IUnitConverter rangeUnitConverter, IFieldDeviceOptions options)
      : base(deviceInformation, connection, unitConverter, rangeUnitConverter, options)
    {
      this.InputRegisters = new SortedDictionary<ushort, IParameter>();
      this.HoldingRegisters = new SortedDictionary<ushort, IParameter>();
      this.ReadInputRegistersCommand = 210;
      this.ReadHoldingRegistersCommand = 211;
      this.WriteHoldingRegistersCommand = 212;
    }

    #endregion

    #region Properties

    public SortedDictionary<ushort, IParameter> InputRegisters { get; private set; }

    public SortedDictionary<ushort, IParameter> HoldingRegisters { get; private set; }

    /// <summary>
    /// Any command number equal to this value or ReadHoldingRegistersCommand is handled by the
    /// register parsers below instead of the base class.
    /// </summary>
    public ushort ReadInputRegistersCommand { get; set; }

    public ushort ReadHoldingRegistersCommand { get; set; }

    /// <summary>
    /// Used both to send 65k commands and to write holding registers. ParseWriteHartDataResponse
    /// recognises replies by this number.
    /// </summary>
    public ushort WriteHoldingRegistersCommand { get; set; }

    /// <summary>
    /// Values above 45 are stored as 45, so a caller asking for 60 ends up with 45.
    /// </summary>
    public byte MaxRegistersInCommand
    {
      get
      {
        return maxRegistersInCommand;
      }
      set
      {
        if (45 < value)
        {
          maxRegistersInCommand = 45;
        }
        else
        {
          maxRegistersInCommand = value;
        }
      }
    }

    /// <summary>
    /// Clamped to the range 72–180. For example, 50 becomes 72 and 200 becomes 180.
    /// </summary>
    public uint MaxQueryLength
    {
      get
      {
        return maxQueryLength;
      }
      set
      {
        if (180 < value)
        {
          maxQueryLength = 180;
        }
        else if (72 > value)
        {
          maxQueryLength = 72;
        }
        else
        {
          maxQueryLength = value;
        }
      }
    }

    #endregion

    #region Methods

    #region Override

    /// <summary>
    /// Clears all previously loaded data before loading. The loader receives this device, and the
    /// state only moves to Loaded if the loader reports success. On failure the device stays in the
    /// Loading state.
    /// </summary>
    public override void LoadDeviceInfo(FieldDeviceInfo deviceInformation, Assembly deviceFilesAssembly)
    {
      UnloadDeviceInfo();
      SetDeviceState(FieldDeviceState.Loading);
      if (new SolmeraDeviceInformationLoader(new GenericXmlFileLoader(), new DeviceIniFileLoader()).LoadDeviceInfo(deviceInformation, this, deviceFilesAssembly))
      {
        UpdateDeviceInformation(deviceInformation);
        SetDeviceState(FieldDeviceState.Loaded);
      }
    }

    /// <summary>
    /// Calls the base class first, then empties both register maps and the 65k command table, so
    /// lookups after unloading find nothing.
    /// </summary>
    public override void UnloadDeviceInfo()
    {
      base.UnloadDeviceInfo();

      this.InputRegisters.Clear();
      this.HoldingRegisters.Clear();
      this.Solmera65kCommands.Clear();
    }

    /// <summary>
    /// Turns a byte range into whole 32-bit register reads. The start is rounded down to an even
    /// address, and the registers needed are split into commands of at most min(MaxQueryLength / 4,
    /// MaxRegistersInCommand) registers each. For example, address 3 and 10 bytes gives a read
    /// start of 2 and offset 1. That leaves 10 − 2 = 8 bytes after the first register, so 1 + 8/4 =
    /// 3 registers are needed. With the default limit of 18 per command this is a single command.
    /// </summary>
    public IAsyncResult BeginReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority, AsyncCallback callback, object asyncState)
    {
      var addressToRead = (address / 2) * 2;
      var offset = address % 2;
      // The first register supplies only (2 − offset) × 2 bytes from the requested start: 4 bytes
      // when the address is even, 2 when it is odd. Only the bytes beyond that need further
      // registers.
      var countToRead = byteCount > (2 - offset) * 2 ? byteCount - (2 - offset) * 2 : 0;
      var registerCountToRead = 1 + countToRead / 4; // address - always 32 bit registers
      if (0 < countToRead % 4)
        registerCountToRead++;

      var count = MaxQueryLength / 4;
      if (count > MaxRegistersInCommand)
        count = MaxRegistersInCommand;

      var requestCount = (int)(registerCountToRead / count);
      if (0 < registerCountToRead % count)
        requestCount++;

      ushort commandNumber = 0;
      if (RegisterType.HoldingRegisters == registerType)
        commandNumber = this.ReadHoldingRegistersCommand;
      else
        commandNumber = this.ReadInputRegistersCommand;

      var remaining = registerCountToRead;
      var cmdDataList = new List<HartDataRequest>();
      for (int i = 0; i < requestCount; i++)
      {
        var cmdData = new HartCommandData(commandNumber);
        // Each command's start address moves forward by count × 2 address units, because each
        // 32-bit register takes two addresses.
        cmdData.PutValue((ushort)(addressToRead + i * (uint)count * 2));
        // Every command asks for the full per-command count except the last, which asks for
        // whatever is left.
        cmdData.PutValue(remaining > count ? (ushort)count : (ushort)remaining);
        cmdDataList.Add(new HartDataRequest(cmdData));

        if (0 <= (int)(remaining - count))
          remaining -= count;
      }

      var operation = new SimpleOperation(null, callback, asyncState);
      // The callback captures the original address and byte count, which it needs to cut the
      // requested bytes out of the whole registers it receives.
      operation.SetChild(childCallback => BeginSendHartData(cmdDataList, priority, childCallback, null), ar => ReadRawDeviceDataCallback(ar, address, byteCount));

      return operation;
    }

    /// <summary>
    /// Waits without a practical limit, then returns Response. ReadRawDeviceDataCallback sets an
    /// empty array when any reply failed or was too short.
    /// </summary>
    public byte[] EndReadRawDeviceData(IAsyncResult asyncResult)
    {
      var operation = asyncResult as SimpleOperation;
      if (null == asyncResult || null == operation)
      {
        throw new ArgumentException("asyncResult is invalid");
      }

      asyncResult.AsyncWaitHandle.WaitOne(Int32.MaxValue);

      return (byte[])operation.Response;
    }

    public byte[] ReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority)
    {
      return ReadRawDeviceData(address, byteCount, registerType, priority, Int32.MaxValue);
    }

    /// <summary>
    /// After a timeout the operation is cancelled, but EndReadRawDeviceData still waits on the
    /// handle and returns whatever Response the operation ends up with.
    /// </summary>
    public byte[] ReadRawDeviceData(uint address, uint byteCount, RegisterType registerType, QueuePriority priority, int timeout)
    {
      var op = BeginReadRawDeviceData(address, byteCount, registerType, priority, null, null);
      op.AsyncWaitHandle.WaitOne(timeout);
      if (!op.IsCompleted)
      {
        ((Operation)op).Cancel();
      }

      return EndReadRawDeviceData(op);
    }

    public void CancelReadRawDeviceData(IAsyncResult asyncResult)
    {
      CancelOperation(asyncResult);
    }

    /// <summary>
    /// Joins all replies into one buffer of register bytes and swaps the byte order within each
    /// 32-bit register. It then copies byteCount bytes starting 2 bytes in for odd addresses and 0
    /// bytes in for even ones. The parent always completes with OperationResult.Ok, and an empty
    /// array marks failure.
    /// </summary>
    private void ReadRawDeviceDataCallback(IAsyncResult asyncResult, uint address, uint byteCount)
    {
      var computationOperation = asyncResult as SimpleOperation;
      if (null == computationOperation || null == computationOperation.Parent || !(computationOperation.Parent is SimpleOperation))
      {
        throw new ArgumentException("asyncResult is invalid");
      }
      var receivedData = EndSendHartData(computationOperation);

      var parent = computationOperation.Parent as SimpleOperation;
      var bytes = new byte[0];

      bool success = true;
      for (int i = 0; i < receivedData.Count; i++)
      {
        // Each reply needs more than 6 bytes, since the first 6 are skipped as header. One bad
        // reply discards the data from all of them.
        if ((AsyncStatus.Ok != receivedData[i].Status) || (receivedData[i].CommandData.Data.Length <= 6))
        {
          success = false;
          break;
        }
      }

      if (success)
      {
        var registerValues = new byte[0];
        for (int i = 0; i < receivedData.Count; i++)
        {
          var p = registerValues.Length;
          var size = receivedData[i].CommandData.Data.Length - 6;
          Array.Resize(ref registerValues, p + size);
          Array.Copy(receivedData[i].CommandData.Data, 6, registerValues, p, size);
        }

        var valueCount = registerValues.Length / 4;
        for (int i = 0; i < valueCount; i++)
        {
          // Reverses each 4-byte group in place. Any trailing bytes that do not fill a whole group
          // are left as they are.
          Array.Reverse(registerValues, i * 4, 4);
        }

        var offset = (address % 2) * 2;
        // If the device returned fewer bytes than offset + byteCount, the result stays empty
        // instead of being cut short.
        if (registerValues.Length >= (offset + byteCount))
        {
          bytes = new byte[byteCount];
          Array.Copy(registerValues, offset, bytes, 0, byteCount);
        }
      }

      parent.Complete(bytes, OperationResult.Ok);
    }
    #endregion // Override Methods

    /// <summary>
    /// Splits the requested names into input registers, holding registers and non-register
    /// parameters. Names GetParameter cannot find are dropped. Register requests come first, input
    /// before holding, and the base class's requests are appended last. paramsToRead is filled by
    /// the register helper and by the base class.
    /// </summary>
    protected override List<HartDataRequest> PrepareReadHartDataRequest(List<string> parameters, ref List<IParameter> paramsToRead)
    {
      if (null == parameters)
      {
        throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
      }
      if (0 >= parameters.Count)
      {
        throw new ArgumentException("Passed parameters list is empty.", "parameters");
      }
      if (null == paramsToRead)
      {
        throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");
      }

      var inputRegAddrInUse = new SortedDictionary<ushort, IParameter>();
      var holdingRegAddrInUse = new SortedDictionary<ushort, IParameter>();
      var nonRegisterParameters  = new List<string>();

      foreach (var param in parameters)
      {
        var parameter = GetParameter(param);
        if (null != parameter)
        {
          var reg = parameter as IRegister;
          if (null != reg)
          {
            var addr = reg.RegisterInfo.Address;
            switch (reg.RegisterInfo.RegisterType)
            {
              case RegisterType.HoldingRegisters:
                // Only the first parameter at a given address is kept. A second name mapped to the
                // same holding address is skipped.
                if (holdingRegAddrInUse.ContainsKey(addr))
                {
                  continue;
                }
                holdingRegAddrInUse.Add(addr, reg);
                break;
              case RegisterType.InputRegisters:
                if (inputRegAddrInUse.ContainsKey(addr))
                {
                  continue;
                }
                inputRegAddrInUse.Add(addr, reg);
                break;
              // Registers of any other type are neither read nor passed to the base class.
              default:
                break;
            }
          }
          else
          {
            nonRegisterParameters.Add(param);
          }
        }
      }

      var cmdDataList = new List<HartDataRequest>();
      if (0 < inputRegAddrInUse.Count)
        PrepareReadRegistersRequest(ref cmdDataList, inputRegAddrInUse, RegisterType.InputRegisters, ref paramsToRead);
      if (0 < holdingRegAddrInUse.Count)
        PrepareReadRegistersRequest(ref cmdDataList, holdingRegAddrInUse, RegisterType.HoldingRegisters, ref paramsToRead);
      if (0 < nonRegisterParameters.Count)
      {
        var list = base.PrepareReadHartDataRequest(nonRegisterParameters, ref paramsToRead);
        cmdDataList.AddRange(list);
      }

      return cmdDataList;
    }

    /// <summary>
    /// Handles replies to either register-read command and passes every other command to the base
    /// class. The register map is chosen from the command number. Every parameter touched has its
    /// read counter decreased for this priority, whether the reply succeeded or failed.
    /// </summary>
    protected override void ParseReadHartDataResponse(QueuePriority priority, HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<ReadResult> readResult)
    {
      if ((dataRequest.CommandData.CommandNumber == ReadInputRegistersCommand) || (dataRequest.CommandData.CommandNumber == ReadHoldingRegistersCommand))
      {
        var addressSpace = (dataRequest.CommandData.CommandNumber == ReadInputRegistersCommand) ? InputRegisters : HoldingRegisters;

        byte responseCode = 0;
        if ((AsyncStatus.Ok == dataResponse.Status) && (2 <= dataResponse.CommandData.Data.Count()))
        {
          responseCode = dataResponse.CommandData.Data[0];
          var responceStatus = dataResponse.CommandData.Data[1];
        }
        else
        {
          // 0x80 is used here only as a nonzero code, so a failed transfer or a reply too short to
          // hold status bytes takes the error branch below.
          responseCode = 0x80;
        }

        var changeNotifications = new List<DataChangeNotification>();
        // Success needs response code 0 and at least 6 bytes. The two status bytes are removed,
        // and RegistersData32 takes the remaining bytes and provides Offset and Count for the
        // values that follow.
        if (0 == responseCode && 6 <= dataResponse.CommandData.Data.Length)
        {
          var regData = new byte[dataResponse.CommandData.Data.Length - 2];
          Array.Copy(dataResponse.CommandData.Data, 2, regData, 0, regData.Length);
          var regDataParser = new RegistersData32(regData);
          for (int i = 0; i < regDataParser.Count; i++)
          {
            object value = null;

            IParameter param;
            // Value i sits at address Offset + i × 2. For example, with an offset of 100 the third
            // value maps to 104. Values at addresses with no mapped parameter are ignored.
            if (addressSpace.TryGetValue((ushort)(regDataParser.Offset + i * 2), out param))
            {
              param.Value.ReadStatus.DecreaseReadCounter((int)priority);

              ReadStatus status;
              try
              {
                switch (param.Info.ParameterType)
                {
                  case ParameterType.Float:
                    value = regDataParser.GetFloat(i);
                    break;
                  case ParameterType.Uint32:
                    value = regDataParser.GetUInt32(i);
                    break;
                  case ParameterType.Ascii:
                    value = regDataParser.GetAscii(i, (int)param.Info.Size);
                    break;
                  case ParameterType.Ascii_REV:
                    value = regDataParser.GetReverseAscii(i, (int)param.Info.Size);
                    break;
                  case ParameterType.PackedAscii:
                    // The byte size is turned into a character count, because packed ASCII stores
                    // four 6-bit characters in three bytes. A size of 6 bytes gives 8 characters.
                    value = regDataParser.GetPackedAscii(i, (int)param.Info.Size * 4 / 3);
                    break;
                  case ParameterType.Date:
                    value = regDataParser.GetDate(i);
                    break;
                  case ParameterType.Enumerated:
                    value = regDataParser.GetUInt32(i);
                    break;
                  case ParameterType.BitEnumerated:
                    value = regDataParser.GetUInt32(i);
                    break;
                  default:
                    // This exception and any decoding failure are caught below. The parameter is
                    // still updated, with a null value and Error_DataAcquisition.
                    throw new Exception("Unsupported parameter type.");
                }

                status = ReadStatus.Ok;
              }
              catch(Exception)
              {
                status = ReadStatus.Error_DataAcquisition;
              }

              var readResultItem = new ReadResult(param.Info.Name);
              readResultItem.SetResult(value, status, dataResponse.Timestamp);
              param.Value.SetDeviceValue(readResultItem);
              changeNotifications.Add(new DataChangeNotification(param.Info.Name, param.Value.DeviceValue));

              // Only the first readResult entry with this name is updated. Parameters read as
              // extra registers inside a range but not asked for still get their device value and
              // a notification.
              for (int j = 0; j < readResult.Count; j++)
              {
                if (readResult[j].Name == param.Info.Name)
                {
                  readResult[j].SetResult(value, status, dataResponse.Timestamp);
                  break;
                }
              }
            }
          }
        }
        else
        {
          // The failed request's start address and register count are read back from its own
          // command bytes, at offsets 0 and 2, in the order PrepareReadRegistersRequest wrote
          // them.
          var count = dataRequest.CommandData.GetUInt16(2); // register count
          var addr = dataRequest.CommandData.GetUInt16(0);
          var timestamp = DateTime.Now;
          for (int i = 0; i < count; i++)
          {
            IParameter param;
            if (addressSpace.TryGetValue((ushort)(addr + i * 2), out param))
            {
              param.Value.ReadStatus.DecreaseReadCounter((int)priority);

              for (int j = 0; j < readResult.Count; j++)
              {
                if (readResult[j].Name == param.Info.Name)
                {
                  // In the error branch only parameters that have a matching readResult entry get
                  // a device value, and no change notifications are raised.
                  readResult[j].SetResult(null, ReadStatus.Error_DataAcquisition, timestamp);
                  param.Value.SetDeviceValue(readResult[j]);
                  break;
                }
              }
            }
          }
        }

        if (0 < changeNotifications.Count)
          ProcessSubscriptionDataChanges(changeNotifications);
      }
      else
      {
        base.ParseReadHartDataResponse(priority, dataRequest, dataResponse, ref readResult);
      }
    }

    /// <summary>
    /// Only holding registers are written. Input registers found in the list are ignored, and
    /// non-register parameters go to the base class. For a repeated address the first
    /// WriteSpecifier wins, and both maps are keyed by address so they stay in step.
    /// </summary>
    protected override List<HartDataRequest> PrepareWriteHartDataRequest(List<WriteSpecifier> parameters)
    {
      if (null == parameters)
      {
        throw new ArgumentNullException("parameters", "Passed parameters list is not valid.");
      }
      if (0 >= parameters.Count)
      {
        throw new ArgumentException("Passed parameters list is empty.", "parameters");
      }

      var haddrInUse = new SortedDictionary<ushort, IParameter>();
      var holdingWriteSpecsInUse = new SortedDictionary<ushort, WriteSpecifier>();
      var nonRegisterParameters = new List<WriteSpecifier>();

      foreach (var param in parameters)
      {
        var parameter = GetParameter(param.Name);
        if (null != parameter)
        {
          var reg = parameter as IRegister;
          if (null != reg)
          {
            var addr = reg.RegisterInfo.Address;
            if (RegisterType.HoldingRegisters == reg.RegisterInfo.RegisterType)
            {
              if (!haddrInUse.ContainsKey(addr))
              {
                haddrInUse.Add(addr, reg);
                holdingWriteSpecsInUse.Add(addr, param);
              }
            }
          }
          else
          {
            nonRegisterParameters.Add(param);
          }
        }
      }

      var cmdDataList = new List<HartDataRequest>();
      
      if (0 < haddrInUse.Count)
        PrepareWriteRegistersRequest(ref cmdDataList, haddrInUse, holdingWriteSpecsInUse);

      if (0 < nonRegisterParameters.Count)
      {
        var list = base.PrepareWriteHartDataRequest(nonRegisterParameters);
        cmdDataList.AddRange(list);
      }

      return cmdDataList;
    }

    /// <summary>
    /// Handles replies to WriteHoldingRegistersCommand and passes every other command to the base
    /// class. On success the reply's register data, after the two status bytes, is decoded like a
    /// read reply. The values the device returns become the parameters' device values and trigger
    /// change notifications.
    /// </summary>
    protected override void ParseWriteHartDataResponse(HartDataRequest dataRequest, HartDataResponse dataResponse, ref List<WriteResult> writeResult)
    {
      if (dataRequest.CommandData.CommandNumber == WriteHoldingRegistersCommand)
      {
        var addressSpace = HoldingRegisters;

        byte responseCode = 0;
        if ((AsyncStatus.Ok == dataResponse.Status) && (2 <= dataResponse.CommandData.Data.Count()))
        {
          responseCode = dataResponse.CommandData.Data[0];
          var responceStatus = dataResponse.CommandData.Data[1];
        }
        else
        {
          responseCode = 0x80;
        }

        var changeNotifications = new List<DataChangeNotification>();
        if (0 == responseCode && 6 <= dataResponse.CommandData.Data.Length)
        {
          var regData = new byte[dataResponse.CommandData.Data.Length - 2];
          Array.Copy(dataResponse.CommandData.Data, 2, regData, 0, regData.Length);
          var regDataParser = new RegistersData32(regData);
          for (int i = 0; i < regDataParser.Count; i++)
          {
            object value = null;
            IParameter param;
            if (addressSpace.TryGetValue((ushort)(regDataParser.Offset + i * 2), out param))
            {
              WriteStatus status;
              try
              {
                switch (param.Info.ParameterType)
                {
                  case ParameterType.Float:
                    value = regDataParser.GetFloat(i);
                    break;
                  case ParameterType.Uint32:
                    value = regDataParser.GetUInt32(i);
                    break;
                  case ParameterType.Ascii:
                    value = regDataParser.GetAscii(i, (int)param.Info.Size);
                    break;
                  case ParameterType.Ascii_REV:
                    value = regDataParser.GetReverseAscii(i, (int)param.Info.Size);
                    break;
                  case ParameterType.PackedAscii:
                    value = regDataParser.GetPackedAscii(i, (int)param.Info.Size * 4 / 3);
                    break;
                  case ParameterType.Date:
                    value = regDataParser.GetDate(i);
                    break;
                  case ParameterType.Enumerated:
                    value = regDataParser.GetUInt32(i);
                    break;
                  case ParameterType.BitEnumerated:
                    value = regDataParser.GetUInt32(i);
                    break;
                  default:
                    throw new ArgumentException("Unsupported parameter type.");
                }
                status = WriteStatus.Ok;
              }
              catch (Exception)
              {
                status = WriteStatus.Error;
              }

              var writeResultItem = new WriteResult(param.Info.Name, null);
              writeResultItem.SetResult(value, status, dataResponse.Timestamp);
              param.Value.SetDeviceValue(writeResultItem);
              changeNotifications.Add(new DataChangeNotification(param.Info.Name, param.Value.DeviceValue));

              for (int j = 0; j < writeResult.Count; j++)
              {
                if (writeResult[j].Name == param.Info.Name)
                {
                  writeResult[j].SetResult(value, status, dataResponse.Timestamp);
                  break;
                }
              }
            }
          }
        }
        else
        {
          // The start address and register count come from the request bytes at offsets 0 and 2.
          // PrepareWriteRegistersRequest builds those bytes through RegistersData32(range[0]) and
          // GetDataBytes.
          var count = dataRequest.CommandData.GetUInt16(2); // register count
          var addr = dataRequest.CommandData.GetUInt16(0);
          var timestamp = DateTime.Now;
          for (int i = 0; i < count; i++)
          {
            IParameter param;
            if (addressSpace.TryGetValue((ushort)(addr + i * 2), out param))
            {
              for (int j = 0; j < writeResult.Count; j++)
              {
                if (writeResult[j].Name == param.Info.Name)
                {
                  // Each matching writeResult entry is marked as an error with a null value, and
                  // that same entry also becomes the parameter's device value.
                  writeResult[j].SetResult(null, WriteStatus.Error, timestamp);
                  param.Value.SetDeviceValue(writeResult[j]);
                  break;
                }
              }
            }
          }
        }

        if (0 < changeNotifications.Count)
          ProcessSubscriptionDataChanges(changeNotifications);
      }
      else
      {
        base.ParseWriteHartDataResponse(dataRequest, dataResponse, ref writeResult);
      }
    }

    #endregion // Methods

    #region Private Methods

    /// <summary>
    /// Walks the sorted addresses and grows one command while the span stays within both limits.
    /// Gaps between wanted registers are read as well. For example, with a start of 100 and a
    /// 4-byte register at 102, the span ends at 104. That gives (104 − 100) / 2 = 2 ≤ 45 registers
    /// and 4 × 2 = 8 ≤ 72 bytes, so the count becomes 2. Each finished command is address followed
    /// by count, and every mapped register in its range is added to paramsToRead.
    /// </summary>
    private void PrepareReadRegistersRequest(ref List<HartDataRequest> dataRequest, SortedDictionary<ushort, IParameter> regs, RegisterType regType, ref List<IParameter> paramsToRead)
    {
      if (null == dataRequest)
      {
        throw new ArgumentNullException("dataRequest", "Passed data request list is not valid.");
      }
      if (null == regs)
      {
        throw new ArgumentNullException("regs", "Passed registers list is not valid.");
      }
      if (0 >= regs.Count)
      {
        throw new ArgumentException("Passed registers list is empty.", "regs");
      }
      if (null == paramsToRead)
      {
        throw new ArgumentNullException("paramsToRead", "Passed parameters to read list is not valid.");
      }

      ushort commandNumber = 0;
      switch (regType)
      {
        case RegisterType.HoldingRegisters:
          commandNumber = this.ReadHoldingRegistersCommand;
          break;
        case RegisterType.InputRegisters:
          commandNumber = this.ReadInputRegistersCommand;
          break;
      }
      // A register type other than input or holding leaves the command number at 0, and nothing is
      // requested.
      if (0 == commandNumber)
        return;

      // Prepare request(s)
      HartCommandData currentCmdData = null;
      ushort currentStartAddress = 0;
      ushort currentCount = 0;
      ushort nextStartAddress = 0;
      foreach (var address in regs.Keys)
      {
        if (null != currentCmdData)
        {
          // Size is in bytes and each address unit holds two bytes, so adding Size / 2 gives the
          // end of this register. The span check compares register and byte counts against the
          // limits.
          nextStartAddress = (ushort)(address + regs[address].Info.Size / 2);
          if (((nextStartAddress - currentStartAddress) / 2 > MaxRegistersInCommand) || ((nextStartAddress - currentStartAddress) * 2 > this.MaxQueryLength))
          {
            // The count is written only when a command is closed, because its final value is not
            // known until the next address breaks the range.
            currentCmdData.PutValue(currentCount);
            dataRequest.Add(new HartDataRequest(currentCmdData));
            currentCmdData = null;

            paramsToRead.AddRange(GetRegistersFromAddressRange(currentStartAddress, currentCount, regType));
          }
          else
          {
            // The count covers everything from the range start up to the end of this register. For
            // example, an address 6 units past the start with an 8-byte size gives 3 + 2 = 5
            // registers.
            currentCount = (ushort)((address - currentStartAddress) / 2 + regs[address].Info.Size / 4);
            if (0 < (regs[address].Info.Size % 4))
              currentCount++;
          }
        }

        // Also runs right after a flush, so the address that broke the previous range starts the
        // next one.
        if (null == currentCmdData)
        {
          currentStartAddress = address;
          currentCount = (ushort)(regs[address].Info.Size / 4);
          if (0 < (regs[address].Info.Size % 4))
            currentCount++;

          currentCmdData = new HartCommandData(commandNumber);
          currentCmdData.PutValue(address);
        }
      }

      // Closes the last open range. A non-empty register map always leaves one open at this point.
      if (null != currentCmdData)
      {
        currentCmdData.PutValue(currentCount);
        dataRequest.Add(new HartDataRequest(currentCmdData));
        currentCmdData = null;

        paramsToRead.AddRange(GetRegistersFromAddressRange(currentStartAddress, currentCount, regType));
      }
    }

    /// <summary>
    /// Lists every mapped parameter whose address falls in [startAddr, startAddr + count × 2),
    /// stepping by two. For example, a start of 100 and a count of 3 checks 100, 102 and 104.
    /// Unmapped addresses and other register types produce nothing.
    /// </summary>
    private List<IParameter> GetRegistersFromAddressRange(ushort startAddr, ushort count, RegisterType regType)
    {
      var result = new List<IParameter>();

      SortedDictionary<ushort, IParameter> addressSpace = null;
      switch (regType)
      {
        case RegisterType.HoldingRegisters:
          addressSpace = this.HoldingRegisters;
          break;
        case RegisterType.InputRegisters:
          addressSpace = this.InputRegisters;
          break;
      }

      if (null != addressSpace)
      {
        ushort end = (ushort)(startAddr + count * 2);
        for (ushort i = startAddr; i < end; i += 2)
        {
          if (addressSpace.ContainsKey(i))
          {
            result.Add(addressSpace[i]);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Groups holding registers into blocks of exactly adjacent addresses and sends one write
    /// command per block. Unlike reads, a gap always starts a new block, because a write block has
    /// no values for registers in the gap. Each block is encoded by type from its WriteSpecifier
    /// values, starting at the block's first address.
    /// </summary>
    private void PrepareWriteRegistersRequest(ref List<HartDataRequest> dataRequest, SortedDictionary<ushort, IParameter> regs,
                                              SortedDictionary<ushort, WriteSpecifier> regsWs)
    {
      if (null == dataRequest)
      {
        throw new ArgumentNullException("dataRequest", "Passed data request list is not valid.");
      }
      if (null == regs)
      {
        throw new ArgumentNullException("regs", "Passed registers list is not valid.");
      }
      if (0 >= regs.Count)
      {
        throw new ArgumentException("Passed registers list is empty.", "regs");
      }
      if (null == regsWs)
      {
        throw new ArgumentNullException("regsWs", "Passed write specifiers list is not valid.");
      }
      if (0 >= regsWs.Count)
      {
        throw new ArgumentException("Passed write specifiers list is empty.", "regsWs");
      }
      
      // Prepare request(s)
      HartCommandData currentCmdData = null;
      ushort commandNumber = this.WriteHoldingRegistersCommand;
      RegistersData32 currentRegData;
      List<List<ushort>> readingRanges = new List<List<ushort>>(); 
      List<ushort> curSubRange = new List<ushort>();

      ushort addr = 0;
      foreach (var address in regs.Keys)
      {
        if (0 == curSubRange.Count)
        {
          addr = address;
          curSubRange.Add(address);
          continue;
        }
        
        ushort prevAddr = curSubRange[curSubRange.Count-1];
        ushort prevSize = regs[prevAddr].Info.Size;
        int prevRegCount = prevSize / 4;
        if (0 < prevSize % 4)
          prevRegCount++;
        // The next free address after the previous register. For example, a 6-byte register at 100
        // takes two registers, so the next free address is 104.
        ushort prevNextAddr = (ushort)(prevAddr + prevRegCount * 2);
        ushort curSize = regs[address].Info.Size;
        int curRegCount = curSize / 4;
        if (0 < curSize % 4)
          curRegCount++;
        ushort curLastAddr = (ushort)(address + curRegCount * 2);
        
        if (address == prevNextAddr)
        {          
          // A merge needs the whole block, from addr to the end of the current register, to stay
          // within both limits. For example, with addr 100 and an end of 106, that is 3 registers
          // and 12 bytes.
          if ((((curLastAddr - addr) / 2) <= MaxRegistersInCommand) && (((curLastAddr - addr) * 2) <= this.MaxQueryLength))
          {
            curSubRange.Add(address);
            continue;
          }
        }

        // Runs when the address is not adjacent or the limits would be exceeded. The current block
        // is closed and this address starts a new one.
        readingRanges.Add(curSubRange);
        curSubRange = new List<ushort>();
        addr = address;
        curSubRange.Add(address);
      }

      readingRanges.Add(curSubRange);

      foreach (var range in readingRanges)
      {
        // RegistersData32 gets the block's start address, so the values put afterwards follow each
        // other from that address.
        currentRegData = new RegistersData32(range[0]);

        for (int i = 0; i < range.Count; i++)
        {
          var reg = regs[range[i]];
          var regs2 = regsWs[range[i]];

          switch (reg.Info.ParameterType)
          {
            case ParameterType.BitEnumerated:
              // Convert throws when a value cannot be converted. The exception is not caught here,
              // so it propagates out of request preparation.
              currentRegData.PutUInt32(Convert.ToUInt32(regs2.Value));
              break;
            case ParameterType.Date:
              currentRegData.PutDate(Convert.ToDateTime(regs2.Value));
              break;
            case ParameterType.Enumerated:
              currentRegData.PutUInt32(Convert.ToUInt32(regs2.Value));
              break;
            case ParameterType.Float:
              currentRegData.PutFloat(Convert.ToSingle(regs2.Value));
              break;
            case ParameterType.Ascii:
              currentRegData.PutAscii(Convert.ToString(regs2.Value), (int)reg.Info.Size);
              break;
            case ParameterType.Ascii_REV:
              currentRegData.PutReverseAscii(Convert.ToString(regs2.Value), (int)reg.Info.Size);
              break;
            case ParameterType.PackedAscii:
              currentRegData.PutPackedAscii(Convert.ToString(regs2.Value), (int)reg.Info.Size * 4 / 3);
              break;
            case ParameterType.Uint32:
              currentRegData.PutUInt32(Convert.ToUInt32(regs2.Value));
              break;
          }
        }

        currentCmdData = new HartCommandData(commandNumber);
        currentCmdData.PutBytes(currentRegData.GetDataBytes());
        dataRequest.Add(new HartDataRequest(currentCmdData));
      }
    }

    #endregion // Private Methods
  }
}
