using System;
using System.Collections.Generic;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Represents active subscription for monitored data.
    /// </summary>
    public class Subscription
    {
        private readonly List<string> monitoredItems;
        private readonly object subscriptionlock;

        /// <summary>
        /// Initializes a new instance of the <see cref="Subscription"/> class.
        /// </summary>
        /// <param name="items">List of monitored parameters to subscribe.</param>
        /// <param name="updateRate">Subscription polling rate.</param>
        /// <param name="mode">Subscription mode - polling or exception.</param>
        /// <param name="callback">Callback to pass on subscription change event.</param>
        public Subscription(List<string> items, int updateRate, SubscriptionMode mode, DataChangeCallback callback)
        {
            // Zero passes; only negative rates throw.
            if (updateRate < 0)
            {
                throw new ArgumentOutOfRangeException("updateRate", "Update rate sould be greater than zeto.");
            }

            // Every instance gets a fresh identifier, even when items and rate match another
            // subscription.
            Id = new SubscriptionId();
            UpdateRate = updateRate;
            IsEnabled = true;
            Mode = mode;
            Callback = callback;

            // The lock and the list must exist before the loop below, because Subscribe uses both.
            subscriptionlock = new object();
            monitoredItems = new List<string>();

            // A null or empty list gives a subscription with no items. Duplicates in the list are
            // added once, since Subscribe ignores repeats.
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    this.Subscribe(item);
                }
            }
        }

        /// <summary>
        /// Gets the unique subscription identifier.
        /// </summary>
        public SubscriptionId Id { get; }

        /// <summary>
        /// Gets the list of monitored items.
        /// </summary>
        public IList<string> MonitoredItems
        {
            get
            {
                // A copy is taken under the lock so callers can enumerate while other threads
                // change the subscription. The returned list does not show later changes.
                var items = new List<string>();
                lock(this.subscriptionlock)
                {
                    if (this.monitoredItems.Count > 0)
                    {
                        items.AddRange(this.monitoredItems);
                    }
                }

                return items.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets the update rate.
        /// </summary>
        public int UpdateRate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the mode in which subscription is operating.
        /// </summary>
        public SubscriptionMode Mode { get; set; }

        /// <summary>
        /// Gets the callback to notify agents instead of raising events.
        /// </summary>
        public DataChangeCallback Callback { get; }

        /// <summary>
        /// Adds items to subscription.
        /// </summary>
        /// <param name="item">Monitored item.</param>
        /// <returns>Returns 'true' if item has been added.</returns>
        public bool Subscribe(string item)
        {
            lock (this.subscriptionlock)
            {
                // Contains and Add run under one lock, so two concurrent calls cannot both add the
                // same item.
                if (!this.monitoredItems.Contains(item))
                {
                    this.monitoredItems.Add(item);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Removes items from subscription.
        /// </summary>
        /// <param name="item">Monitored item.</param>
        /// <returns>Returns 'true' if item has been removed.</returns>
        public bool Unsubscribe(string item)
        {
            lock (this.subscriptionlock)
            {
                // The list never holds duplicates, so a single Remove takes the item out entirely.
                if (this.monitoredItems.Contains(item))
                {
                    this.monitoredItems.Remove(item);
                    return true;
                }

                return false;
            }
        }
    }
}
