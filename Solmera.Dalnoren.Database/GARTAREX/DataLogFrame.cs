/*
 * Reads a run of short-term or long-term data log records, forwards or backwards by record id, and
 * turns each 70-byte block into a Trend. Request sends command 1201 with the lowest id of the
 * range and the log number. ReadNextRecord then reads each record's block from 40020 onward,
 * deriving both its address and its expected id from recordIndex, and ParseTrendData decodes it.
 * EndOfFrame, NextRecordId, ReadNextRecord and SkipNextRecord share recordIndex, so each read or
 * skip moves the cursor by one record.
 */
using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal class DataLogFrame
    {
        public const int DataLogFrameMaxLength = 13;
        public const int DataLogRecordLength = 35;
        private const uint DataLogFrameAddress = 40020;
        private const uint DataLogFrameCommand = 1201;

        private uint startAddress;
        private uint recordCount;
        private int recordIndex;

        private int recordIndexDelta;

        private uint startRecordId;
        private uint endRecordId;

        public DataLogFrame(uint recordCount, uint startRecordId, DataLogReadDirection readDirection)
        {
            this.recordCount = recordCount;
            // Forward reading starts at the lowest id in the first slot: recordCount 3 from id 100
            // covers ids 100 to 102 at 40020, 40055 and 40090.
            if (readDirection == DataLogReadDirection.Forward)
            {
                this.startRecordId = startRecordId;
                this.endRecordId = startRecordId + recordCount - 1;
                startAddress = DataLogFrameAddress;
                recordIndexDelta = 1;
            }
            else if (readDirection == DataLogReadDirection.Backward)
            {
                // Backward reading starts at the highest id in the last slot: the same example
                // begins with id 102 at 40090 and steps down to id 100 at 40020.
                this.startRecordId = startRecordId + recordCount - 1;
                this.endRecordId = startRecordId;
                startAddress = DataLogFrameAddress + DataLogRecordLength * (this.recordCount - 1);
                recordIndexDelta = -1;
            }
            else
            {
                // Only Forward and Backward are accepted.
                throw new ArgumentException("readDirection is invalid.");
            }
            this.recordIndex = 0;
        }

        public bool EndOfFrame
        {
            get { return recordIndex < recordCount ? false : true; }
        }

        public uint NextRecordId
        {
            // Negative steps rely on unchecked uint wraparound: start 102 at index 1 gives 102 +
            // (uint)(-1), which wraps to 101.
            get { return startRecordId + (uint)(recordIndexDelta * recordIndex); }
        }

        public Trend ReadNextRecord(UipTools uipTools)
        {
            Trend nextRecord = null;
            if (!EndOfFrame)
            {
                uint recordAddress = startAddress + (uint)(recordIndexDelta * DataLogRecordLength * recordIndex);
                uint recordId = startRecordId + (uint)(recordIndexDelta * recordIndex);
                // Each record spans 35 address units and is read as 70 bytes, the exact size that
                // ParseTrendData expects.
                byte[] trendDataLog = ((ISolmeraFieldDevice)uipTools.Device).ReadRawDeviceData(recordAddress, 70, RegisterType.Holding, QueuePriority.Low);
                Trend parsedLog = ParseTrendData(trendDataLog);
                // Null from parsing, or any id other than the expected one, yields null; the index
                // still advances.
                if (parsedLog != null && parsedLog.RecordId == recordId)
                {
                    nextRecord = parsedLog;
                }
                ++recordIndex;
            }
            return nextRecord;
        }

        public void SkipNextRecord()
        {
            ++recordIndex;
        }

        /// <summary>
        /// Asks the device to put the frame's records at 40020 (65k command 1201: the frame's first record id, and
        /// the log as the record's type octet names it: 1 short term, 2 long term).
        /// </summary>
        public bool Request(UipTools uipTools, RecordType logType)
        {
            // In both directions the lowest id sits at 40020, so the device is asked for that id
            // whichever way the frame reads.
            uint firstRecordId = Math.Min(startRecordId, endRecordId);
            // Every record type other than Long asks for log 1.
            uint log = logType == RecordType.Long ? 2u : 1u;
            Solmera65kCommandResult response = ((ISolmeraFieldDevice)uipTools.Device).Send65kCommand(DataLogFrameCommand, firstRecordId, log, QueuePriority.Low);
            // A failed command is logged and reported as false.
            if (response.Status != Solmera65kCommandStatus.Success)
            {
                Logger.Trace(TraceLevel.Error, "Failed to send 65k cmd 1201 to request data log frame.");
                return false;
            }

            return true;
        }

        private Trend ParseTrendData(byte[] data)
        {
            // The layout below adds up to exactly 70 bytes, so with this length every offset read
            // stays in range.
            if (data.Length != 70)
            {
                return null;
            }
            Trend trend = new Trend();

            int dataIndex = 0;
            trend.RecordId = BitConverter.ToUInt32(data, dataIndex);
            dataIndex += sizeof(UInt32);

            byte octetA = data[dataIndex];
            ++dataIndex;

            // The type byte picks the details class, 1 for short and 2 for long; any other value
            // rejects the block.
            if (octetA == 1)
            {
                trend.RecordType = RecordType.Short;
                trend.Details = new ShortLogDetails();
            }
            else if (octetA == 2)
            {
                trend.RecordType = RecordType.Long;
                trend.Details = new LongLogDetails();
            }
            else
            {
                return null;
            }
            trend.McuTimestamp = BitConverter.ToUInt32(data, dataIndex);
            dataIndex += sizeof(UInt32);
            trend.Details.AlertSummary = BitConverter.ToUInt32(data, dataIndex);
            dataIndex += sizeof(UInt32);
            // Level is in signed hundredths: raw -50 gives -0.5.
            trend.Details.Level = BitConverter.ToInt16(data, dataIndex) / 100.0;
            dataIndex += sizeof(Int16);

            // Peaks decode as in the alert log: distance in hundredths, amplitude
            // 10^(magnitude/50), empty slots dropped, and undefined classes set to Unknown.
            for (var i = 0; i < 10; ++i)
            {
                Int16 rangeMm = BitConverter.ToInt16(data, dataIndex);
                dataIndex += sizeof(Int16);
                var mag = data[dataIndex];
                ++dataIndex;
                var type = data[dataIndex];
                ++dataIndex;
                if (rangeMm != 0 || mag != 0)
                {
                    Peak currentPeak = new Peak
                    {
                        Distance = rangeMm / 100.0,
                        Amplitude = Math.Pow(10.0, mag / 50.0),
                    };
                    if (Enum.IsDefined(typeof(PeakClassification), (PeakClassification)type))
                    {
                        currentPeak.Classification = (PeakClassification)type;
                    }
                    else
                    {
                        currentPeak.Classification = PeakClassification.Unknown;
                    }
                    trend.Details.Peaks.Add(currentPeak);
                }
            }

            ((DataLogRecordDetails)trend.Details).InternalTemperature = BitConverter.ToInt16(data, dataIndex) / 50.0;
            dataIndex += sizeof(Int16);
            ((DataLogRecordDetails)trend.Details).LoopVoltage = data[dataIndex] / 5.0;
            ++dataIndex;
            ((DataLogRecordDetails)trend.Details).UserSource1 = BitConverter.ToUInt16(data, dataIndex);
            dataIndex += sizeof(UInt16);
            ((DataLogRecordDetails)trend.Details).UserSource2 = BitConverter.ToUInt16(data, dataIndex);
            dataIndex += sizeof(UInt16);
            ((DataLogRecordDetails)trend.Details).UserValue1 = BitConverter.ToUInt32(data, dataIndex);
            dataIndex += sizeof(UInt32);
            ((DataLogRecordDetails)trend.Details).UserValue2 = BitConverter.ToUInt32(data, dataIndex);

            // The record id is not checked here; ReadNextRecord compares it.
            return trend;
        }
    }
}
