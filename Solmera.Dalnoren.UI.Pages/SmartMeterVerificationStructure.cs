using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    #region SMART METER VERIFICATION

    /// <summary>
    /// Represents a single Smart Meter Verification records.
    /// </summary>
    public class SmartMeterVerificationRecord
    {
        /// <summary>
        /// Creates a <see cref="SmartMeterVerificationRecord"/> object.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="result">The result.</param>
        /// <param name="timestamp">The timestamp (epoch time).</param>
        private SmartMeterVerificationRecord(uint id, uint result, uint timestamp)
        {
            // Register 1 is skipped because the full-record layout puts the timestamp at register
            // 2, so the parameter order here does not match the register order.
            Id = id;
            Timestamp = timestamp;

            // The raw result is a bit set. Each property below tests one flag on its own, so a
            // record can be both passed and configuration-changed.
            SmartMeterVerificationResult verificationResults = (SmartMeterVerificationResult)result;

            IsPassed = verificationResults.HasFlag(SmartMeterVerificationResult.Passed);
            IsConfigurationChanged = verificationResults.HasFlag(SmartMeterVerificationResult.ConfigurationChanged);
            // Any result without the ScheduledRun bit counts as manual, including a result of
            // zero.
            VerificationType = verificationResults.HasFlag(SmartMeterVerificationResult.ScheduledRun) ? SmartMeterVerificationType.Scheduled : SmartMeterVerificationType.Manual;
        }

        #region PROPERTIES

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public uint Id { get; }

        /// <summary>
        /// Gets the timestamp (epoch time).
        /// </summary>
        /// <value>The timestamp.</value>
        public uint Timestamp { get; }

        /// <summary>
        /// Gets a value indicating whether the verification was successfull or not.
        /// </summary>
        /// <value><c>true</c> if the verification was passed; otherwise, <c>false</c>.</value>
        public bool IsPassed { get; }

        /// <summary>
        /// Gets a value indicating whether there was a configuration change or not.
        /// </summary>
        /// <value><c>true</c> if the configuration was changed; otherwise, <c>false</c>.</value>
        public bool IsConfigurationChanged { get; }

        /// <summary>
        /// Gets a value indicating the verification type.
        /// </summary>
        /// <value>Scheduled or on demand verification type.</value>
        public SmartMeterVerificationType VerificationType { get; }

        /// <summary>
        /// Gets the details.
        /// </summary>
        /// <value>The details.</value>
        public SmartMeterVerificationRecordDetails Details { get; private set; }

        #endregion

        #region PARSERS

        /// <summary>
        /// Tries to parse the record from the binary data.
        /// </summary>
        /// <param name="data">The binary data.</param>
        /// <param name="record">Smart Meter Verification Records.</param>
        /// <returns>Indicator if the record is parsed successfully.</returns>
        public static bool TryParseFullRecord(byte[] data, out SmartMeterVerificationRecord record)
        {
            try
            {
                RegistersData32 regData = new RegistersData32();
                // Register indexes below are 32-bit register positions, not byte offsets.
                regData.PutReversedBytesRegisters(data);

                // |  0 | id        |  1 reg. 32bit | RecordHeader record identifier                                  |
                uint id = regData.GetUInt32(0);
                // |  2 | timestamp |  1 reg. 32bit | RecordHeader timestamp in epoch time                            |
                uint timestamp = regData.GetUInt32(2);
                // |  3 | result    |  1 reg. 32bit | RecordHeader executed test result                               |
                uint result = regData.GetUInt32(3);

                record = new SmartMeterVerificationRecord(id, result, timestamp);

                // Try Parse Details Only, if Record has details
                SmartMeterVerificationRecordDetails details;
                // A record whose details fail to parse still counts as parsed. It is returned with
                // Details left null.
                if (SmartMeterVerificationRecordDetails.TryParse(data, out details))
                {
                    record.Details = details;
                }

                return true;
            }
            catch
            {
                // Any exception while reading the registers makes the whole record fail, with no
                // partial result.
                record = null;
                return false;
            }
        }

        /// <summary>
        /// Tries to parse the condensed log header from the binary data.
        /// </summary>
        /// <param name="data">The binary data.</param>
        /// <param name="recordsCount">Number of Smart Meter Verification records.</param>
        /// <param name="minId">Minimal record id.</param>
        /// <param name="maxId">Maximal record id.</param>
        /// <returns>Indicator if the data is parsed successfully.</returns>
        public static bool TryParseCondensedHeader(byte[] data, out uint recordsCount, out uint minId, out uint maxId)
        {
            try
            {
                RegistersData32 regData = new RegistersData32();
                regData.PutReversedBytesRegisters(data);

                // Register order is count, then lowest id, then highest id. On failure all three
                // are zero.
                recordsCount = regData.GetUInt32(0);
                minId = regData.GetUInt32(1);
                maxId = regData.GetUInt32(2);

                return true;
            }
            catch
            {
                recordsCount = 0;
                minId = 0;
                maxId = 0;
                return false;
            }
        }

        /// <summary>
        /// Tries to parse the condensed log record from the binary data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="record">The record.</param>
        /// <returns>Indicator if the data is parsed successfully.</returns>
        public static bool TryParseCondensedRecord(byte[] data, out SmartMeterVerificationRecord record)
        {
            try
            {
                RegistersData32 regData = new RegistersData32();
                regData.PutReversedBytesRegisters(data);

                // |  0 | timestamp |  1 reg. 32bit | RecordHeader timestamp in epoch time                            |
                uint timestamp = regData.GetUInt32(0);
                // |  1 | id        |  1 reg. 32bit | RecordHeader record identifier                                  |
                uint id = regData.GetUInt32(1);
                // |  2 | result    |  1 reg. 32bit | RecordHeader executed test result                               |
                uint result = regData.GetUInt32(2);

                record = new SmartMeterVerificationRecord(id, result, timestamp);

                return true;
            }
            catch
            {
                record = null;
                return false;
            }
        }

        /// <summary>
        /// Tries to parse all Register records from the specified data .
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="records">The records.</param>
        /// <returns>Indicator if the data is parsed successfully.</returns>
        public static bool TryParseCondensedRecords(byte[] data, out List<SmartMeterVerificationRecord> records)
        {
            try
            {
                RegistersData32 regData = new RegistersData32();
                regData.PutReversedBytesRegisters(data);

                int logRecordRegSize = 3; // Size of Smart Meter Verification Condensed Log Record part in Registers (32-Bit)

                // Integer division drops any trailing registers that do not make a full record.
                // For example, 10 registers give 3 records and the last register is ignored. Fewer
                // than 3 registers give an empty list and still return true.
                int condensedRecordsCount = regData.Count / logRecordRegSize;
                records = new List<SmartMeterVerificationRecord>();

                for (int index = 0; index < condensedRecordsCount; index++)
                {
                    // |  0 | timestamp |  1 reg. 32bit | RecordHeader timestamp in epoch time                            |
                    uint timestamp = regData.GetUInt32(index * logRecordRegSize);
                    // |  1 | id        |  1 reg. 32bit | RecordHeader record identifier                                  |
                    uint id = regData.GetUInt32(index * logRecordRegSize + 1);
                    // |  2 | result    |  1 reg. 32bit | RecordHeader executed test result                               |
                    uint result = regData.GetUInt32(index * logRecordRegSize + 2);

                    records.Add(new SmartMeterVerificationRecord(id, result, timestamp));
                }

                return true;
            }
            catch
            {
                // A failure partway through discards the records already read instead of returning
                // a partial list.
                records = null;
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Sets the details.
        /// </summary>
        /// <param name="details">The details.</param>
        public void SetDetails(SmartMeterVerificationRecordDetails details)
        {
            // This overwrites any existing details, including with null.
            Details = details;
        }
    }

    /// <summary>
    /// Represents the details of a single Smart Meter Verification record.
    /// </summary>
    public class SmartMeterVerificationRecordDetails
    {
        #region PROPERTIES

        /// <summary>
        /// Gets the test results.
        /// </summary>
        /// <value>The test results.</value>
        public uint TestResults { get; private set; }

        /// <summary>
        /// Gets the number of restarts.
        /// </summary>
        /// <value>The number of restarts.</value>
        public uint NumberOfRestarts { get; private set; }

        /// <summary>
        /// Gets the HCL start identifier.
        /// </summary>
        /// <value>The HCL start identifier.</value>
        public uint HclStartId { get; private set; }

        /// <summary>
        /// Gets the HCL stop identifier.
        /// </summary>
        /// <value>The HCL stop identifier.</value>
        public uint HclStopId { get; private set; }

        /// <summary>
        /// Gets the HCL configuration checksum.
        /// </summary>
        /// <value>The HCL configuration checksum.</value>
        public uint ConfigurationChecksum { get; private set; }

        /// <summary>
        /// Gets the Smart Meter Verification register changes.
        /// </summary>
        /// <value>The register changes.</value>
        public List<SmartMeterVerificationRawChange> Changes { get; private set; }

        /// <summary>
        /// Gets a value indicating whether all changes are avalailable or not.
        /// </summary>
        /// <value><c>true</c> if all changes are avaliable; otherwise, <c>false</c>.</value>
        public bool IsAllChangesAvailable { get; private set; }

        #endregion

        #region PARSERS

        /// <summary>
        /// Tries to parse the record from the specified data.
        /// </summary>
        /// <param name="data">The binary data.</param>
        /// <param name="recordDetails">The smart meter verification record details.</param>
        /// <returns>Indicator if the record is parsed successfully</returns>
        public static bool TryParse(byte[] data, out SmartMeterVerificationRecordDetails recordDetails)
        {
            try
            {
                RegistersData32 regData = new RegistersData32();
                regData.PutReversedBytesRegisters(data);

                // Details come from the same full-record buffer as the header, at registers 4, 6,
                // 17, 18 and 21. At least 22 registers are needed. Changes stays null until
                // SetChanges is called.
                recordDetails = new SmartMeterVerificationRecordDetails();

                // |  4 | test_result| 1 reg. 32bit | EventLog test result:
                recordDetails.TestResults = regData.GetUInt32(4);
                // |  6 | restarts   | 1 reg. 32bit | EventLog device restarts count values of RestartType       |
                recordDetails.NumberOfRestarts = regData.GetUInt32(6);
                // | 17 | hcl_start  | 1 reg. 32bit | EventLog HclLog first valid ID                              |
                recordDetails.HclStartId = regData.GetUInt32(17);
                // | 18 | hcl_stop   | 1 reg. 32bit | EventLog HclLog last valid ID                               |
                recordDetails.HclStopId = regData.GetUInt32(18);
                // | 21 | cs         | 1 reg. 32bit | EventLog configuration checksum values of ConfigurationType |
                recordDetails.ConfigurationChecksum = regData.GetUInt32(21);

                return true;
            }
            catch
            {
            }

            // Only reached after an exception, because the try block always returns.
            recordDetails = null;
            return false;
        }

        #endregion

        /// <summary>
        /// Sets the specified changes list.
        /// </summary>
        /// <param name="changes">The changes.</param>
        public void SetChanges(List<SmartMeterVerificationRawChange> changes)
        {
            // Only changes whose id falls in the inclusive range HclStartId..HclStopId are kept,
            // ordered newest id first. A null list throws from Where.
            Changes = changes.Where(r => r.Id >= HclStartId && r.Id <= HclStopId).OrderByDescending(r => r.Id).ToList();
            // The range is inclusive, so start 5 and stop 9 need 5 changes. The subtraction is
            // unsigned: if stop is one below start it wraps to 0, and the Count > 0 test keeps
            // that case from reporting all changes as available.
            IsAllChangesAvailable = Changes.Count == HclStopId - HclStartId + 1 && Changes.Count > 0;
        }
    }

    #endregion

    #region STORAGE

    /// <summary>
    /// A Smart Meter Verification storage.
    /// </summary>
    public class SmartMeterVerificationStorage : UipToolBase
    {
        // Sorted dictionary, so keys are saved in ascending order
        // This solves the problem with displaying the records in correct order
        readonly SortedDictionary<uint, SmartMeterVerificationRecord> records = new SortedDictionary<uint, SmartMeterVerificationRecord>();
        /// <summary>
        /// Keyed by change id, and ordered ascending like the records.
        /// </summary>
        readonly SortedDictionary<uint, SmartMeterVerificationRawChange> rawChanges = new SortedDictionary<uint, SmartMeterVerificationRawChange>();

        #region PROPERTIES

        /// <summary>
        /// Gets the records.
        /// </summary>
        /// <value>The records.</value>
        public List<SmartMeterVerificationRecord> Records
        {
            // Returns a new list in ascending id order. Changing it does not affect the storage.
            get { return records.Values.ToList(); }
        }

        /// <summary>
        /// Gets the raw changes.
        /// </summary>
        /// <value>The raw changes.</value>
        public List<SmartMeterVerificationRawChange> RawChanges
        {
            get { return rawChanges.Values.ToList(); }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Adds a new record if it does not exists.
        /// </summary>
        /// <param name="record">The record.</param>
        public void AddRecord(SmartMeterVerificationRecord record)
        {
            // The first record stored for an id is kept, and later records with the same id do not
            // replace it. A null record throws here.
            if (!records.ContainsKey(record.Id))
            {
                records.Add(record.Id, record);
            }

            // Details can still arrive later. For example, a condensed record stored without
            // details gets them when the full record for the same id is added. Once set, they are
            // not replaced.
            if (records[record.Id].Details == null)
            {
                records[record.Id].SetDetails(record.Details);
            }
        }

        /// <summary>
        /// Adds list of records if they do not exists.
        /// </summary>
        /// <param name="records">The records.</param>
        public void AddRecords(List<SmartMeterVerificationRecord> records)
        {
            foreach (SmartMeterVerificationRecord record in records)
            {
                AddRecord(record);
            }
        }

        /// <summary>
        /// Tries to get specified record based on the identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="record">The record.</param>
        /// <returns>Indicator if record exists or not.</returns>
        public bool TryGetRecord(uint id, out SmartMeterVerificationRecord record)
        {
            if (records.ContainsKey(id))
            {
                record = records[id];
                return true;
            }

            record = null;
            return false;
        }

        /// <summary>
        /// Adds the register changes.
        /// </summary>
        /// <param name="registerChanges">The register changes.</param>
        public void AddRegisterChanges(List<SmartMeterVerificationRawChange> registerChanges)
        {
            foreach (SmartMeterVerificationRawChange change in registerChanges)
            {
                if (!rawChanges.ContainsKey(change.Id))
                {
                    // The first change seen for an id is kept, and later duplicates are ignored.
                    rawChanges.Add(change.Id, change);
                }
            }
        }

        /// <summary>
        /// Gets the range of Smart Meter Verification records id's which are not yet parsed.
        /// </summary>
        /// <param name="minId">The minimum identifier.</param>
        /// <param name="maxId">The maximum identifier.</param>
        /// <param name="minIdToRead">The minimum identifier to read.</param>
        /// <param name="maxIdToRead">The maximum identifier to read.</param>
        /// <returns>Indicator if range is available or not.</returns>
        public bool GetRecordsRangeToRead(uint minId, uint maxId, out uint minIdToRead, out uint maxIdToRead)
        {
            minIdToRead = 0;
            // Looks for the lowest id in minId..maxId that is not stored yet.
            for (uint index = minId; index <= maxId; index++)
            {
                if (!records.ContainsKey(index))
                {
                    minIdToRead = index;
                    break;
                }
            }

            maxIdToRead = 0;
            // Looks for the highest id in minId..maxId that is not stored yet.
            for (uint index = maxId; index >= minId; index--)
            {
                if (!records.ContainsKey(index))
                {
                    maxIdToRead = index;
                    break;
                }
            }

            // Zero means "none found", so id 0 is never requested. Stored ids between the two ends
            // are not excluded. With min 1, max 10 and stored 1, 2 and 9, the range is 3..10,
            // which includes 9 again. When every id is stored, both stay 0 and the result is
            // false.
            return minIdToRead != 0 && maxIdToRead != 0 && minIdToRead <= maxIdToRead;
        }

        /// <summary>
        /// Gets the range of Smart Meter Verification get changes id's which are not yet parsed.
        /// </summary>
        /// <param name="minId">The minimum identifier.</param>
        /// <param name="maxId">The maximum identifier.</param>
        /// <param name="minIdToRead">The minimum identifier to read.</param>
        /// <param name="maxIdToRead">The maximum identifier to read.</param>
        /// <returns>Indicator if range is available or not.</returns>
        public bool GetChangesRangeToRead(uint minId, uint maxId, out uint minIdToRead, out uint maxIdToRead)
        {
            minIdToRead = 0;
            for (uint index = minId; index <= maxId; index++)
            {
                if (!rawChanges.ContainsKey(index))
                {
                    minIdToRead = index;
                    break;
                }
            }

            maxIdToRead = 0;
            for (uint index = maxId; index >= minId; index--)
            {
                if (!rawChanges.ContainsKey(index))
                {
                    maxIdToRead = index;
                    break;
                }
            }

            // Same rule as for records: zero means "none found", and ids already stored between
            // the ends are read again.
            return minIdToRead != 0 && maxIdToRead != 0 && minIdToRead <= maxIdToRead;
        }

        #endregion
    }

    #endregion
}
