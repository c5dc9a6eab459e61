/*
 * Serves as the base for short-term and long-term data log details, adding loop voltage to the
 * history fields; new objects start at 0, and copies take the source's value.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public abstract class DataLogRecordDetails : HistoryRecordDetails
    {
        public DataLogRecordDetails() : base()
        {
            this.LoopVoltage = 0;
        }

        public DataLogRecordDetails(DataLogRecordDetails details) : base(details)
        {
            this.LoopVoltage = details.LoopVoltage;
        }

        public Double LoopVoltage { get; set; }
    }
}
