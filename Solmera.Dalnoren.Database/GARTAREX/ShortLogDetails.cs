/*
 * Holds short-term data log details and adds no fields; both constructors only call the base.
 */
namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class ShortLogDetails : DataLogRecordDetails
    {
        public ShortLogDetails() : base()
        {
        }
        public ShortLogDetails(ShortLogDetails details) : base(details)
        {
        }
    }
}
