using System;
using Solmera.Dalnoren.Framework;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// The header of the device's logs: 65k command 1200 asks for it, and it is read at 0x1C20 (where
    /// <see cref="SimpleAlertLogFrame"/> reads its records): for the short term, long term and alert log the record count,
    /// the first and last record id and the first and last MCU timestamp (uint32 each).
    /// </summary>
    internal class LogHeaderFrame
    {
        private const uint LogHeaderCommand = 1200;
        private const uint LogHeaderAddress = 0x1C20;
        /// <summary>
        /// 3 logs × 5 fields × 4 bytes = 60 bytes.
        /// </summary>
        private const int LogHeaderLength = 3 * 5 * sizeof(UInt32);

        /// <summary>
        /// Reads the header of the device's logs.
        /// </summary>
        /// <param name="uipTools">The tools whose device is read.</param>
        /// <returns>The short term, long term and alert log headers, or null if the device did not give them.</returns>
        public LogHeaderInfo[] Read(UipTools uipTools)
        {
            var device = (ISolmeraFieldDevice)uipTools.Device;
            // The read must follow this command. After command 1202 the same address holds alert
            // records instead.
            Solmera65kCommandResult response = device.Send65kCommand(LogHeaderCommand, 0, 0, QueuePriority.Low);
            if (response.Status != Solmera65kCommandStatus.Success)
            {
                Logger.Trace(TraceLevel.Error, "Failed to send 65k cmd 1200 to request the log header.");
                return null;
            }

            byte[] data = device.ReadRawDeviceData(LogHeaderAddress, LogHeaderLength, RegisterType.Holding, QueuePriority.Low);
            if (data == null || data.Length != LogHeaderLength)
            {
                return null;
            }

            // Entries are short term, long term, then alert log.
            var logs = new LogHeaderInfo[3];
            for (int i = 0; i < logs.Length; ++i)
            {
                // Each log takes 20 bytes, so the short, long and alert logs start at 0, 20 and
                // 40.
                int dataIndex = i * 5 * sizeof(UInt32);
                logs[i] = new LogHeaderInfo
                {
                    RecordCount = BitConverter.ToUInt32(data, dataIndex),
                    FirstRecordId = BitConverter.ToUInt32(data, dataIndex + 4),
                    LastRecordId = BitConverter.ToUInt32(data, dataIndex + 8),
                    FirstMcuTimestamp = BitConverter.ToUInt32(data, dataIndex + 12),
                    LastMcuTimestamp = BitConverter.ToUInt32(data, dataIndex + 16),
                };
            }

            return logs;
        }
    }
}
