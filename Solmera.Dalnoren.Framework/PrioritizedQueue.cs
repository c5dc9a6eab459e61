/*
 * Holds queued items in four FIFO queues, one per priority index, and hands them out lowest index
 * first. Enqueue puts every item of a QueueOperation into the queue named by its Priority. Dequeue
 * drops items marked as skipped until it finds one to return, so skipped items leave the queue
 * only when reached.
 */
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    public class PrioritizedQueue<T>
    {
        private const int Capacity = 4;
        private readonly Queue<QueueOperationItem<T>>[] storage;
        private readonly object queueLock;

        public PrioritizedQueue()
        {
            queueLock = new object();

            storage = new Queue<QueueOperationItem<T>>[Capacity];
            for (int i = 0; i < Capacity; i++)
            {
                storage[i] = new Queue<QueueOperationItem<T>>();
            }
        }

        public int Count
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Capacity; i++)
                {
                    count += storage[i].Count;
                }

                return count;
            }
        }

        public bool Enqueue(QueueOperation<T> operation)
        {
            lock (queueLock)
            {
                // A priority outside 0..3 rejects the whole operation, and none of its items are
                // queued.
                if ((int)operation.Priority < 0 || (int)operation.Priority >= Capacity)
                {
                    return false;
                }

                for (int i = 0; i < operation.Items.Count; i++)
                {
                    storage[((int)operation.Priority)].Enqueue(operation.Items[i]);
                }

                return true;
            }
        }

        public QueueOperationItem<T> Dequeue()
        {
            lock (queueLock)
            {
                return InternalDequeue();
            }
        }

        /// <summary>
        /// Returns null once every queue is empty. A skipped item is discarded and the search
        /// restarts at the same index, e.g. with skipped A then B at index 0, the first pass drops
        /// A and the second returns B.
        /// </summary>
        private QueueOperationItem<T> InternalDequeue(int startPriority = 0)
        {
            if (startPriority < 0 || startPriority > 3)
            {
                return null;
            }

            for (int i = startPriority; i < Capacity; i++)
            {
                if (storage[i].Count > 0)
                {
                    QueueOperationItem<T> item = storage[i].Dequeue();
                    if (!item.Skipped)
                    {
                        return item;
                    }
                    else
                    {
                        return InternalDequeue(i);
                    }
                }
            }

            return null;
        }
    }
}
