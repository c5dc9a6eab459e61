using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Solmera.Dalnoren.Framework
{
    /// <summary>
    /// Represents subscription object.
    /// Contains list of subscribed to monitored items.
    /// Provides subscription logic by calling process changes method on all subscribed agents.
    /// </summary>
    public class SubscriptionManager : IDisposable
    {
        private readonly Dictionary<SubscriptionId, Subscription> subscriptions;
        private readonly IFieldDevice device;
        private readonly QueuePriority priority;
        private readonly BackgroundWorker subscriptionDispatcher;
        /// <summary>
        /// Set while no polling round is running and reset during a round. It starts set so that
        /// UnsubscribeAll does not block before the worker has ever run.
        /// </summary>
        private readonly ManualResetEvent subscriptionDispatcherInactiveFlag;
        private readonly object subscriptionLock;

        private bool isActive;
        private bool disposed;
        private bool disposing;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionManager"/> class.
        /// </summary>
        /// <param name="device">Device object.</param>
        /// <param name="priority">Parameters reading priority.</param>
        public SubscriptionManager(IFieldDevice device, QueuePriority priority = QueuePriority.Background)
        {
            this.device = device ?? throw new ArgumentNullException("device", "Device reference should not be null.");
            this.subscriptionLock = new object();
            this.priority = priority;
            this.subscriptions = new Dictionary<SubscriptionId, Subscription>();

            // register worker to perform dynamic changes
            this.subscriptionDispatcher = new BackgroundWorker();
            this.subscriptionDispatcher.DoWork += this.OnSubscriptionDispatcher;
            this.subscriptionDispatcher.RunWorkerCompleted += this.OnSubscriptionDispatcherCompleted;
            this.subscriptionDispatcherInactiveFlag = new ManualResetEvent(true);
        }

        /// <summary>
        /// Unsubscribes all subscriptions.
        /// </summary>
        public void UnsubscribeAll()
        {
            // Stop monitoring.
            this.isActive = false;
            // Waits for the current round to finish, so no read is built from subscriptions that
            // are being removed. The round takes subscriptionLock, so a call made while holding
            // that lock, or from the worker itself, never returns.
            this.subscriptionDispatcherInactiveFlag.WaitOne();

            lock (this.subscriptionLock)
            {
                foreach (var subscription in new List<KeyValuePair<SubscriptionId, Subscription>>(this.subscriptions))
                {
                    if (this.subscriptions.ContainsKey(subscription.Key))
                    {
                        this.subscriptions.Remove(subscription.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Creates subscription with given list of parameters.
        /// </summary>
        /// <param name="items">List of monitored parameters to subscribe.</param>
        /// <param name="updateRate">Subscription polling rate.</param>
        /// <param name="mode">Subscription mode - polling or exception.</param>
        /// <param name="callback">Callback to pass on subscription change event.</param>
        /// <returns>Unique subscription identifier for operations.</returns>
        public SubscriptionId CreateSubscription(List<string> items, int updateRate, SubscriptionMode mode, DataChangeCallback callback)
        {
            lock (this.subscriptionLock)
            {
                SubscriptionId id = null;
                // During or after Dispose no subscription is made, and the returned id is null.
                if (!this.disposed && !this.disposing)
                {
                    var subscription = new Subscription(items, updateRate, mode, callback);
                    this.subscriptions.Add(subscription.Id, subscription);
                    id = subscription.Id;

                    // isActive is false for the first subscription and after UnsubscribeAll or a
                    // failed round. If the worker is still finishing (IsBusy),
                    // OnSubscriptionDispatcherCompleted starts it again.
                    if (!this.isActive)
                    {
                        this.isActive = true;

                        // Trigger work to start
                        if (!this.subscriptionDispatcher.IsBusy)
                        {
                            this.subscriptionDispatcher.RunWorkerAsync();
                        }
                    }
                }

                return id;
            }
        }

        /// <summary>
        /// Deletes subscription by id.
        /// </summary>
        /// <param name="id">Unique subscription identifier.</param>
        public void DeleteSubscription(SubscriptionId id)
        {
            lock (this.subscriptionLock)
            {
                // An unknown id is ignored. Removing the last subscription leaves the worker
                // running, and it idles every 100 ms.
                if (this.subscriptions.ContainsKey(id))
                {
                    this.subscriptions.Remove(id);
                }
            }
        }

        /// <summary>
        /// Adds parameter to subscris to.
        /// </summary>
        /// <param name="id">Unique subscription identifier.</param>
        /// <param name="item">Monitored item.</param>
        /// <returns>Returns 'true' if item has been added.</returns>
        public bool Subscribe(SubscriptionId id, string item)
        {
            lock (this.subscriptionLock)
            {
                Subscription subscription;
                if (this.subscriptions.TryGetValue(id, out subscription) && !string.IsNullOrEmpty(item))
                {
                    return subscription.Subscribe(item);
                }

                return false;
            }
        }

        /// <summary>
        /// Removes monitored item from subscription.
        /// </summary>
        /// <param name="id">Unique subscription identifier.</param>
        /// <param name="item">Monitored item.</param>
        /// <returns>Reurns 'true' if monitored item has been removed from subscription.</returns>
        public bool Unsubscribe(SubscriptionId id, string item)
        {
            lock (this.subscriptionLock)
            {
                Subscription subscription;
                if (this.subscriptions.TryGetValue(id, out subscription) && !string.IsNullOrEmpty(item))
                {
                    return subscription.Unsubscribe(item);
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the subscription.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="subscription">The subscription.</param>
        /// <returns>Returns 'true' if subscription is found.</returns>
        public bool TryGetSubscription(SubscriptionId id, out Subscription subscription)
        {
            lock (this.subscriptionLock)
            {
                return this.subscriptions.TryGetValue(id, out subscription);
            }
        }

        /// <summary>
        /// Processes the data changes for all subscriptions changes.
        /// </summary>
        /// <param name="changes">List of data changes to process.</param>
        public void ProcessDataChanges(List<DataChangeNotification> changes)
        {
            lock (this.subscriptionLock)
            {
                if (this.subscriptions.Count > 0)
                {
                    // Each subscription gets its own filtered list, handed to the thread pool so
                    // that a slow callback does not hold subscriptionLock. Callbacks for different
                    // subscriptions run in no set order, and one may run after its subscription
                    // was deleted. A null changes throws once any subscription exists.
                    foreach (var subscription in this.subscriptions.Values)
                    {
                        if (subscription.IsEnabled && subscription.Callback != null)
                        {
                            List<DataChangeNotification> changesToPublish = new List<DataChangeNotification>();
                            foreach (var change in changes)
                            {
                                if (subscription.MonitoredItems.Contains(change.Name))
                                {
                                    changesToPublish.Add(change);
                                }
                            }

                            if (changesToPublish.Count > 0)
                            {
                                // A foreach variable is fresh for each iteration, so each queued
                                // callback gets its own subscription.
                                System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                                {
                                    subscription.Callback(subscription.Id, changesToPublish);
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Consolidates any external references to the instance of this type. 
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Consolidates any external references to the instance of this type.
        /// </summary>
        /// <param name="disposing">Flag that indicates if object is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The flag makes CreateSubscription refuse while teardown runs. UnsubscribeAll
                // must come before the event is disposed, because it waits on that event.
                this.disposing = true;
                this.UnsubscribeAll();
                this.subscriptionDispatcher.Dispose();
                this.subscriptionDispatcherInactiveFlag.Dispose();
                this.disposing = false;
            }

            this.disposed = true;
        }

        /// <summary>
        /// Starts the worker again if monitoring was activated while it was finishing.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void OnSubscriptionDispatcherCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            lock (this.subscriptionLock)
            {
                // Covers a CreateSubscription that found the worker still busy after its loop had
                // ended: isActive is true again, so the worker is restarted here.
                if (this.isActive && !this.subscriptionDispatcher.IsBusy)
                {
                    this.subscriptionDispatcher.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Represents entry point for the subcscription object publisher that executes within another thread.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void OnSubscriptionDispatcher(object sender, DoWorkEventArgs args)
        {
            while (this.isActive)
            {
                this.subscriptionDispatcherInactiveFlag.Reset();
                try
                {
                    var parametersToRead = new List<string>();
                    lock (this.subscriptionLock)
                    {
                        if (this.subscriptions.Count > 0)
                        {
                            // One clock reading per round is compared with the parameters'
                            // timestamps, so those must be local time too. Example: UpdateRate
                            // 1000 and a value read 1200 ms ago give 1200 > 1000, so the value is
                            // read. Only Poll subscriptions are read here; others get data only
                            // through ProcessDataChanges.
                            DateTime current = DateTime.Now;
                            foreach (var subscription in this.subscriptions.Values)
                            {
                                // only poll mode is handled here.
                                if (subscription.Mode == SubscriptionMode.Poll && subscription.IsEnabled)
                                {
                                    foreach(var name in subscription.MonitoredItems)
                                    {
                                        if (name != null)
                                        {
                                            var parameter = this.device.GetParameter(name);
                                            // The round relies on GetParameter returning a
                                            // parameter with a Value for every monitored name. A
                                            // name found in two poll subscriptions is added twice.
                                            if (((current - parameter.Value.Timestamp).TotalMilliseconds > subscription.UpdateRate) &&
                                                parameter.Value.ReadStatus.CheckReadNecessity((int)this.priority))
                                            {
                                                parametersToRead.Add(name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Reads are requested after the lock is released, so the device call does not
                    // block subscription changes. Each round then sleeps 100 ms, so an UpdateRate
                    // below about 100 ms is polled at most once per round.
                    if (parametersToRead.Count > 0)
                    {
                        // update only those values that are not up to date.
                        this.device.BeginReadParameters(parametersToRead, priority, null, null);
                    }

                    // sleep to release more time for data processors.
                    Thread.Sleep(100);
                }
                catch
                {
                    // A failure stops polling. The rethrown exception ends the worker, and
                    // BackgroundWorker passes it to RunWorkerCompleted, which does not restart
                    // because isActive is false. Only a later CreateSubscription restarts polling.
                    lock (this.subscriptionLock)
                    {
                        this.isActive = false;
                    }

                    throw;
                }
                finally
                {
                    // Set even on failure, so UnsubscribeAll and Dispose never wait on a round
                    // that has ended.
                    this.subscriptionDispatcherInactiveFlag.Set();
                }
            }
        }
    }
}
