/*
 * Counts pending reads per priority level in a byte array, one counter per level, guarded by one
 * lock. Callers raise and lower a level's counter around a read, and CheckReadNecessity says
 * whether a read at a level is needed by checking that level and every lower-numbered one.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class ParameterReadStatus
    {
        /// <summary>
        /// Each counter saturates, stopping at 255 when raised and at 0 when lowered.
        /// </summary>
        private readonly byte[] readCounters;
        private readonly object readCounterLock;

        public ParameterReadStatus()
            : this(4)
        {
        }

        public ParameterReadStatus(int capacity)
        {
            if (capacity < 1)
            {
                throw new ArgumentOutOfRangeException("Capacity value shall be greater than '0'");
            }

            Capacity = capacity;
            readCounterLock = new object();
            readCounters = new byte[Capacity];
        }

        public int Capacity { get; }

        public bool CheckReadNecessity(int priority)
        {
            ValidatePriority(priority);
            int currentPriority = priority;

            lock (readCounterLock)
            {
                // Scans from priority down to 0: with counters 0, 2, 0, 0, a check at 3 finds 2 at
                // index 1 and returns false, while a check at 0 returns true.
                while (currentPriority >= 0)
                {
                    if (readCounters[currentPriority] > 0)
                    {
                        return false;
                    }
                    currentPriority--;
                }
            }

            return true;
        }

        public void IncreaseReadCounter(int priority)
        {
            ValidatePriority(priority);

            lock (readCounterLock)
            {
                if (readCounters[priority] < 255)
                {
                    readCounters[priority]++;
                }
            }
        }

        public void DecreaseReadCounter(int priority)
        {
            ValidatePriority(priority);

            lock (readCounterLock)
            {
                if (readCounters[priority] > 0)
                {
                    readCounters[priority]--;
                }
            }
        }

        /// <summary>
        /// Lists the counters in index order, e.g. "0, 2, 0, 0".
        /// </summary>
        public override string ToString()
        {
            String str = String.Empty;
            for (int i = 0; i < readCounters.Length; i++)
            {
                if (i != readCounters.Length - 1)
                {
                    str += readCounters[i] + ", ";
                }
                else
                {
                    str += readCounters[i];
                }
            }

            return str;
        }

        /// <summary>
        /// Valid priorities are 0 to Capacity - 1; others throw before any counter is touched.
        /// </summary>
        private void ValidatePriority(int priority)
        {
            if (priority >= Capacity || priority < 0)
            {
                throw new ArgumentOutOfRangeException(String.Format("Priority value shall be within range '0'..'{0}'", (Capacity - 1)), "priority");
            }
        }
    }
}
