/*
 * Holds a threshold curve: a set of threshold points plus the maximum point count, minimum
 * amplitude, near-zone amplitude and near-zone distance, with an id and an MCU timestamp. Equality
 * and hash ignore the id and the timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class ThresholdContext
    {
        public ThresholdContext()
        {
            this.Points = new HashSet<ThresholdPoint>();
            this.McuTimestamp = 0;
            // A new context allows 10 points and has every amplitude and distance at 0.
            this.MaxPointsCount = 10;
            this.MinimumAmplitude = 0;
            this.NearZoneAmplitude = 0;
            this.NearZoneDistance = 0;
        }

        public ThresholdContext(ThresholdContext thresholdContext)
        {
            this.ThresholdContextId = thresholdContext.ThresholdContextId;
            // Each point is rebuilt through ThresholdPoint's copy constructor, so the copy shares
            // no point objects; Trends is not copied.
            this.Points = new HashSet<ThresholdPoint>();
            if (thresholdContext.Points.Count > 0)
            {
                foreach (var point in thresholdContext.Points)
                {
                    ThresholdPoint pointCopy = new ThresholdPoint(point);
                    this.Points.Add(pointCopy);
                }
            }
            this.McuTimestamp = thresholdContext.McuTimestamp;
            this.MaxPointsCount = thresholdContext.MaxPointsCount;
            this.MinimumAmplitude = thresholdContext.MinimumAmplitude;
            this.NearZoneAmplitude = thresholdContext.NearZoneAmplitude;
            this.NearZoneDistance = thresholdContext.NearZoneDistance;
        }

        public Int64 ThresholdContextId { get; set; }
        public Int64 McuTimestamp { get; set; }
        public Int64 MaxPointsCount { get; set; }
        public Double MinimumAmplitude { get; set; }
        public Double NearZoneAmplitude { get; set; }
        public Double NearZoneDistance { get; set; }

        public virtual ICollection<ThresholdPoint> Points { get; set; }
        public virtual ICollection<Trend> Trends { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            // The four settings are compared first, then the point count, then the points pairwise
            // in the order each set enumerates them.
            if (this.MaxPointsCount != ((ThresholdContext)obj).MaxPointsCount) return false;
            if (this.MinimumAmplitude != ((ThresholdContext)obj).MinimumAmplitude) return false;
            if (this.NearZoneAmplitude != ((ThresholdContext)obj).NearZoneAmplitude) return false;
            if (this.NearZoneDistance != ((ThresholdContext)obj).NearZoneDistance) return false;

            if (this.Points.Count != ((ThresholdContext)obj).Points.Count) return false;

            if (this.Points.Count > 0)
            {
                List<ThresholdPoint> thp0 = this.Points.ToList();
                List<ThresholdPoint> thp1 = ((ThresholdContext)obj).Points.ToList();
                for (int i = 0; i < thp0.Count; ++i)
                {
                    if (!thp0[i].Equals(thp1[i]))
                        return false;
                }
            }
            return true;
        }
        public override int GetHashCode()
        {
            // The hash XORs the hashes of the four settings with the point count. All five take
            // part in Equals, so equal contexts get equal hashes.
            Int32 rval = this.MaxPointsCount.GetHashCode();
            rval = rval ^ this.MinimumAmplitude.GetHashCode();
            rval = rval ^ this.NearZoneAmplitude.GetHashCode();
            rval = rval ^ this.NearZoneDistance.GetHashCode();
            // Points add only their count to the hash, so two contexts with the same settings and
            // three points each hash alike even when the points differ.
            rval = rval ^ this.Points.Count.GetHashCode();
            return rval;
        }
    }
}
