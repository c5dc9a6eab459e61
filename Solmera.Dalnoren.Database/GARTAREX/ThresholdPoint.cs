using System;


namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// Threshold curve point defined by distance and amplitude.
    /// </summary>
    public class ThresholdPoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdPoint"/> class.
        /// </summary>
        public ThresholdPoint()
        {
            this.Distance = 0;
            this.Amplitude = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdPoint"/> class.
        /// </summary>
        /// <param name="point">The object to be copied as new instance.</param>
        public ThresholdPoint(ThresholdPoint point)
        {
            // The point id is copied, but ThresholdContextId is not and stays 0 in the copy.
            this.ThresholdPointId = point.ThresholdPointId;
            this.Distance = point.Distance;
            this.Amplitude = point.Amplitude;
        }

        /// <summary>
        ///  Gets or sets a threshold point id.
        /// </summary>
        public long ThresholdPointId { get; set; }

        /// <summary>
        ///  Gets or sets distance in meters.
        /// </summary>
        public double Distance { get; set; }

        /// <summary>
        ///  Gets or sets an amplitude in %.
        /// </summary>
        public double Amplitude { get; set; }

        /// <summary>
        /// Gets or sets the threshold context id.
        /// </summary>
        public long ThresholdContextId { get; set; }

        /// <summary>
        /// Only Distance and Amplitude decide equality, and the ids are ignored. A
        /// non-ThresholdPoint argument throws InvalidCastException.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.Distance != ((ThresholdPoint)obj).Distance)
            {
                return false;
            }

            if (this.Amplitude != ((ThresholdPoint)obj).Amplitude)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // The hash uses the same two fields as Equals, so equal points hash alike.
            int hash = this.Distance.GetHashCode();

            hash ^= this.Amplitude.GetHashCode();

            return hash;
        }
    }
}
