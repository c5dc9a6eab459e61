using System;


namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// Trend value and links to the context, what was used while this value was created.
    /// </summary>
    public class Trend
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Trend"/> class.
        /// </summary>
        public Trend()
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="Trend"/> class.
        /// </summary>
        /// <param name="trend">The object to be copied as new instance.</param>
        public Trend(Trend trend)
        {
            this.TrendId = trend.TrendId;
            this.RecordType = trend.RecordType;
            this.RecordId = trend.RecordId;
            this.Value = trend.Value;
            this.McuTimestamp = trend.McuTimestamp;

            // Switches on the RecordType just copied. A Details object whose type does not match
            // RecordType throws InvalidCastException, and other record types leave Details null.
            switch (RecordType)
            {
                case RecordType.Live: this.Details = new LiveLogDetails((LiveLogDetails)trend.Details); break;
                case RecordType.Long: this.Details = new LongLogDetails((LongLogDetails)trend.Details); break;
                case RecordType.Short: this.Details = new ShortLogDetails((ShortLogDetails)trend.Details); break;
                case RecordType.Alert: this.Details = new AlertLogDetails((AlertLogDetails)trend.Details); break;
                default: Details = null; break;
            }

            // Each context is copied into a new instance, so the copy shares no context objects
            // with the source trend.
            TimeContextInfo = new TimeContext(trend.TimeContextInfo);
            LevelContextInfo = new LevelContext(trend.LevelContextInfo);
            // ThresholdContext2 is tested first. Otherwise it would be copied as a plain
            // ThresholdContext and lose its two threshold amplitudes. A null context falls to the
            // default case.
            switch (trend.ThresholdContextInfo)
            {
                case ThresholdContext2 tc2:
                    ThresholdContextInfo = new ThresholdContext2(tc2);
                    break;
                default:
                    ThresholdContextInfo = new ThresholdContext(trend.ThresholdContextInfo);
                    break;
            }

            FalseEchoContextInfo = new FalseEchoContext(trend.FalseEchoContextInfo);
        }
        /// <summary>
        /// Gets or sets the trend id, assigned by sqlite database.
        /// </summary>
        public long TrendId { get; set; }

        /// <summary>
        /// Gets or sets the record type.
        /// </summary>
        public RecordType RecordType { get; set; }

        /// <summary>
        /// Gets or sets the record id, refering to record in data file.
        /// </summary>
        public Int64 RecordId { get; set; }

        /// <summary>
        /// Gets or sets the trend value in percents.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Gets or sets the mcu timestamp.
        /// </summary>
        public Int64 McuTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the trend details.
        /// </summary>
        public virtual RecordDetails Details { get; set; }

        /// <summary>
        /// Gets or sets the time information.
        /// </summary>
        public virtual TimeContext TimeContextInfo { get; set; }

        /// <summary>
        /// Gets or sets the level information.
        /// </summary>
        public virtual LevelContext LevelContextInfo { get; set; }

        /// <summary>
        /// Gets or sets the threshold information.
        /// </summary>
        public virtual ThresholdContext ThresholdContextInfo { get; set; }

        /// <summary>
        /// Gets or sets the falseEcho filter information.
        /// </summary>
        public virtual FalseEchoContext FalseEchoContextInfo { get; set; }

        /// <summary>
        /// Update trend value acording the details
        /// </summary>
        public void CalculateValue()
        {
            LevelContext currentLevelCtx = LevelContextInfo;
            // Equal upper and lower range values would divide by zero, so that case yields 0.
            if ((currentLevelCtx != null)&&(this.Details!=null)&&(LevelContextInfo.LevelUpperRangeValue != LevelContextInfo.LevelLowerRangeValue))
            {
                 // Level as a percentage of the range: with lower 0, upper 4 and level 1 the value
                 // is 25. Levels outside the range give values below 0 or above 100, since nothing
                 // clamps them.
                 this.Value = 100 * (this.Details.Level - LevelContextInfo.LevelLowerRangeValue) / (LevelContextInfo.LevelUpperRangeValue - LevelContextInfo.LevelLowerRangeValue);
            }
            else
            {
                // A missing level context or missing details also gives 0.
                this.Value = 0;
            }
           
        }
        
        
        
    }
    
}
