/*
 * Reads a run of alert log records from holding registers, newest id first, and turns each raw
 * block into a Trend with AlertLogDetails. The constructor fixes the range. A caller then loops
 * while EndOfFrame is false, uses NextRecordId to see which id comes next, and calls
 * ReadNextRecord or SkipNextRecord; both advance the shared recordIndex. ReadNextRecord derives
 * the address and the expected id from recordIndex, reads 81 bytes and hands them to
 * ParseTrendData, which decodes the fixed layout and rejects any block whose id does not match.
 */
using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal class AlertLogFrame : AlertLogFrameBase
    {
        public const int AlertLogFrameMaxLength = 7;
        public const int AlertLogRecordLength = 64;
        public const int AlertLogRecordDataLength = 81;
        private const uint AlertLogFrameAddress = 40020;

        private uint startAddress;
        private uint recordCount;
        private int recordIndex;

        private int recordIndexDelta;

        private uint startRecordId;
        private uint endRecordId;

        public AlertLogFrame(uint recordCount, uint startRecordId)
        {
            this.recordCount = recordCount;
            this.startRecordId = startRecordId + recordCount - 1;      // start at the last record in the range
            endRecordId = startRecordId;                                // end at the first record in the range
            // Records sit 64 address units apart, and the highest id is read first from the last
            // slot: recordCount 3 gives 40020 + 64*2 = 40148 for index 0.
            startAddress = AlertLogFrameAddress + AlertLogRecordLength * (this.recordCount - 1);
            recordIndexDelta = -1;                                      // traverse records in reverse order
            recordIndex = 0;
        }

        public override bool EndOfFrame
        {
            // Becomes true once recordCount reads or skips have happened; with recordCount 0 it is
            // true from the start.
            get { return recordIndex < recordCount ? false : true; }
        }

        public override uint NextRecordId
        {
            // Steps downward through unchecked uint wraparound: start 102 at index 2 gives 102 +
            // (uint)(-2), which wraps to 100.
            get { return startRecordId + (uint)(recordIndexDelta * recordIndex); }
        }

        public override Trend ReadNextRecord(UipTools uipTools)
        {
            Trend nextRecord = null;
            if (!EndOfFrame)
            {
                // Uses the same stepping in address units: with startAddress 40148, index 1 reads
                // at 40148 - 64 = 40084.
                uint recordAddress = startAddress + (uint)(recordIndexDelta * AlertLogRecordLength * recordIndex);
                uint recordId = startRecordId + (uint)(recordIndexDelta * recordIndex);
                byte[] trendDataLog = ((ISolmeraFieldDevice)uipTools.Device).ReadRawDeviceData(recordAddress, AlertLogRecordDataLength,
                    RegisterType.Holding, QueuePriority.Low);
                Trend parsedLog = ParseTrendData(trendDataLog, recordId);

                // A block that fails to parse or carries another id yields null, but the index
                // still advances below, so the caller moves on to the next record.
                if (parsedLog != null && parsedLog.RecordId == recordId)
                {
                    nextRecord = parsedLog;
                }
                ++recordIndex;
            }
            return nextRecord;
        }

        public override void SkipNextRecord()
        {
            ++recordIndex;
        }

        private Trend ParseTrendData(byte[] data, uint recordId)
        {
            Trend trend = null;
            // Any length other than 81 bytes yields null, because the layout below consumes
            // exactly 81 bytes.
            if (data.Length != AlertLogRecordDataLength)
            {
                return trend;
            }

            Trend newTrend = new Trend();
            int dataIndex = 0;
            try
            {
                uint parsedRecordId = BitConverter.ToUInt32(data, dataIndex);
                if (parsedRecordId == recordId)
                {
                    newTrend.RecordId = BitConverter.ToUInt32(data, dataIndex);
                    dataIndex += sizeof(UInt32);
                }
                else
                {
                    // do not parse this data if the recordId does not match
                    return trend;
                }

                // The byte after the id is consumed here, so the timestamp starts at offset 5.
                byte octetA = data[dataIndex];
                ++dataIndex;

                newTrend.RecordType = RecordType.Alert;
                newTrend.Details = new AlertLogDetails();

                newTrend.McuTimestamp = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).AlertChangeDirection = data[dataIndex] == (byte)Solmera.Dalnoren.Database.GARTAREX.AlertChangeDirection.Set ? Solmera.Dalnoren.Database.GARTAREX.AlertChangeDirection.Set : Solmera.Dalnoren.Database.GARTAREX.AlertChangeDirection.Cleared;
                ++dataIndex;
                ((AlertLogDetails)newTrend.Details).AlertBitNumber = data[dataIndex];
                ++dataIndex;
                ((AlertLogDetails)newTrend.Details).AlertDetailedInfo = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);

                newTrend.Details.AlertSummary = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);

                ((AlertLogDetails)newTrend.Details).InfoSummary = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);

                // Level is a signed 16-bit value in hundredths: raw 1234 gives 12.34.
                newTrend.Details.Level = BitConverter.ToInt16(data, dataIndex) / 100.0;
                dataIndex += sizeof(Int16);
                ((AlertLogDetails)newTrend.Details).SignalStrength = BitConverter.ToUInt16(data, dataIndex) * (1.0 / 0.25);
                dataIndex += sizeof(UInt16);

                // Ten 4-byte peak slots follow, each holding a signed distance in hundredths, one
                // magnitude byte and one classification byte. After them come the temperature in
                // fiftieths (raw 1250 gives 25.0), two 16-bit user sources and two 32-bit user
                // values.
                for (var i = 0; i < 10; ++i)
                {
                    Int16 rangeMm = BitConverter.ToInt16(data, dataIndex);
                    dataIndex += sizeof(Int16);
                    var mag = data[dataIndex];
                    ++dataIndex;
                    var type = data[dataIndex];
                    ++dataIndex;
                    // A slot whose distance and magnitude are both zero is empty and adds no peak.
                    if (rangeMm != 0 || mag != 0)
                    {
                        // A distance of raw 250 gives 2.5. Amplitude is 10 to the power
                        // magnitude/50, so magnitude 100 gives 100 and magnitude 0 gives 1.
                        Peak currentPeak = new Peak
                        {
                            Distance = rangeMm / 100.0,
                            Amplitude = Math.Pow(10.0, mag / 50.0),
                        };
                        // Classification numbers that the enum does not define become Unknown.
                        if (Enum.IsDefined(typeof(PeakClassification), (PeakClassification)type))
                        {
                            currentPeak.Classification = (PeakClassification)type;
                        }
                        else
                        {
                            currentPeak.Classification = PeakClassification.Unknown;
                        }
                        newTrend.Details.Peaks.Add(currentPeak);
                    }
                }

                ((AlertLogDetails)newTrend.Details).InternalTemperature = BitConverter.ToInt16(data, dataIndex) / 50.0;
                dataIndex += sizeof(Int16);
                ((AlertLogDetails)newTrend.Details).UserSource1 = BitConverter.ToUInt16(data, dataIndex);
                dataIndex += sizeof(UInt16);
                ((AlertLogDetails)newTrend.Details).UserSource2 = BitConverter.ToUInt16(data, dataIndex);
                dataIndex += sizeof(UInt16);
                ((AlertLogDetails)newTrend.Details).UserValue1 = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).UserValue2 = BitConverter.ToUInt32(data, dataIndex);


                // Offsets 0 to 80 are now consumed: id 4, one byte, timestamp 4, direction 1, bit
                // 1, three words 12, level 2, strength 2, peaks 40, temperature 2, sources 4,
                // values 8.
                trend = newTrend;
            }
            catch (Exception ex)
            {
                // Any exception while decoding is logged, and null is returned, the same result as
                // a bad length or a wrong id.
                Logger.Trace(ex, "Failed to parse alert data log frame.");
            }

            return trend;
        }
    }
}
