using System;

namespace Solmera.Dalnoren.Communication.Hart
{
    /// <summary>
    /// Class represents a log item.
    /// </summary>
    public class HartLogItem
    {
        /// <summary>
        /// Number of fields in a log entry: timestamp, frame type, master address, address, command
        /// number and data, in that order.
        /// </summary>
        private const int Length = 6;

        /// <summary>
        /// HartLogItem constructor.
        /// </summary>
        /// <param name="newItems">Log items represented by string.</param>
        public HartLogItem(string[] newItems)
        {
            // The strings are copied into a new array, so later changes to newItems do not affect
            // this item.
            if (newItems == null)
            {
                throw new ArgumentNullException("Can not create HartLogItem.");
            }

            if (newItems.Length != Length)
            {
                throw new ArgumentOutOfRangeException("Can not create HartLogItem.");
            }

            Items = new string[newItems.Length];
            for (int i = 0; i < newItems.Length; i++)
            {
                Items[i] = newItems[i];
            }
        }

        /// <summary>
        /// Gets log items array.
        /// </summary>
        public string[] Items { get; }

        /// <summary>
        /// Gets the timestamp of the event.
        /// </summary>
        public string Timestamp
        {
            get
            {
                // Each property reads a fixed position of the six-element Items array.
                return Items[0];
            }
        }

        /// <summary>
        /// Gets the frame type of the event.
        /// </summary>
        public string FrameType
        {
            get
            {
                return Items[1];
            }
        }

        /// <summary>
        /// Gets the master address of the device.
        /// </summary>
        public string MasterAddress
        {
            get
            {
                return Items[2];
            }
        }

        /// <summary>
        /// Gets the address of the device.
        /// </summary>
        public string Address
        {
            get
            {
                return Items[3];
            }
        }

        /// <summary>
        /// Gets the command number of the event.
        /// </summary>
        public string CommandNumber
        {
            get
            {
                return Items[4];
            }
        }

        /// <summary>
        /// Gets command data.
        /// </summary>
        public string Data
        {
            get
            {
                return Items[5];
            }
        }
    }
}
