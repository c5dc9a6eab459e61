// Simulated device of the stand-in FDI host, for tests and the example host (not the vendor's code).
//
// The logs and the live echo curve of a simulated Solmera device, as the history database (Solmera.Dalnoren.Database) reads
// them (DatabaseManager and its frames). They hold what a test gives them and answer four 65k commands by filling raw
// holding register areas. A raw area is read as 16-bit words, each little-endian (ReadRawDeviceData); numbers in it
// are little-endian:
// 1200 log header, at 0x1C20 (60 bytes): for the short term, long term and alert log: record count, first and last
//      record id, first and last MCU timestamp (uint32 each).
// 1201 data log frame, parameter 1 the first record id, parameter 2 the log (1 short, 2 long): the records from that id
//      on, at 40020 + 35 x i, 70 bytes each (DataLogFrame); a record the log does not hold reads 0.
// 1202 alert log record, parameter 1 the record id: the record at 0x1C20, 184 bytes (SimpleAlertLogFrame).
// 1203 live echo curve, at 0x2000: signal id, signal length (uint32), bin to distance, zero distance, scaling factor,
//      scaling offset, level (float, meters), MCU timestamp (uint32), 10 peaks (distance, amplitude: float,
//      classification: uint32), then the signal, one byte a bin (LiveLogFrame).

using System;
using System.Collections.Generic;
using System.Linq;

namespace Fdi.Host
{
    /// <summary>
    /// The short term, long term and alert logs and the live echo curve of a simulated Solmera device.
    /// </summary>
    public class SimulatedDeviceLogs
    {
        /// <summary>
        /// 65k command: write the log header.
        /// </summary>
        public const uint LogHeaderCommand = 1200;

        /// <summary>
        /// 65k command: write a data log frame.
        /// </summary>
        public const uint DataLogFrameCommand = 1201;

        /// <summary>
        /// 65k command: write an alert log record.
        /// </summary>
        public const uint AlertLogRecordCommand = 1202;

        /// <summary>
        /// 65k command: capture and write the live echo curve.
        /// </summary>
        public const uint LiveEchoCurveCommand = 1203;

        /// <summary>
        /// Holding register of the log header and the alert log record.
        /// </summary>
        public const int LogRecordAddress = 0x1C20;

        /// <summary>
        /// Holding register of the data log frame.
        /// </summary>
        public const int DataLogFrameAddress = 40020;

        /// <summary>
        /// Holding register of the live echo curve.
        /// </summary>
        public const int LiveEchoCurveAddress = 0x2000;

        private const int DataLogFrameLength = 13;
        private const int DataLogRecordLength = 70;
        private const int AlertLogRecordLength = 184;

        private readonly object syncRoot = new object();
        private readonly SortedDictionary<uint, byte[]> shortLog = new SortedDictionary<uint, byte[]>();
        private readonly SortedDictionary<uint, byte[]> longLog = new SortedDictionary<uint, byte[]>();
        private readonly SortedDictionary<uint, byte[]> alertLog = new SortedDictionary<uint, byte[]>();
        private byte[] liveEchoCurve = new byte[152];

        /// <summary>
        /// Adds a record to the short term or the long term data log.
        /// </summary>
        /// <param name="isLongLog">True for the long term log.</param>
        /// <param name="recordId">The record id.</param>
        /// <param name="mcuTimestamp">The MCU timestamp.</param>
        /// <param name="alertSummary">The alert summary.</param>
        /// <param name="level">The level in meters.</param>
        public void AddDataLogRecord(bool isLongLog, uint recordId, uint mcuTimestamp, uint alertSummary, double level)
        {
            var record = new byte[DataLogRecordLength];
            Put(record, 0, recordId);
            record[4] = (byte)(isLongLog ? 2 : 1);
            Put(record, 5, mcuTimestamp);
            Put(record, 9, alertSummary);
            BitConverter.GetBytes((short)Math.Round(level * 100)).CopyTo(record, 13);
            lock (this.syncRoot)
            {
                (isLongLog ? this.longLog : this.shortLog)[recordId] = record;
            }
        }

