/*
 * Bundles the parameters of one data log read: cursor position, read direction, a record id, and a
 * start and end MCU time. The constructor stores them unchanged, and the private setters keep them
 * fixed afterwards.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    internal class DataLogReadRequestInfo
    {
        public DataLogReadRequestInfo(DataLogCursorPosition cursorPosition, DataLogReadDirection readDirection, Int64 recordId, Int64 startMcuTime, Int64 endMcuTime)
        {
            this.CursorPosition = cursorPosition;
            this.ReadDirection = readDirection;
            this.RecordId = recordId;
            this.StartMcuTime = startMcuTime;
            this.EndMcuTime = endMcuTime;
        }

        public DataLogCursorPosition CursorPosition { get; private set; }
        public DataLogReadDirection ReadDirection { get; private set; }
        public Int64 RecordId { get; private set; }
        public Int64 StartMcuTime { get; private set; }
        public Int64 EndMcuTime { get; private set; }
    }
}
