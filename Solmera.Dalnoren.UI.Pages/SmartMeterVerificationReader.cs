using System.Collections.Generic;
using System.Linq;

using Solmera.Dalnoren.Framework;
using Solmera.Dalnoren.UI.Controls.Dialog;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// Class contains methods related to reading the Smart Meter Verification records.
    /// </summary>
    public class SmartMeterVerificationReader
    {
        #region READ COMMANDS AND RECORDS ADDRESSES

        /// <summary>
        /// Device command for reading the Smart Meter Verification record from the storage by ID.
        /// </summary>
        const uint GetRecordCommand = 1204;

        /// <summary>
        /// The address of the Smart Meter Verification record before the record has been read.
        /// </summary>
        const uint RecordAddress = 8200;

        /// <summary>
        /// The number of registers of the full Smart Meter Verification record.
        /// </summary>
        const uint RecordRegsCount = 23;

        /// <summary>
        /// The address of the Smart Meter Log Header Part.
        /// </summary>
        const uint CondensedLogHeaderAddress = 8000;

        /// <summary>
        /// The number of registers for condensed log header.
        /// This contains the number of condensed records and min and max ID of records.
        /// </summary>
        const uint CondensedLogHeaderRegsCount = 3;

        /// <summary>
        /// The address data of the Smart Meter Condensed Log Part.
        /// </summary>
        const uint CondensedLogDataAddress = 8006;

        /// <summary>
        /// The number of registers for one condensed log record.
        /// This contains epoch timestamp, id and the result of the verification.
        /// </summary>
        const uint CondensedLogRecordRegsCount = 3;

        /// <summary>
        /// The address of the Smart Meter HCL Log Header Part.
        /// </summary>
        const uint HclLogHeaderAddress = 41000;

        /// <summary>
        /// The number of registers for HCL log header.
        /// This contains the number of HCL changes and min and max Id of the changes.
        /// </summary>
        const uint HclLogHeaderRegsCount = 3;

        /// <summary>
        /// The address data of the Smart Meter HCL Log Part.
        /// </summary>
        const uint HclLogDataAddress = 41006;

        /// <summary>
        /// The number of registers for one HCL log record.
        /// </summary>
        const uint HclLogRecordRegsCount = 5;

        #endregion

        #region MEMORY LAYOUT

        /// <summary>
        /// The registers size in Raw bytes.
        /// </summary>
        readonly uint RegisterSize = 4;

        /// <summary>
        /// The number of addresses taken by one register.
        /// </summary>
        readonly uint RegisterAddressOffset = 2;

        #endregion

        #region LOCALS

        /// <summary>
        /// The UIP tools.
        /// </summary>
        readonly UipUiTools uipTools;

        /// <summary>
        /// The storage for Smart Meter Verification records and register changes.
        /// </summary>
        readonly SmartMeterVerificationStorage storage;

        #endregion

        #region INIT

        /// <summary>
        /// Creates a <see cref="SmartMeterVerificationReader"/> object.
        /// </summary>
        /// <param name="uipTools">The UIP tools.</param>
        public SmartMeterVerificationReader(UipUiTools uipTools)
        {
            this.uipTools = uipTools;

            // One storage object is kept in CustomTools under a fixed key, so every reader built
            // on the same UipUiTools shares the cached records and changes; the first reader
            // creates it.
            if (!this.uipTools.CustomTools.ContainsKey("SmartMeterVerificationStorage"))
            {
                this.uipTools.CustomTools.Add("SmartMeterVerificationStorage", new SmartMeterVerificationStorage());
            }
            storage = (SmartMeterVerificationStorage)this.uipTools.CustomTools["SmartMeterVerificationStorage"];
        }

        #endregion

        #region READ RECORD 

        /// <summary>
        /// Reads the Smart Meter Verification record by ID.
        /// </summary>
        /// <param name="recordId">The record identifier.</param>
        /// <returns>Smart Meter Verification Record</returns>
        public SmartMeterVerificationRecord ReadRecord(uint recordId)
        {
            SmartMeterVerificationRecord record;
            // A cached record without Details is read again from the device instead of being
            // returned.
            if (storage.TryGetRecord(recordId, out record))
            {
                if (record.Details != null)
                {
                    return record;
                }
            }

            IFieldDevice device = uipTools.Device;
            // The command has to succeed before the record area is read.
            Solmera65kCommandResult commandResult = device.Send65kCommand(GetRecordCommand, recordId, 0, QueuePriority.SerialCommunicationInterfaceRead);
            if (commandResult.Status == Solmera65kCommandStatus.Success)
            {
                // The length passed is a byte count: 23 registers × 4 bytes = 92 bytes.
                uint registersToRead = RecordRegsCount * RegisterSize;
                byte[] rawData = device.ReadRawDeviceData(RecordAddress, registersToRead, RegisterType.Input, QueuePriority.SerialCommunicationInterfaceRead);
                // A null or short reply is treated as a failed read.
                if (rawData != null && rawData.Length == registersToRead)
                {
                    // The ID check rejects a record area holding a different record than
                    // requested; only a matching record is cached.
                    if (SmartMeterVerificationRecord.TryParseFullRecord(rawData, out record) && record.Id == recordId)
                    {
                        storage.AddRecord(record);
                        return record;
                    }
                }
            }

            // null means the command, the read or the parse failed, or the IDs did not match.
            return null;
        }

        #endregion

        #region READ CONDENSED HEADER

        /// <summary>
        /// Reads the condensed header.
        /// </summary>
        /// <param name="recordsCount">The number of Smart Meter Verification records.</param>
        /// <param name="minId">The minimum Smart Meter Verification record ID.</param>
        /// <param name="maxId">The maximum Smart Meter Verification record ID.</param>
        /// <returns>Indicator if header is parsed successfully.</returns>
        public bool ReadCondensedHeader(out uint recordsCount, out uint minId, out uint maxId)
        {
            IFieldDevice device = uipTools.Device;
            // 3 registers × 4 bytes = 12 bytes.
            uint registersToRead = CondensedLogHeaderRegsCount * RegisterSize;
            byte[] rawData = device.ReadRawDeviceData(CondensedLogHeaderAddress, registersToRead, RegisterType.Input, QueuePriority.SerialCommunicationInterfaceRead);
            if (rawData != null && rawData.Length == registersToRead)
            {
                return SmartMeterVerificationRecord.TryParseCondensedHeader(rawData, out recordsCount, out minId, out maxId);
            }

            // On a failed read all out values are zero and the result is false.
            recordsCount = 0;
            minId = 0;
            maxId = 0;
            return false;
        }

        #endregion

        #region READ CONDENSED LOG

        /// <summary>
        /// Reads the condensed log with Smart Meter Verification records.
        /// </summary>
        /// <returns>List of Smart Meter Verification Records</returns>
        public List<SmartMeterVerificationRecord> ReadCondensedRecords()
        {
            uint recordsCount;
            uint minId;
            uint maxId;
            if (ReadCondensedHeader(out recordsCount, out minId, out maxId))
            {
                if (recordsCount > 0)
                {
                    uint minIdToRead;
                    uint maxIdToRead;
                    // false means the storage already holds the whole range, so the cached list is
                    // returned without a device read.
                    if (!storage.GetRecordsRangeToRead(minId, maxId, out minIdToRead, out maxIdToRead))
                    {
                        return storage.Records;
                    }

                    // The newest record (maxId) sits at the data address and IDs descend from
                    // there; each record takes 3 registers × 2 addresses = 6 addresses. With maxId
                    // 10, read range 5..8: address 8006 + 2 × 6 = 8018, length 4 × 3 × 4 = 48
                    // bytes.
                    uint address = CondensedLogDataAddress + (maxId - maxIdToRead) * CondensedLogRecordRegsCount * RegisterAddressOffset;
                    // Relies on minIdToRead ≤ maxIdToRead from the storage; otherwise the unsigned
                    // arithmetic wraps.
                    uint registersToRead = (maxIdToRead - minIdToRead + 1) * CondensedLogRecordRegsCount * RegisterSize;

                    IFieldDevice device = uipTools.Device;
                    byte[] rawData = device.ReadRawDeviceData(address, registersToRead, RegisterType.Input, QueuePriority.SerialCommunicationInterfaceRead);
                    if (rawData != null && rawData.Length == registersToRead)
                    {
                        List<SmartMeterVerificationRecord> records;
                        if (SmartMeterVerificationRecord.TryParseCondensedRecords(rawData, out records))
                        {
                            storage.AddRecords(records);
                            return storage.Records;
                        }
                    }
                }
                else
                {
                    // An empty log returns the cached records rather than null.
                    return storage.Records;
                }
            }

            // null only when a header or data read or a parse fails.
            return null;
        }

        #endregion

        #region READ HCL HEADER

        /// <summary>
        /// Reads the HCL header.
        /// </summary>
        /// <param name="recordsCount">The number of Smart Meter Verification raw register changes.</param>
        /// <param name="minId">The minimum change ID.</param>
        /// <param name="maxId">The maximum change ID.</param>
        /// <returns>Indicator if header is parsed successfully.</returns>
        public bool ReadHclHeader(out uint recordsCount, out uint minId, out uint maxId)
        {
            IFieldDevice device = uipTools.Device;
            uint registersToRead = HclLogHeaderRegsCount * RegisterSize;
            byte[] rawData = device.ReadRawDeviceData(HclLogHeaderAddress, registersToRead, RegisterType.Input, QueuePriority.SerialCommunicationInterfaceRead);
            if (rawData != null && rawData.Length == registersToRead)
            {
                return SmartMeterVerificationRawChange.TryParseHclHeader(rawData, out recordsCount, out minId, out maxId);
            }

            recordsCount = 0;
            minId = 0;
            maxId = 0;
            return false;
        }

        #endregion

        #region READ HCL LOG

        /// <summary>
        /// Reads the HCL log with Smart Meter Verification records changes.
        /// </summary>
        /// <returns>List of Smart Meter Verification Record changes</returns>
        public List<SmartMeterVerificationRawChange> ReadHclRecords()
        {
            uint recordsCount;
            uint minId;
            uint maxId;
            if (ReadHclHeader(out recordsCount, out minId, out maxId))
            {
                // With a zero change count this method returns null.
                if (recordsCount > 0)
                {
                    uint minIdToRead;
                    uint maxIdToRead;
                    if (!storage.GetChangesRangeToRead(minId, maxId, out minIdToRead, out maxIdToRead))
                    {
                        return storage.RawChanges;
                    }

                    // Same layout as the condensed log with 5 registers, so 10 addresses per
                    // change. With maxId 20, read range 18..20: address 41006, length 3 × 5 × 4 =
                    // 60 bytes.
                    uint address = HclLogDataAddress + (maxId - maxIdToRead) * HclLogRecordRegsCount * RegisterAddressOffset;
                    uint registersToRead = (maxIdToRead - minIdToRead + 1) * HclLogRecordRegsCount * RegisterSize;

                    IFieldDevice device = uipTools.Device;
                    byte[] rawData = device.ReadRawDeviceData(address, registersToRead, RegisterType.Input, QueuePriority.SerialCommunicationInterfaceRead);
                    if (rawData != null && rawData.Length == registersToRead)
                    {
                        List<SmartMeterVerificationRawChange> changes;
                        if (SmartMeterVerificationRawChange.TryParseHclRecords(rawData, out changes))
                        {
                            storage.AddRegisterChanges(changes);
                            return storage.RawChanges;
                        }
                    }
                }
            }

            // null on a failed header read, an empty log, a failed data read or a failed parse.
            return null;
        }

        #endregion

        /// <summary>
        /// Reads the Smart Meter Verification record with changes in device configuration.
        /// </summary>
        /// <param name="recordId">The record identifier.</param>
        /// <returns>Smart Meter Verification Record</returns>
        public SmartMeterVerificationRecord ReadRecordWithChanges(uint recordId)
        {
            SmartMeterVerificationRecord record = ReadRecord(recordId);
            if (record == null)
            {
                return null;
            }

            if (record.IsConfigurationChanged)
            {
                SmartMeterVerificationRecordDetails details = record.Details;
                // Changes are fetched only for a record with a non-empty HCL range and none
                // attached yet; the details receive the full cached change list.
                if (details.HclStartId <= details.HclStopId && details.Changes == null)
                {
                    List<SmartMeterVerificationRawChange> changes = ReadHclRecords();
                    if (changes == null)
                    {
                        // A failed HCL read returns null for the whole record, even though the
                        // record itself was read.
                        return null;
                    }

                    details.SetChanges(changes);
                }
            }

            return record;
        }
    }
}
