/*
 * Stores a snapshot of the tank and range settings behind level records, with an id and an MCU
 * timestamp. Equality and hash use only the eleven settings, so contexts read at different times
 * with the same settings compare equal.
 */
using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class LevelContext
    {
        public LevelContext()
        {
            // Every setting starts at 0 and PvAssignment at Unknown; Trends stays null.
            this.McuTimestamp = 0;
            this.TankHeight = 0;
            this.ReferenceHeight = 0;
            this.ReferenceOffset = 0;
            this.BottomOffset = 0;
            this.UpperRangeValue = 0;
            this.LowerRangeValue = 0;
            this.LevelUpperRangeValue = 0;
            this.LevelLowerRangeValue = 0;
            this.DistanceUpperRangeValue = 0;
            this.DistanceLowerRangeValue = 0;
            this.PvAssignment = PvAssignment.Unknown;
        }

        public LevelContext(LevelContext levelContext)
        {
            // The copy takes every value, including the id and timestamp, but not Trends.
            this.LevelContextId = levelContext.LevelContextId;
            this.McuTimestamp = levelContext.McuTimestamp;
            this.TankHeight = levelContext.TankHeight;
            this.ReferenceHeight = levelContext.ReferenceHeight;
            this.ReferenceOffset = levelContext.ReferenceOffset;
            this.BottomOffset = levelContext.BottomOffset;
            this.UpperRangeValue = levelContext.UpperRangeValue;
            this.LowerRangeValue = levelContext.LowerRangeValue;
            this.LevelUpperRangeValue = levelContext.LevelUpperRangeValue;
            this.LevelLowerRangeValue = levelContext.LevelLowerRangeValue;
            this.DistanceUpperRangeValue = levelContext.DistanceUpperRangeValue;
            this.DistanceLowerRangeValue = levelContext.DistanceLowerRangeValue;
            this.PvAssignment = levelContext.PvAssignment;
        }

        public Int64 LevelContextId { get; set; }
        public Int64 McuTimestamp { get; set; }
        public Double TankHeight { get; set; }
        public Double ReferenceHeight { get; set; }
        public Double ReferenceOffset { get; set; }
        public Double BottomOffset { get; set; }
        public Double UpperRangeValue { get; set; }
        public Double LowerRangeValue { get; set; }
        public Double LevelUpperRangeValue { get; set; }
        public Double LevelLowerRangeValue { get; set; }
        public Double DistanceUpperRangeValue { get; set; }
        public Double DistanceLowerRangeValue { get; set; }
        public PvAssignment PvAssignment { get; set; }

        /// <summary>
        /// Neither constructor sets Trends.
        /// </summary>
        public virtual ICollection<Trend> Trends { get; set; }

        public override bool Equals(object obj)
        {
            // Fields are compared in turn, and the first difference returns false; LevelContextId
            // and McuTimestamp are not compared.
            if (obj == null) return false;

            // Doubles are compared exactly, so a TankHeight of 10.0 against 10.0000001 counts as a
            // difference.
            if (this.TankHeight != ((LevelContext)obj).TankHeight) return false;
            if (this.ReferenceHeight != ((LevelContext)obj).ReferenceHeight) return false;
            if (this.ReferenceOffset != ((LevelContext)obj).ReferenceOffset) return false;
            if (this.BottomOffset != ((LevelContext)obj).BottomOffset) return false;
            if (this.UpperRangeValue != ((LevelContext)obj).UpperRangeValue) return false;
            if (this.LowerRangeValue != ((LevelContext)obj).LowerRangeValue) return false;
            if (this.LevelUpperRangeValue != ((LevelContext)obj).LevelUpperRangeValue) return false;
            if (this.LevelLowerRangeValue != ((LevelContext)obj).LevelLowerRangeValue) return false;
            if (this.DistanceUpperRangeValue != ((LevelContext)obj).DistanceUpperRangeValue) return false;
            if (this.DistanceLowerRangeValue != ((LevelContext)obj).DistanceLowerRangeValue) return false;
            if (this.PvAssignment != ((LevelContext)obj).PvAssignment) return false;

            return true;
        }
        public override int GetHashCode()
        {
            // The hash XORs the hashes of the same eleven fields that Equals compares, so equal
            // contexts always get equal hashes.
            Int32 rval = this.TankHeight.GetHashCode();
            rval = rval ^ this.ReferenceHeight.GetHashCode();
            rval = rval ^ this.ReferenceOffset.GetHashCode();
            rval = rval ^ this.BottomOffset.GetHashCode();
            rval = rval ^ this.UpperRangeValue.GetHashCode();
            rval = rval ^ this.LowerRangeValue.GetHashCode();
            rval = rval ^ this.LevelUpperRangeValue.GetHashCode();
            rval = rval ^ this.LevelLowerRangeValue.GetHashCode();
            rval = rval ^ this.DistanceUpperRangeValue.GetHashCode();
            rval = rval ^ this.DistanceLowerRangeValue.GetHashCode();
            // XOR ignores order, so swapping the values of two fields keeps the same hash, while
            // Equals still tells such contexts apart.
            rval = rval ^ this.PvAssignment.GetHashCode();
            return rval;
        }
    }
}
