using System;
using System.Collections.Generic;


namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// Time information for trend.
    /// </summary>
    public class TimeContext
    {
        #region Fields

        /// <summary>
        /// Backing field for RealTimestamp; the setter keeps it in UTC.
        /// </summary>
        DateTime realTimestamp;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeContext"/> class.
        /// </summary>
        public TimeContext()
        {
            this.McuTimestamp = 0;
            // The default real timestamp is the construction time, already in UTC.
            this.RealTimestamp = DateTime.Now.ToUniversalTime();
            this.DataLogInterval = 0;
            this.DataLogScaling = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeContext"/> class.
        /// </summary>
        /// <param name="timeContext">The object to be copied as new instance.</param>
        public TimeContext(TimeContext timeContext)
        {
            this.TimeContextId = timeContext.TimeContextId;
            this.McuTimestamp = timeContext.McuTimestamp;
            // This goes through the setter, so the copy's timestamp is UTC as well.
            this.RealTimestamp = timeContext.RealTimestamp;
            this.DataLogInterval = timeContext.DataLogInterval;
            this.DataLogScaling = timeContext.DataLogScaling;
        }
        #endregion

        /// <summary>
        /// Gets or sets the time context id assigned by sqlite database.
        /// </summary>
        public long TimeContextId { get; set; }
        
        /// <summary>
        /// Gets or sets the mcu timestamp.
        /// </summary>
        public long McuTimestamp { get; set; }

        /// <summary>
        /// Gets or sets the real timestamp.
        /// Value is stored in UTC.
        /// </summary>
        /// <remarks>
        /// DateTimeKind is checked so only UTC time is stored. If Local is provided, then it is converted to UTC.
        /// </remarks>
        public DateTime RealTimestamp {
            get
            {
                return this.realTimestamp;
            }
            set
            {

                // Local and Unspecified values both go through ToUniversalTime, which treats
                // Unspecified as local. For example, Unspecified 12:00 on a UTC+2 machine is
                // stored as 10:00 UTC.
                if (value.Kind == DateTimeKind.Utc)
                {
                    this.realTimestamp = value;
                }
                else
                {
                    this.realTimestamp = value.ToUniversalTime();
                }
            }
        }

        /// <summary>
        /// Gets or sets the logging interval (number of samples) while trend was created.
        /// </summary>
        public long DataLogInterval { get; set; }

        /// <summary>
        /// Gets or sets the logging scaling (range value count per X % full scale measurement) while trend was created.
        /// </summary>
        public long DataLogScaling { get; set; }

        /// <summary>
        /// Gets or sets the collection of trends refereing to this time context.
        /// </summary>
        public virtual ICollection<Solmera.Dalnoren.Database.GARTAREX.Trend> Trends { get; set; }

        /// <summary>
        /// Gets the real timestamp in local time.
        /// </summary>
        /// <returns>Returns the date and time converted to local time.</returns>
        public DateTime GetRealTimestampLocal()
        {
            // Uses the running machine's time zone, so the same stored value can show differently
            // elsewhere.
            return this.realTimestamp.ToLocalTime();
        }
    }
}
