/*
 * Holds a set of false echo points with an id and an MCU timestamp, and defines equality on the
 * points alone, so contexts with the same points compare equal whatever their ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class FalseEchoContext
    {
        public FalseEchoContext()
        {
            this.Points = new HashSet<FalseEchoPoint>();
            this.McuTimestamp = 0;
        }

        public FalseEchoContext(FalseEchoContext falseEchoContext)
        {
            this.FalseEchoContextId = falseEchoContext.FalseEchoContextId;
            // Each point is copied one by one, so the copy shares no point objects with the
            // source; Trends is not copied.
            this.Points = new HashSet<FalseEchoPoint>();
            if (falseEchoContext.Points.Count > 0)
            {
                foreach (var point in falseEchoContext.Points)
                {
                    FalseEchoPoint pointCopy = new FalseEchoPoint(point);
                    this.Points.Add(pointCopy);
                }
            }
            this.McuTimestamp = falseEchoContext.McuTimestamp;
        }

        public Int64 FalseEchoContextId { get; set; }
        public Int64 McuTimestamp { get; set; }

        public virtual ICollection<FalseEchoPoint> Points { get; set; }

        public virtual ICollection<Trend> Trends { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (this.Points.Count != ((FalseEchoContext)obj).Points.Count) return false;

            if (this.Points.Count > 0)
            {
                // Points are compared pairwise in the order each set enumerates them, using
                // FalseEchoPoint.Equals, which looks only at distance.
                List<FalseEchoPoint> fep0 = this.Points.ToList();
                List<FalseEchoPoint> fep1 = ((FalseEchoContext)obj).Points.ToList();
                for (int i = 0; i < fep0.Count; ++i)
                {
                    if (!fep0[i].Equals(fep1[i]))
                        return false;
                }
            }
            return true;
        }
        public override int GetHashCode()
        {
            // Hashing on the point count agrees with Equals, because equal contexts always have
            // the same count: any two contexts with three points hash to 3.
            return this.Points.Count;
        }
    }
}
