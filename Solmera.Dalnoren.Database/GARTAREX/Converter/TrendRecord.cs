/*
 * Holds one trend point, a value with its real time, together with the record ID, MCU timestamp,
 * level and tracked peaks of the data log record it was built from. TrendRecord is the base of
 * EchoCurveRecord, which adds the echo curve data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solmera.Dalnoren.Database.GARTAREX.Converter
{
    /// <summary>
    /// TrendRecord
    /// </summary>
    public class TrendRecord
    {
        /// <summary>
        /// Fields
        /// </summary>
        uint mcuTimestamp = 0;
        uint recordID = 0;
        double level = 0;
        double trendValue = double.NaN;
        DateTime trendTime = DateTime.MinValue;
        List<TrackedEchoInfo> peaks = new List<TrackedEchoInfo>();

        /// <summary>
        /// Properties
        /// </summary>
        public double TrendValue
        {
            get { return trendValue; }
            set { trendValue = value; }
        }

        public DateTime TrendTime
        {
            get { return trendTime; }
            set { trendTime = value; }
        }

        public uint McuTimestamp
        {
            get { return mcuTimestamp; }
            set { mcuTimestamp = value; }
        }

        public uint RecordID
        {
            get { return recordID; }
            set { recordID = value; }
        }

        public double Level
        {
            get { return level; }
            set { level = value; }
        }

        public List<TrackedEchoInfo> Peaks
        {
            get { return peaks; }
            set { peaks = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrendRecord(double trendValue, DateTime trendTime, DataLogRecord record)
        {
            this.trendValue = trendValue;
            this.trendTime = trendTime;

            // With a null record, ID, timestamp and level stay 0, and Peaks keeps the empty list
            // created with the field.
            if (record != null)
            {
                this.RecordID = record.RecordID;
                this.mcuTimestamp = record.McuTimeStamp;
                this.Level = record.Level;
                this.Peaks = record.TrackedEcho;
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        public String ToString()
        {
            // The time uses the general date pattern and the value three decimals, so 1.23456 with
            // RecordID 7 ends in ":1.235<7> ". This method has no override keyword, so it is only
            // used through a TrendRecord-typed reference.
            return String.Format("({0:G}):{1:0.000}<{2}> ", TrendTime, TrendValue, RecordID);
        }
    }
}
