using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// HART log data changed event args.
    /// </summary>
    public class HartLogItemEventArgs : EventArgs
    {
        /// <summary>
        /// HartLogItemEventArgs constructor.
        /// </summary>
        /// <param name="hartLogItem">Represents a specific Log item.</param>
        public HartLogItemEventArgs(HartLogItem hartLogItem)
        {
            // The item is stored as given, with no null check.
            HartLogItem = hartLogItem;
        }

        /// <summary>
        /// Property HartLogItem - returns a log item.
        /// </summary>
        public HartLogItem HartLogItem { get; }
    }
}
