/*
 * Tests for PrioritizedQueue and QueueOperation: items come out by priority and then in enqueue
 * order, an unknown priority is refused, and items of cancelled or timed-out operations are
 * skipped. They also check that an operation ends once every item is done, and that Cancel racing
 * an item's completion does not deadlock. Tests build operations with Operation and drain queues
 * with DequeueAll.
 */
using System.Collections.Generic;
using System.Threading;
using Solmera.Dalnoren.Framework;
using Xunit;

namespace Solmera.Dalnoren.Tests
{
    public class PrioritizedQueueTests
    {
        /// <summary>
        /// Passes 0 as the third argument; the timeout test passes 50 there.
        /// </summary>
        private static QueueOperation<string> Operation(QueuePriority priority, params string[] items) =>
            new QueueOperation<string>(new List<string>(items), priority, 0, null, null);

        private static List<string> DequeueAll(PrioritizedQueue<string> queue)
        {
            var items = new List<string>();
            // Stops at the first null, so draining relies on Dequeue returning null once nothing
            // is left.
            for (var item = queue.Dequeue(); item != null; item = queue.Dequeue())
            {
                items.Add(item.InnerItem);
            }
            return items;
        }

        [Fact]
        public void HigherPriorityComesFirstAndEachPriorityInOrder()
        {
            var queue = new PrioritizedQueue<string>();
            queue.Enqueue(Operation(QueuePriority.Low, "low"));
            queue.Enqueue(Operation(QueuePriority.Normal, "n1", "n2"));
            queue.Enqueue(Operation(QueuePriority.RealTime, "rt"));
            queue.Enqueue(Operation(QueuePriority.Normal, "n3"));
            // Priority 4 is refused, and Count stays 5: low, n1, n2, rt and n3. So Count counts
            // items, not the four accepted operations.
            Assert.False(queue.Enqueue(Operation((QueuePriority)4, "out")));
            Assert.Equal(5, queue.Count);
            // Normal items from two operations keep their enqueue order: n1 and n2, then n3.
            Assert.Equal(new[] { "rt", "n1", "n2", "n3", "low" }, DequeueAll(queue));
        }

        [Fact]
        public void CancelledOperationIsSkippedAndAborted()
        {
            var queue = new PrioritizedQueue<string>();
            QueueOperation<string> cancelled = Operation(QueuePriority.High, "a", "b");
            queue.Enqueue(cancelled);
            queue.Enqueue(Operation(QueuePriority.High, "c"));
            // Cancelling after enqueueing must still keep a and b out of Dequeue.
            cancelled.Cancel();
            Assert.True(cancelled.IsCompleted);
            Assert.Equal(OperationResult.Aborted, cancelled.Status.Result);
            Assert.Equal(new[] { "c" }, DequeueAll(queue));
        }

        [Theory]
        [InlineData(true, OperationResult.Completed, 100)]
        [InlineData(false, OperationResult.Aborted, 50)]
        public void OperationEndsWhenAllItemsAreDone(bool secondSucceeds, OperationResult expected, int progress)
        {
            QueueOperation<string> operation = Operation(QueuePriority.Normal, "a", "b");
            operation.Items[0].Complete(true);
            // One of two items done does not end the operation.
            Assert.False(operation.IsCompleted);
            operation.Items[1].Complete(secondSucceeds);
            Assert.True(operation.AsyncWaitHandle.WaitOne(0));
            Assert.Equal(expected, operation.Status.Result);
            // One success of two gives 50, two give 100.
            Assert.Equal(progress, operation.Status.Progress);
        }

        private sealed class LockableOperation : QueueOperation<string>
        {
            public LockableOperation() : base(new List<string> { "a", "b" }, QueuePriority.Normal, 0, null, null)
            {
            }

            /// <summary>
            /// Exposes the protected OperationLock so the canceller thread can hold it.
            /// </summary>
            public object Lock => OperationLock;
        }

        [Fact]
        public void CancelWhileAWorkerCompletesAnItemDoesNotDeadlock()
        {
            var operation = new LockableOperation();
            var worker = new Thread(() => operation.Items[0].Complete(true)) { IsBackground = true };
            var canceller = new Thread(() =>
            {
                lock (operation.Lock)
                {
                    worker.Start();
                    // Waits until the worker is in a wait state, as when Complete waits for the
                    // lock held here, so Cancel runs during that wait.
                    while ((worker.ThreadState & ThreadState.WaitSleepJoin) == 0)
                    {
                        Thread.Sleep(1);
                    }
                    operation.Cancel();
                }
            }) { IsBackground = true };
            canceller.Start();
            // The 5-second joins make a deadlock fail the test rather than hang it. Background
            // threads do not keep the process alive.
            Assert.True(canceller.Join(5000) && worker.Join(5000));
            // Cancel still gives Aborted, though the first item succeeded.
            Assert.Equal(OperationResult.Aborted, operation.Status.Result);
        }

        [Fact]
        public void TimeoutEndsTheOperationAndSkipsItsItems()
        {
            var queue = new PrioritizedQueue<string>();
            using (var operation = new QueueOperation<string>(new List<string> { "a" }, QueuePriority.Normal, 50, null, null))
            {
                queue.Enqueue(operation);
                Assert.True(operation.AsyncWaitHandle.WaitOne(5000));
                Assert.Equal(OperationResult.TimeoutElapsed, operation.Status.Result);
                // The timed-out operation's item "a" is never handed out.
                Assert.Null(queue.Dequeue());
            }
        }
    }
}
