using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// The live echo curve of the device: 65k command 1203 captures it at 0x2000, where it is read: signal id and
    /// length (uint32), bin to distance, zero distance, scaling factor and offset, level (float), MCU timestamp
    /// (uint32), 10 peaks (distance, amplitude: float, classification: uint32), then the signal, one byte a bin.
    /// </summary>
    internal class LiveLogFrame
    {
        public const Int64 RecordInterval = 300;
        private const uint LiveLogCommand = 1203;
        private const uint LiveLogAddress = 0x2000;
        /// <summary>
        /// 7 four-byte fields plus the four-byte timestamp make 32 bytes, and 10 peaks of 12 bytes
        /// make 120. 32 + 120 = 152.
        /// </summary>
        private const int LiveLogHeaderLength = 152;
        private const int SignalChunkLength = 256;

        public LiveLogFrame()
        {
        }

        /// <summary>
        /// Captures and reads the live echo curve.
        /// </summary>
        /// <param name="uipTools">The tools whose device is read.</param>
        /// <param name="progressChanged">Called with the percentage of the signal read.</param>
        /// <returns>The live record (without contexts), or null if the device did not give it.</returns>
        public Trend ReadRecord(UipTools uipTools, Action<double> progressChanged)
        {
            var device = (ISolmeraFieldDevice)uipTools.Device;
            // The capture command has to come first. The header and signal are read from 0x2000
            // only after it succeeds.
            Solmera65kCommandResult response = device.Send65kCommand(LiveLogCommand, 0, 0, QueuePriority.Normal);
            if (response.Status != Solmera65kCommandStatus.Success)
            {
                Logger.Trace(TraceLevel.Error, "Failed to send 65k cmd 1203 to capture the live echo curve.");
                return null;
            }

            byte[] data = device.ReadRawDeviceData(LiveLogAddress, LiveLogHeaderLength, RegisterType.Holding, QueuePriority.Normal);
            if (data == null || data.Length != LiveLogHeaderLength)
            {
                return null;
            }

            var details = new LiveLogDetails();
            var trend = new Trend { RecordType = RecordType.Live, Details = details };
            int dataIndex = 0;
            details.SignalID = BitConverter.ToInt32(data, dataIndex);
            dataIndex += sizeof(Int32);
            details.SignalLength = BitConverter.ToInt32(data, dataIndex);
            dataIndex += sizeof(Int32);
            details.BinToDist = BitConverter.ToSingle(data, dataIndex);
            dataIndex += sizeof(Single);
            details.ZeroDist = BitConverter.ToSingle(data, dataIndex);
            dataIndex += sizeof(Single);
            details.ScalingFactor = BitConverter.ToSingle(data, dataIndex);
            dataIndex += sizeof(Single);
            details.ScalingOffset = BitConverter.ToSingle(data, dataIndex);
            dataIndex += sizeof(Single);
            details.Level = BitConverter.ToSingle(data, dataIndex);
            dataIndex += sizeof(Single);
            trend.McuTimestamp = BitConverter.ToUInt32(data, dataIndex);
            dataIndex += sizeof(UInt32);
            // The live record takes the signal id as its record id.
            trend.RecordId = details.SignalID;

            for (var i = 0; i < 10; ++i)
            {
                var range = BitConverter.ToSingle(data, dataIndex);
                dataIndex += sizeof(Single);
                var mag = BitConverter.ToSingle(data, dataIndex);
                dataIndex += sizeof(Single);
                var type = BitConverter.ToInt32(data, dataIndex);
                dataIndex += sizeof(Int32);
                // A peak slot with zero distance and zero amplitude is empty and is skipped.
                if (range != 0 || mag != 0)
                {
                    // Classification values outside PeakClassification become Unknown.
                    details.Peaks.Add(new Peak
                    {
                        Distance = range,
                        Amplitude = mag,
                        Classification = Enum.IsDefined(typeof(PeakClassification), type) ? (PeakClassification)type : PeakClassification.Unknown,
                    });
                }
            }

            // A negative signal length gives an empty signal, so no chunk is read and progress is
            // never reported.
            var signal = new byte[Math.Max(0, details.SignalLength)];
            for (int offset = 0; offset < signal.Length; offset += SignalChunkLength)
            {
                int count = Math.Min(SignalChunkLength, signal.Length - offset);
                // The address counts 16-bit registers, so the byte offset is halved. For example,
                // offset 256 reads at 0x2000 + (152 + 256) / 2 = 0x2000 + 204. The count is in
                // bytes.
                byte[] chunk = device.ReadRawDeviceData(LiveLogAddress + (uint)(LiveLogHeaderLength + offset) / 2, (uint)count, RegisterType.Holding, QueuePriority.Normal);
                // One short or missing chunk discards the whole record.
                if (chunk == null || chunk.Length != count)
                {
                    return null;
                }

                Array.Copy(chunk, 0, signal, offset, count);
                // For a length of 600, this reports 42.7, 85.3 and then 100.
                progressChanged?.Invoke(100.0 * (offset + count) / signal.Length);
            }

            details.SignalData = signal;
            return trend;
        }
    }
}
