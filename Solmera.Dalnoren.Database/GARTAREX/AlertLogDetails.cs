/*
 * Holds the alert fields of an alert log record on top of the shared history fields: which way the
 * alert changed, its bit number, the detailed and info words, and the signal strength. The copy
 * constructor copies these after the base copy has run.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class AlertLogDetails : HistoryRecordDetails
    {
        public AlertLogDetails() : base()
        {
            // A new record starts as Cleared, with every number at zero, until a parser fills it.
            this.AlertChangeDirection = AlertChangeDirection.Cleared;
            this.AlertBitNumber = 0;
            this.AlertDetailedInfo = 0;
            this.InfoSummary = 0;
            this.SignalStrength = 0;
        }

        public AlertLogDetails(AlertLogDetails details) : base(details)
        {
            this.AlertChangeDirection = details.AlertChangeDirection;
            this.AlertBitNumber = details.AlertBitNumber;
            this.AlertDetailedInfo = details.AlertDetailedInfo;
            this.InfoSummary = details.InfoSummary;
            this.SignalStrength = details.SignalStrength;
        }

        public AlertChangeDirection AlertChangeDirection { get; set;  }
        public Int64 AlertBitNumber { get; set; }
        public Int64 AlertDetailedInfo { get; set; }
        public Int64 InfoSummary { get; set; }
        public Double SignalStrength { get; set; }
    }
}
