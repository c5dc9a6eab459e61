/*
 * Wraps a queued item and records, once, whether it completed, succeeded or was skipped, then may
 * run a callback. Skip and Complete both go through InternalComplete, which sets the state under a
 * per-item lock so that only the first call takes effect.
 */
using System;

namespace Solmera.Dalnoren.Framework
{
    public class QueueOperationItem<T>
    {
        private readonly object itemLock;
        private readonly Action validate;

        public QueueOperationItem(T innerItem, Action validate)
        {
            InnerItem = innerItem;

            this.validate = validate;
            itemLock = new object();
        }

        public T InnerItem { get; }

        public bool Completed { get; private set; }

        public bool Success { get; private set; }

        public bool Skipped { get; private set; }

        /// <summary>
        /// Skipped is set before the completed check, so skipping an already completed item still
        /// marks it skipped while its earlier Success stays.
        /// </summary>
        public void Skip(bool validate)
        {
            Skipped = true;
            InternalComplete(false, validate);
        }

        public void Complete(bool success)
        {
            InternalComplete(success, true);
        }

        public void Validate()
        {
            if (validate != null)
            {
                validate();
            }
        }

        private void InternalComplete(bool success, bool validate)
        {
            bool completedNow = false;
            lock (itemLock)
            {
                // A second Skip or Complete changes nothing and does not run the callback again.
                if (!Completed)
                {
                    Success = success;
                    Completed = true;
                    completedNow = true;
                }
            }

            // Validated outside the item lock: the operation's validation takes the operation lock, under which
            // Cancel and the timeout skip the items.
            if (completedNow && validate)
            {
                Validate();
            }
        }
    }
}
