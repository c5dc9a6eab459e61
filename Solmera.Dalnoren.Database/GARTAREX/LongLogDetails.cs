/*
 * Holds long-term data log details and adds no fields; both constructors only call the base.
 */
namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class LongLogDetails : DataLogRecordDetails
    {
        public LongLogDetails() : base()
        {
        }

        public LongLogDetails(LongLogDetails details) : base(details)
        {
        }
    }
}
