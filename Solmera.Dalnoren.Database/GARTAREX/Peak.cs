/*
 * Represents one echo peak with a distance, an amplitude and a classification, plus its own id and
 * the id of its record details. New peaks start at zero and Unknown; the copy constructor copies
 * id, distance, amplitude and classification.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class Peak
    {
        public Peak()
        {
            this.Distance = 0;
            this.Amplitude = 0;
            this.Classification = PeakClassification.Unknown;
        }

        public Peak(Peak peak)
        {
            this.PeakId = peak.PeakId;
            this.Distance = peak.Distance;
            this.Amplitude = peak.Amplitude;
            this.Classification = peak.Classification;
        }

        public Int64 PeakId { get; set; }
        public Double Distance { get; set; }
        public Double Amplitude { get; set; }
        public PeakClassification Classification { get; set; }
        public Int64 RecordDetailsId { get; set; }
    }
}
