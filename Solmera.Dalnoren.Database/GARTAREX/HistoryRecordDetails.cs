/*
 * Adds internal temperature and two user source and value pairs to the shared record details.
 * Alert and data log details derive from this class, while live details derive from RecordDetails
 * directly.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public abstract class HistoryRecordDetails : RecordDetails
    {
        public HistoryRecordDetails() : base()
        {
            this.InternalTemperature = 0;
            this.UserSource1 = 0;
            this.UserValue1 = 0;
            this.UserSource2 = 0;
            this.UserValue2 = 0;
        }

        public HistoryRecordDetails(HistoryRecordDetails details) : base(details)
        {
            // The base copy runs first and also copies the peaks; these five values follow.
            this.InternalTemperature = details.InternalTemperature;
            this.UserSource1 = details.UserSource1;
            this.UserValue1 = details.UserValue1;
            this.UserSource2 = details.UserSource2;
            this.UserValue2 = details.UserValue2;
        }

        public Double InternalTemperature { get; set; }
        public Int64 UserSource1 { get; set; }
        public Int64 UserSource2 { get; set; }
        public Int64 UserValue1 { get; set; }
        public Int64 UserValue2 { get; set; }
    }
}
