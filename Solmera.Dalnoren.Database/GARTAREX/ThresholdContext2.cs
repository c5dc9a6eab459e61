using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    /// <summary>
    /// Threshold information extended with threshold amplitude values at two distance points.
    /// </summary>
    public class ThresholdContext2 : ThresholdContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdContext2"/> class.
        /// </summary>
        public ThresholdContext2()
        {
            this.ThresholdAtDist1 = 0;
            this.ThresholdAtDist2 = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ThresholdContext2"/> class.
        /// </summary>
        /// <param name="thresholdContext">The object to be copied as new instance.</param>
        public ThresholdContext2(ThresholdContext2 thresholdContext) : base(thresholdContext) 
        {
            // The base constructor has already copied the shared fields; only the two extra
            // amplitudes are added here.
            this.ThresholdAtDist1 = thresholdContext.ThresholdAtDist1;
            this.ThresholdAtDist2 = thresholdContext.ThresholdAtDist2;
        }

        /// <summary>
        /// Threshold amplitude value at distance at point 1.
        /// </summary>
        public double ThresholdAtDist1 { get; set; }

        /// <summary>
        /// Threshold amplitude value at distance at point 2.
        /// </summary>
        public double ThresholdAtDist2 { get; set; }

        /// <summary>
        /// The casts below assume base.Equals has already returned false for null and for objects
        /// that are not ThresholdContext2.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (!base.Equals(obj))
            {
                return false;
            }

            // Exact double comparison. NaN never equals itself, so a context holding NaN is
            // unequal even to itself.
            if (ThresholdAtDist1 != ((ThresholdContext2)obj).ThresholdAtDist1)
            {
                return false;
            }

            if (ThresholdAtDist2 != ((ThresholdContext2)obj).ThresholdAtDist2)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = base.GetHashCode();

            // XOR onto the base hash keeps equal objects on equal hashes, as long as
            // base.GetHashCode agrees with base.Equals.
            hash ^= ThresholdAtDist1.GetHashCode();
            hash ^= ThresholdAtDist2.GetHashCode();

            return hash;
        }
    }
}
