/*
 * Drives SubscriptionManager over a device that holds no parameters. Monitor-mode subscriptions
 * are fed through ProcessDataChanges, which hands each enabled subscription the notifications for
 * its own items through its callback. The callbacks are awaited through events with a time limit,
 * so they may run on another thread. Other tests change the monitored items, delete and re-create
 * subscriptions, and check that Dispose returns after a poll-mode worker failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class SubscriptionTests
    {
        // A device that holds nothing; monitor-mode subscriptions never read from it.
        private sealed class IdleDevice : IFieldDevice
        {
            public FieldDeviceInfo DeviceInformation => null;
            public IFieldDeviceOptions Options => null;
            public IParameter GetParameter(string name) => null;
            public Dictionary<string, IParameter> GetAllParameters() => new Dictionary<string, IParameter>();
            public IAsyncResult BeginReadParameters(List<string> p, QueuePriority q, AsyncCallback c, object s) => throw new NotSupportedException();
            public IAsyncResult BeginWriteParameters(List<WriteSpecifier> p, QueuePriority q, AsyncCallback c, object s) => throw new NotSupportedException();
        }

        /// <summary>
        /// Each notification carries its name plus "-value", so a test can tell which value reached
        /// a callback.
        /// </summary>
        private static List<DataChangeNotification> Changes(params string[] names) =>
            names.Select(n => new DataChangeNotification(n, n + "-value")).ToList();

        /// <summary>
        /// Subscribes one item in monitor mode; 0 is accepted for the number, while -1 is refused
        /// with ArgumentOutOfRangeException.
        /// </summary>
        private static SubscriptionId Monitor(SubscriptionManager manager, string item, DataChangeCallback callback) =>
            manager.CreateSubscription(new List<string> { item }, 0, SubscriptionMode.Monitor, callback);

        [Fact]
        public void ChangesOfMonitoredItemsReachTheCallback()
        {
            using (var manager = new SubscriptionManager(new IdleDevice()))
            using (var called = new ManualResetEvent(false))
            {
                SubscriptionId receivedId = null;
                List<DataChangeNotification> received = null;
                SubscriptionId id = manager.CreateSubscription(new List<string> { "A", "B" }, 0, SubscriptionMode.Monitor,
                    (sid, changes) => { receivedId = sid; received = changes; called.Set(); });
                manager.ProcessDataChanges(Changes("A", "C", "B"));
                Assert.True(called.WaitOne(5000));
                Assert.Equal(id, receivedId);
                // Of A, C and B, only the subscribed A and B arrive, in that order and with their
                // values unchanged; the callback also receives the id the manager returned.
                Assert.Equal(new[] { "A", "B" }, received.Select(c => c.Name));
                Assert.Equal("B-value", received[1].Value);
            }
        }

        [Fact]
        public void DisabledOrUnconcernedSubscriptionIsNotCalled()
        {
            using (var manager = new SubscriptionManager(new IdleDevice()))
            using (var called = new ManualResetEvent(false))
            {
                int wrongCalls = 0;
                // Callbacks may run off the test thread, so the wrong-call count is raised with
                // Interlocked.
                SubscriptionId disabled = Monitor(manager, "A", (s, c) => Interlocked.Increment(ref wrongCalls));
                Monitor(manager, "Z", (s, c) => Interlocked.Increment(ref wrongCalls));
                Monitor(manager, "A", (s, c) => called.Set());
                Subscription subscription;
                Assert.True(manager.TryGetSubscription(disabled, out subscription));
                // Turning IsEnabled off on the subscription found by its id keeps its callback
                // from being called.
                subscription.IsEnabled = false;
                manager.ProcessDataChanges(Changes("A"));
                Assert.True(called.WaitOne(5000));
                // Nothing signals a call that must not happen, so the test waits a little longer
                // for any stray callback before counting.
                Thread.Sleep(200);
                Assert.Equal(0, wrongCalls);
            }
        }

        [Fact]
        public void SubscribeAndUnsubscribeChangeTheMonitoredItems()
        {
            using (var manager = new SubscriptionManager(new IdleDevice()))
            {
                // A null callback is accepted.
                SubscriptionId id = Monitor(manager, "A", null);
                Assert.True(manager.Subscribe(id, "B"));
                Assert.False(manager.Subscribe(id, "B"));
                Assert.False(manager.Subscribe(id, ""));
                // Subscribe refuses, with false, an item the subscription already has, an empty
                // name, and an id the manager never issued.
                Assert.False(manager.Subscribe(new SubscriptionId(), "D"));
                Assert.True(manager.Unsubscribe(id, "A"));
                // Removing an item that is no longer there gives false.
                Assert.False(manager.Unsubscribe(id, "A"));
                Subscription subscription;
                manager.TryGetSubscription(id, out subscription);
                Assert.Equal(new[] { "B" }, subscription.MonitoredItems);
                // The items are null as well, but the negative number is what is reported.
                Assert.Throws<ArgumentOutOfRangeException>(() => manager.CreateSubscription(null, -1, SubscriptionMode.Monitor, null));
            }
        }

        [Fact]
        public void SubscriptionCanFollowTheDeletedLastOne()
        {
            using (var manager = new SubscriptionManager(new IdleDevice()))
            {
                // Deleting the only subscription must leave the manager able to create the next
                // one.
                manager.DeleteSubscription(Monitor(manager, "A", null));
                Assert.NotNull(Monitor(manager, "B", null));
            }
        }

        [Fact]
        public void DisposeReturnsAfterThePollingWorkerFailed()
        {
            var manager = new SubscriptionManager(new IdleDevice());
            // IdleDevice knows no parameter: the poll worker fails in its first round
            manager.CreateSubscription(new List<string> { "A" }, 0, SubscriptionMode.Poll, null);
            // Gives the worker time to fail before Dispose is called.
            Thread.Sleep(300);
            // Dispose runs on a background thread joined with a limit of 5 seconds, so a hang
            // fails the test instead of blocking the run or keeping the process alive.
            var disposing = new Thread(manager.Dispose) { IsBackground = true };
            disposing.Start();
            Assert.True(disposing.Join(5000));
        }

        [Fact]
        public void SubscriptionCanFollowUnsubscribeAll()
        {
            using (var manager = new SubscriptionManager(new IdleDevice()))
            {
                Monitor(manager, "A", null);
                for (int round = 0; round < 5; round++)
                {
                    // Across five rounds, each UnsubscribeAll must still leave room for a new
                    // subscription.
                    manager.UnsubscribeAll();
                    Assert.NotNull(Monitor(manager, "B", null));
                }
            }
        }
    }
}
