/*
 * Reads alert log records one at a time by asking the device for each id. Command 1202 names the
 * record, then 184 bytes are read from 0x1C20 and decoded into a Trend with AlertLogDetails. Ids
 * run downward from startRecordId. The frame ends after recordCount counted reads, or once the
 * next id would fall below endRecordId. recordIndex moves on every read or skip and sets
 * NextRecordId, while recordsRead counts only reads whose command succeeded.
 */
using System;
using System.Linq;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal class SimpleAlertLogFrame : AlertLogFrameBase
    {
        public const int AlertLogFrameMaxLength = 3;
        private const uint AlertLogFrameAddress = 0x1C20;
        private const int AlertLogRecordDataLength = 184;

        private uint recordCount;
        private int recordIndex;
        private int recordsRead;

        private int recordIndexDelta;

        private uint startRecordId;
        private uint endRecordId;

        public SimpleAlertLogFrame(uint recordCount, uint startRecordId, uint endRecordId)
        {
            this.recordCount = recordCount;
            this.startRecordId = startRecordId;
            this.endRecordId = endRecordId;
            // Records are always taken in descending id order.
            recordIndexDelta = -1;
            recordIndex = 0;
            recordsRead = 0;
        }

        // EndOfFrame assumes that the records are sent sequentially starting from the highest recordId,
        // so a count of nonmatching recordIds ends the frame.
        public override bool EndOfFrame
        {
            // With start 50, end 48 and count 5, ids 50, 49 and 48 are read, and the frame stops
            // because 47 is below 48. With count 2 it stops after 49.
            get { return (recordsRead < recordCount && NextRecordId >= endRecordId) ? false : true; }
        }

        public override uint NextRecordId
        {
            // Uses unchecked uint wraparound: start 50 at index 2 gives 50 + (uint)(-2), which
            // wraps to 48.
            get { return startRecordId + (uint)(recordIndexDelta * recordIndex); }
        }

        public override Trend ReadNextRecord(UipTools uipTools)
        {
            Trend nextRecord = null;
            if (!EndOfFrame)
            {
                byte[] trendDataLog;
                if (ReadNextRecordData(uipTools, out trendDataLog))
                {
                    Trend parsedLog = ParseTrendData(trendDataLog);
                    // NextRecordId still names the requested id here, because recordIndex is
                    // incremented only afterwards.
                    if (parsedLog != null && parsedLog.RecordId == NextRecordId)
                    {
                        nextRecord = parsedLog;
                    }
                    // The read is counted even when parsing fails, so a bad block still uses up
                    // one of recordCount; a failed command does not.
                    ++recordsRead;
                }
                // The index moves on after a failed command too, so that id is not asked for
                // again.
                ++recordIndex;
            }
            return nextRecord;
        }

        public override void SkipNextRecord()
        {
            // Skipping moves the id down without counting toward recordCount.
            ++recordIndex;
        }

        private bool ReadNextRecordData(UipTools uipTools, out byte[] data)
        {
            uint recordId = NextRecordId;
            uint delay = 0;
            // Every record costs its own command for this one id, followed by a read.
            Solmera65kCommandResult response = ((ISolmeraFieldDevice)uipTools.Device).Send65kCommand(1202, recordId, delay, QueuePriority.Low);
            if (response.Status != Solmera65kCommandStatus.Success)
            {
                Logger.Trace(TraceLevel.Error, "Failed to send 65k cmd 1202 to request alert log frame.");
                data = null;
                return false;
            }

            // The read result is passed back as it is; ParseTrendData rejects null or a wrong
            // length.
            data = ((ISolmeraFieldDevice)uipTools.Device).ReadRawDeviceData(AlertLogFrameAddress, AlertLogRecordDataLength, RegisterType.Holding, QueuePriority.Low);
            return true;
        }

        private Trend ParseTrendData(byte[] data)
        {
            Trend trend = null;
            // The layout below consumes exactly 184 bytes, so any other length returns null.
            if (data == null || data.Length != AlertLogRecordDataLength)
            {
                return trend;
            }

            Trend newTrend = new Trend();

            int dataIndex = 0;
            try
            {
                dataIndex += sizeof(Int32); // uint32 gs_logging_mcu_timestamps
                UInt32 parsedRecordId = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);
                // The id at offset 4 is checked against the requested one before anything else is
                // decoded.
                if (parsedRecordId == NextRecordId)
                {
                    newTrend.RecordId = parsedRecordId;
                }
                else
                {
                    // do not parse this data if the recordId does not match
                    return trend;
                }

                newTrend.RecordType = RecordType.Alert;
                newTrend.Details = new AlertLogDetails();

                // The timestamp is at offset 8. Unlike the byte-packed alert layout, every field
                // here is 4 bytes wide.
                newTrend.McuTimestamp = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(Int32); // uint32 last_weighting_restart

                // A 32-bit value equal to Set gives Set; every other value becomes Cleared.
                UInt32 alertChangeDirection = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32); // bool status.data.alert_changes
                ((AlertLogDetails)newTrend.Details).AlertChangeDirection = (alertChangeDirection == (UInt32)AlertChangeDirection.Set) ? AlertChangeDirection.Set : AlertChangeDirection.Cleared;
                ((AlertLogDetails)newTrend.Details).AlertBitNumber = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32); // uint32 pmh_alert_which_bit
                ((AlertLogDetails)newTrend.Details).AlertDetailedInfo = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32); // uint32 pmh_alert_detailed_info

                // These four bytes are stepped over, and the alert summary follows at offset 28.
                dataIndex += sizeof(UInt32); // alert_level.alert_transition_count.count
                newTrend.Details.AlertSummary = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32); // alert_level.alert_level
                ((AlertLogDetails)newTrend.Details).InfoSummary = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32); // info.genie_code
                // Level and signal strength are stored as floats and taken as they are, without
                // the scaling used by the byte-packed layout.
                newTrend.Details.Level = BitConverter.ToSingle(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).SignalStrength = BitConverter.ToSingle(data, dataIndex);
                dataIndex += sizeof(UInt32);

                // Ten 12-byte peak slots start at offset 44, each holding a float distance, a
                // float amplitude and a 32-bit classification, all used unscaled. Slots with both
                // floats zero are dropped.
                for (var i = 0; i < 10; ++i)
                {
                    var range  = BitConverter.ToSingle(data, dataIndex);
                    dataIndex += sizeof(UInt32);
                    var mag    = BitConverter.ToSingle(data, dataIndex);
                    dataIndex += sizeof(UInt32);
                    var type   = BitConverter.ToInt32(data, dataIndex);
                    dataIndex += sizeof(UInt32);
                    if (range != 0 || mag != 0)
                    {
                        Peak currentPeak = new Peak
                        {
                            Distance = range,
                            Amplitude = mag,
                        };
                        // Classification numbers that the enum does not define become Unknown.
                        if (Enum.IsDefined(typeof(PeakClassification), type))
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
                ((AlertLogDetails)newTrend.Details).InternalTemperature = BitConverter.ToSingle(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).UserSource1 = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).UserSource2 = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).UserValue1 = BitConverter.ToUInt32(data, dataIndex);
                dataIndex += sizeof(UInt32);
                ((AlertLogDetails)newTrend.Details).UserValue2 = BitConverter.ToUInt32(data, dataIndex);

                // The peaks end at offset 164, and a float temperature plus four 32-bit user words
                // fill the last 20 bytes, up to 184.
                trend = newTrend;
            }
            catch (Exception ex)
            {
                // Any exception while decoding is logged, and null is returned.
                Logger.Trace(ex, "Failed to parse alert data log frame.");
            }

            return trend;
        }
    }
}
