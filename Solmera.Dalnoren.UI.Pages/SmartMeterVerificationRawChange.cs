using System.Collections.Generic;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    /// A single configuration change.
    /// </summary>
    public class SmartMeterVerificationRawChange
    {
        #region  --Constructors--
        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMeterVerificationRawChange"/> class.
        /// </summary>
        /// <param name="id">Change ID.</param>
        /// <param name="timestamp">The timestamp of change.</param>
        /// <param name="registerNumber">The register changed.</param>
        /// <param name="oldValue">The old value of the register.</param>
        /// <param name="newValue">The new value of the register.</param>
        public SmartMeterVerificationRawChange(
            uint id,
            uint timestamp,
            uint registerNumber,
            uint oldValue,
            uint newValue)
        {
            // Stored exactly as passed, with no range checks. Records are immutable after
            // construction because every setter is private.
            this.Id = id;
            this.Timestamp = timestamp;
            this.RegisterNumber = registerNumber;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }
        #endregion

        #region --Properties--
        /// <summary>
        /// Gets the identifier of resolved change.
        /// </summary>
        public uint Id { get; private set; }

        /// <summary>
        /// Gets the timestamp of the change.
        /// </summary>
        public uint Timestamp { get; private set; }

        /// <summary>
        /// Gets the register that was changed.
        /// </summary>
        public uint RegisterNumber { get; private set; }

        /// <summary>
        /// Gets the old value of register.
        /// </summary>
        public uint OldValue { get; private set; }

        /// <summary>
        /// Gets the new value of register.
        /// </summary>
        public uint NewValue { get; private set; }
        #endregion

        #region --Methods--
        /// <summary>
        /// Attempts parse of the HCL header from raw data.
        /// </summary>
        /// <param name="data">Raw data for parsing.</param>
        /// <param name="recordsCount">Read number of recorded changes.</param>
        /// <param name="minId">Read minimal change identifier.</param>
        /// <param name="maxId">Read maximal change identifier.</param>
        /// <returns>True if successful.</returns>
        public static bool TryParseHclHeader(byte[] data, out uint recordsCount, out uint minId, out uint maxId)
        {
            // Any exception raised while loading or reading registers is reported as false, with
            // all three outputs set to zero.
            try
            {
                RegistersData32 d = new RegistersData32();
                d.PutReversedBytesRegisters(data);
                // The header layout is fixed: register 0 is the record count, 1 the lowest change
                // ID and 2 the highest change ID.
                recordsCount = d.GetUInt32(0);
                minId = d.GetUInt32(1);
                maxId = d.GetUInt32(2);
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
        /// Attempts parse of the HCL records from raw data.
        /// </summary>
        /// <param name="data">Raw data for parsing.</param>
        /// <param name="records">List of records in the HCL.</param>
        /// <returns>True if successful.</returns>
        public static bool TryParseHclRecords(byte[] data, out List<SmartMeterVerificationRawChange> records)
        {
            try
            {
                RegistersData32 d = new RegistersData32();
                d.PutReversedBytesRegisters(data);
                // Each record spans five consecutive registers. Integer division drops a trailing
                // partial record, so 12 registers give 2 records and the last 2 are ignored. Fewer
                // than five registers give an empty list and true.
                int itemLength = 5;
                int itemsCount = d.Count / itemLength;
                var items = new List<SmartMeterVerificationRawChange>();

                for (int i = 0; i < itemsCount; ++i)
                {
                    // Within a record the timestamp comes before the ID, while the constructor
                    // takes the ID first, so the argument order in the Add call must stay as
                    // written.
                    uint timestamp = d.GetUInt32((i * itemLength) + 0);
                    uint id = d.GetUInt32((i * itemLength) + 1);
                    uint register = d.GetUInt32((i * itemLength) + 2);
                    uint oldValue = d.GetUInt32((i * itemLength) + 3);
                    uint newValue = d.GetUInt32((i * itemLength) + 4);

                    items.Add(new SmartMeterVerificationRawChange(id, timestamp, register, oldValue, newValue));
                }

                records = items;
                return true;
            }
            catch
            {
                // On failure the list is null rather than empty, so callers must test the return
                // value before using it.
                records = null;
                return false;
            }
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current <see cref="object"/>.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current <see cref="object"/>.</returns>
        public override string ToString()
        {
            // Timestamp is not part of this text.
            return $"{this.Id}; {this.RegisterNumber}; {this.OldValue}; {this.NewValue}";
        }
        #endregion
    }
}
