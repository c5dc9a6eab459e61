/*
 * Represents a false echo at a distance. Equality and hash use only the distance, so points with
 * different ids but the same distance match.
 */
using System;

namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class FalseEchoPoint
    {
        public FalseEchoPoint()
        {
            this.Distance = 0;
        }

        public FalseEchoPoint(FalseEchoPoint falseEchoPoint)
        {
            this.FalseEchoPointId = falseEchoPoint.FalseEchoPointId;
            this.Distance = falseEchoPoint.Distance;
        }

        public Int64 FalseEchoPointId { get; set; }
        public Double Distance { get; set; }

        public Int64 FalseEchoContextId { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            // The comparison is exact on doubles: 1.5 and 1.5000001 differ.
            if (this.Distance != ((FalseEchoPoint)obj).Distance) return false;

            return true;
        }
        public override int GetHashCode()
        {
            return this.Distance.GetHashCode();
        }
    }
}