        /// <summary>
        /// Adds a record to the alert log.
        /// </summary>
        /// <param name="recordId">The record id.</param>
        /// <param name="mcuTimestamp">The MCU timestamp.</param>
        /// <param name="isSet">True if the alert was set, false if it was cleared.</param>
        /// <param name="alertBitNumber">The alert's bit number.</param>
        /// <param name="alertDetailedInfo">The alert's details.</param>
        /// <param name="alertSummary">The alert summary.</param>
        /// <param name="level">The level in meters.</param>
        public void AddAlertLogRecord(uint recordId, uint mcuTimestamp, bool isSet, uint alertBitNumber, uint alertDetailedInfo, uint alertSummary, float level)
        {
            var record = new byte[AlertLogRecordLength];
            Put(record, 0, mcuTimestamp);
            Put(record, 4, recordId);
            Put(record, 8, mcuTimestamp);
            Put(record, 12, isSet ? 1u : 0u);
            Put(record, 16, alertBitNumber);
            Put(record, 20, alertDetailedInfo);
            Put(record, 28, alertSummary);
            BitConverter.GetBytes(level).CopyTo(record, 36);
            lock (this.syncRoot)
            {
                this.alertLog[recordId] = record;
            }
        }

        /// <summary>
        /// Sets the live echo curve.
        /// </summary>
        /// <param name="mcuTimestamp">The MCU timestamp.</param>
        /// <param name="level">The level in meters.</param>
        /// <param name="binToDistance">The distance between two bins, in meters.</param>
        /// <param name="zeroDistance">The distance of the first bin, in meters.</param>
        /// <param name="signal">The signal, one byte a bin.</param>
        public void SetLiveEchoCurve(uint mcuTimestamp, float level, float binToDistance, float zeroDistance, byte[] signal)
        {
            var curve = new byte[152 + signal.Length];
            Put(curve, 0, 1u);
            Put(curve, 4, (uint)signal.Length);
            BitConverter.GetBytes(binToDistance).CopyTo(curve, 8);
            BitConverter.GetBytes(zeroDistance).CopyTo(curve, 12);
            BitConverter.GetBytes(1f).CopyTo(curve, 16);
            BitConverter.GetBytes(level).CopyTo(curve, 24);
            Put(curve, 28, mcuTimestamp);
            signal.CopyTo(curve, 152);
            lock (this.syncRoot)
            {
                this.liveEchoCurve = curve;
            }
        }

        /// <summary>
        /// Answers a log command: writes what it asks for into the raw area.
        /// </summary>
        /// <param name="command">The 65k command.</param>
        /// <param name="writeRaw">Writes bytes at a holding register (little-endian words).</param>
        internal void Serve(Received65kCommand command, Action<int, byte[]> writeRaw)
        {
            lock (this.syncRoot)
            {
                switch (command.Command)
                {
                    case LogHeaderCommand:
                        var header = new byte[60];
                        int offset = 0;
                        foreach (var log in new[] { this.shortLog, this.longLog, this.alertLog })
                        {
                            if (log.Count > 0)
                            {
                                Put(header, offset, (uint)log.Count);
                                Put(header, offset + 4, log.Keys.First());
                                Put(header, offset + 8, log.Keys.Last());
                                Put(header, offset + 12, McuTimestamp(log, log.Keys.First()));
                                Put(header, offset + 16, McuTimestamp(log, log.Keys.Last()));
                            }

                            offset += 20;
                        }

                        writeRaw(LogRecordAddress, header);
                        break;
                    case DataLogFrameCommand:
                        var frameLog = command.Parameter2 == 2 ? this.longLog : this.shortLog;
                        for (uint i = 0; i < DataLogFrameLength; i++)
                        {
                            byte[] record;
                            frameLog.TryGetValue(command.Parameter1 + i, out record);
                            writeRaw(DataLogFrameAddress + (int)(i * DataLogRecordLength / 2), record ?? new byte[DataLogRecordLength]);
                        }

                        break;
                    case AlertLogRecordCommand:
                        byte[] alert;
                        this.alertLog.TryGetValue(command.Parameter1, out alert);
                        writeRaw(LogRecordAddress, alert ?? new byte[AlertLogRecordLength]);
                        break;
                    case LiveEchoCurveCommand:
                        writeRaw(LiveEchoCurveAddress, this.liveEchoCurve);
                        break;
                }
            }
        }

        private static uint McuTimestamp(SortedDictionary<uint, byte[]> log, uint recordId)
        {
            byte[] record = log[recordId];
            return BitConverter.ToUInt32(record, record.Length == DataLogRecordLength ? 5 : 8);
        }

        private static void Put(byte[] data, int index, uint value)
        {
            BitConverter.GetBytes(value).CopyTo(data, index);
        }
    }
}
