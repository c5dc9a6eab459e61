/*
 * Serves as the base of all record details, holding level, alert summary and the peak set.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public abstract class RecordDetails
    {
        public RecordDetails()
        {
            // Peaks starts as an empty set, so parsers can add to it straight away.
            this.Peaks = new HashSet<Peak>();
            this.Level = 0;
            this.AlertSummary = 0;
        }

        public RecordDetails(RecordDetails details)
        {
            this.RecordDetailsId = details.RecordDetailsId;
            this.Level = details.Level;
            this.AlertSummary = details.AlertSummary;
            // Each peak is rebuilt through Peak's copy constructor, so the copy shares no peak
            // objects with the source.
            this.Peaks = new HashSet<Peak>();

            if (details.Peaks.Count > 0)
            {
                foreach (var peak in details.Peaks)
                {
                    Peak peakCopy = new Peak(peak);
                    this.Peaks.Add(peakCopy);
                }
            }
        }

        public long RecordDetailsId { get; set; }
        public Double Level { get; set; }
        public long AlertSummary { get; set; }

        public virtual ICollection<Peak> Peaks { get; set; }
    }
}
