/*
 * Exercises ValvoVel.Threading's blocking queue, counting semaphore, mutex, exchanger and
 * rendezvous. Background threads act after short sleeps while the test asserts results and join
 * timeouts. The using aliases make Semaphore and Mutex refer to the library's classes, not
 * System.Threading's.
 */
using System;
using System.Threading;
using ValvoVel.Threading;
using Xunit;
using Semaphore = ValvoVel.Threading.Semaphore;
using Mutex = ValvoVel.Threading.Mutex;

namespace ValvoVel.Tests
{
    public class ThreadingTests
    {
        static Thread Start(ThreadStart start)
        {
            // Background threads cannot keep the test process alive if a failed test leaves one
            // blocked.
            Thread thread = new Thread(start) { IsBackground = true };
            thread.Start();
            return thread;
        }

        [Fact]
        public void ConcurrentQueueWaitsForAnItem()
        {
            ConcurrentQueue<int> queue = new ConcurrentQueue<int>();
            // Dequeue on an empty queue throws at once instead of waiting.
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());

            queue.Enqueue(1);
            queue.Enqueue(2);
            Assert.Equal(2, queue.Size);
            Assert.Equal(1, queue.Dequeue());
            Assert.Equal(2, queue.TryDequeue());

            Start(() => { Thread.Sleep(100); queue.Enqueue(3); });
            // TryDequeue blocks until the item that another thread enqueues 100 ms later arrives.
            Assert.Equal(3, queue.TryDequeue());
            Start(() => { Thread.Sleep(100); queue.Enqueue(4); });
            Assert.Equal(4, queue.TryDequeue(10));
            Assert.Equal(0, queue.Size);
        }

        [Fact]
        public void SemaphoreAndMutexCountPermits()
        {
            Semaphore semaphore = new Semaphore(2);
            semaphore.Acquire();
            // Two permits are used up by Acquire and this TryAcquire, so the next attempt waits 50
            // ms and fails until Release returns one.
            Assert.True(semaphore.TryAcquire(0));
            Assert.False(semaphore.TryAcquire(50));
            semaphore.Release();
            Assert.True(semaphore.TryAcquire(0));

            Mutex mutex = new Mutex();
            mutex.Acquire();
            // The mutex is already held by this thread, so a second acquire from the same thread
            // fails. Another thread's Release then frees it.
            Assert.False(mutex.TryAcquire(50));
            Start(() => { Thread.Sleep(100); mutex.Release(); });
            Assert.True(mutex.TryAcquire(2000));
        }

        [Fact]
        public void TryAcquireWaitsItsWholeTimeWhenAnotherWaiterGivesUp()
        {
            // With no permits: a waits up to 3000 ms and b gives up after about 250 ms. The
            // release at about 600 ms must still reach a, so b's timeout must not end a's wait.
            Semaphore semaphore = new Semaphore(0);
            bool first = false, second = true;
            Thread a = Start(() => first = semaphore.TryAcquire(3000));
            Thread.Sleep(50);
            Thread b = Start(() => second = semaphore.TryAcquire(200));
            Thread.Sleep(550);
            semaphore.Release();

            Assert.True(a.Join(3000));
            b.Join();
            Assert.True(first);
            Assert.False(second);
        }

        [Fact]
        public void ExchangerSwapsTwoThreadsValues()
        {
            Exchanger<string> exchanger = new Exchanger<string>();
            string a = "A", b = "B";
            Thread ta = Start(() => exchanger.Exchange(ref a));
            Thread tb = Start(() => exchanger.Exchange(ref b));
            Assert.True(ta.Join(2000) && tb.Join(2000));
            Assert.Equal("B", a);
            Assert.Equal("A", b);
        }

        [Fact]
        public void RendezvousLetsThreadsOutInGroupsOfThree()
        {
            Rendezvous rendezvous = new Rendezvous();
            int passed = 0;
            // Each thread blocks in CountMe until three have arrived.
            ThreadStart arrive = () => { rendezvous.CountMe(); Interlocked.Increment(ref passed); };

            Thread[] threads = new Thread[6];
            for (int i = 0; i < 6; i++)
            {
                threads[i] = Start(arrive);
                Thread.Sleep(100);
                // Threads 0 and 1 wait. Thread 2 releases the first group of three. Threads 3 and
                // 4 wait, and thread 5 releases the second group, so the counts go 0, 0, 3, 3, 3,
                // 6.
                Assert.Equal(i < 2 ? 0 : i < 5 ? 3 : 6, passed);
            }
            foreach (Thread thread in threads)
                Assert.True(thread.Join(2000));
            Assert.Equal(6, passed);
        }
    }
}
