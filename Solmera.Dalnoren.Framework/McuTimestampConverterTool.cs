using System;

namespace Solmera.Dalnoren.Framework
{
    public class McuTimestampConverterTool : UipToolBase
    {
        /// <summary>
        /// DateTime.MaxValue marks an origin that SetOrigin has not set yet.
        /// </summary>
        private DateTime originTime = DateTime.MaxValue;
        private uint mcuResolution = 200;

        /// <summary>
        /// Default constructor sets default values
        /// </summary>
        public McuTimestampConverterTool()
        {
        }

        /// <summary>
        /// Copy constructor for deep copying <see cref="McuTimestampConverterTool"/>
        /// </summary>
        /// <param name="timeConverter"></param>
        public McuTimestampConverterTool(McuTimestampConverterTool timeConverter)
        {
            // Copies both the resolution and the origin, so the copy converts exactly like the
            // source.
            this.mcuResolution = timeConverter.mcuResolution;
            this.originTime = timeConverter.originTime;
        }

        /// <summary>
        /// This method set the origins of the time axis.
        /// 
        /// To request a real time stamp this method has to be called to initialize the 
        /// internal variable origins.
        /// </summary>
        /// <param name="mcuValue">MCU time given as well as the timestamp</param>
        /// <param name="mcuValueTimestamp">Timestamp of the MCU time given as well</param>
        /// <param name="mcuResolution">Resolution of the MCU time</param>
        public void SetOrigin(uint mcuValue, DateTime mcuValueTimestamp, uint mcuResolution)
        {
            this.mcuResolution = mcuResolution;
            // The origin is the moment the MCU counter read zero. Example: mcuValue 50 at
            // resolution 200 puts it 10000 ms before the timestamp.
            originTime = mcuValueTimestamp.AddMilliseconds(-(double)mcuValue * mcuResolution);
        }

        /// <summary>
        /// This method returns the real time into a given MCU time when the MCU converter has
        /// already initialized (<see cref="SetOrigin"/>)
        /// </summary>
        /// <param name="mcuTime">Time from MCU</param>
        /// <returns>Real time of the given McuTime</returns>
        public DateTime GetRealTime(uint mcuTime)
        {
            // Stays DateTime.MaxValue until SetOrigin has run.
            DateTime realTime = DateTime.MaxValue;
            if (originTime.Equals(DateTime.MaxValue) != true)
            {
                realTime = originTime.AddMilliseconds((double)mcuTime * mcuResolution);
            }
            return realTime;
        }

        /// <summary>
        /// Reverse transformation of <see cref="GetRealTime"/>
        /// 
        /// This is used for e.g. hint settings when a user interaction to a date occurs.
        /// 
        /// The MCU time returns the raw value given to MCU.
        /// </summary>
        /// <param name="time">Date that is associated with an MCU time</param>
        /// <returns>MCU time for the assiciated date</returns>
        public uint GetMcuTime(DateTime time)
        {
            uint mcuTime = 0;
            // Times at or before the origin, and any time before SetOrigin, give 0.
            if (time > originTime)
            {
                // Convert.ToUInt32 rounds to the nearest count and throws OverflowException above
                // uint.MaxValue.
                mcuTime = Convert.ToUInt32(
                    (time - originTime).TotalMilliseconds / mcuResolution
                    );
            }
            return mcuTime;
        }
    }
}
