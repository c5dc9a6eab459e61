/*
 * Plain holder for a log header's figures: record count, first and last record ids with their MCU
 * timestamps, and a synchronization percentage. All values start at zero and IsSynchronized starts
 * false. IsSynchronized changes only through the SynchronizationPercent setter.
 */
namespace Solmera.Dalnoren.Database.GARTAREX
{
    public class LogHeaderInfo
    {
        private uint synchronizationPercent;

        public LogHeaderInfo()
        {
            RecordCount = 0;
            LastRecordId = 0;
            LastMcuTimestamp = 0;
            FirstRecordId = 0;
            FirstMcuTimestamp = 0;
            IsSynchronized = false;
            synchronizationPercent = 0;
        }

        public long RecordCount
        {
            get;
            set;
        }

        public long LastRecordId
        {
            get;
            set;
        }

        public long LastMcuTimestamp
        {
            get;
            set;
        }

        public long FirstRecordId
        {
            get;
            set;
        }

        public long FirstMcuTimestamp
        {
            get;
            set;
        }

        public bool IsSynchronized
        {
            get;
            private set;
        }

        public uint SynchronizationPercent
        {
            get
            {
                return synchronizationPercent;
            }

            set
            {
                // Values above 100 are clamped, so 130 becomes 100. IsSynchronized is then true
                // only when the stored value is exactly 100, so 99 leaves it false.
                this.synchronizationPercent = (value >  100) ? 100 : value;
                IsSynchronized = (this.synchronizationPercent == 100);
            }
        }
    }
}
