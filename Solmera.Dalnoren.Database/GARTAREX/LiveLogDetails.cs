/*
 * Holds the details of a live echo record: signal id and length, the bin-to-distance and zero
 * distance values, scaling factor and offset, and the raw signal bytes. These sit on top of the
 * shared level, alert summary and peaks.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class LiveLogDetails : RecordDetails
    {
        public LiveLogDetails() : base()
        {
            this.SignalID = 0;
            this.SignalLength = 0;
            this.BinToDist = 0;
            this.ZeroDist = 0;
            this.ScalingFactor = 0;
            this.ScalingOffset = 0;
        }

        public LiveLogDetails(LiveLogDetails details) : base(details)
        {
            this.SignalID = details.SignalID;
            this.SignalLength = details.SignalLength;
            this.BinToDist = details.BinToDist;
            this.ZeroDist = details.ZeroDist;
            this.ScalingFactor = details.ScalingFactor;
            this.ScalingOffset = details.ScalingOffset;
            // The signal array is shared, not cloned, so changing a byte through the copy also
            // changes the source.
            this.SignalData = details.SignalData;
        }

        public Int32 SignalID { get; set; }
        public Int32 SignalLength { get; set; }
        public Double BinToDist { get; set; }
        public Double ZeroDist { get; set; }
        public Double ScalingFactor { get; set; }
        public Double ScalingOffset { get; set; }
        public byte[] SignalData { get; set; }
    }
}
