/*
 * Implements a counting semaphore on Monitor: _count holds free permits, Acquire blocks while none
 * are free, Release adds one, and TryAcquire gives up after a timeout. Each change pulses all
 * waiters, who recheck _count in a loop.
 */
using System.Threading;

namespace ValvoVel.Threading
{
    class Semaphore
    {
        int _count = 0;

        public Semaphore(int count)
        {
            _count = count;
        }

        public void Acquire()
        {
            try
            {
                lock (this)
                {
                    while (_count <= 0)
                    {
                        Monitor.Wait(this);
                    }
                    _count--;
                    Monitor.PulseAll(this);
                }
            }
            catch (ThreadInterruptedException)
            {
                // An interrupted waiter passes the pulse on to the other waiters before
                // rethrowing, so their wake-up is not lost.
                lock (this) Monitor.PulseAll(this);
                throw;
            }
        }

        public void Release()
        {
            try
            {
                lock (this)
                {
                    _count++;
                    Monitor.PulseAll(this);
                }
            }
            catch (ThreadInterruptedException)
            {
                lock (this)
                {
                    _count++;
                    Monitor.PulseAll(this);
                }
                throw;
            }
        }

        /// <summary>
        /// Waits up to timeOut ms in all; being woken early without a free permit waits again for
        /// the time that is left.
        /// </summary>
        public bool TryAcquire(int timeOut)
        {
            lock (this)
            {
                if (_count > 0)
                {
                    _count--;
                    Monitor.PulseAll(this);
                    return true;
                }
                else
                {
                    // With timeOut 500, a wake-up after 200 ms without a free permit waits again
                    // for about 300 ms, since left is recomputed from TickCount.
                    int deadline = System.Environment.TickCount + timeOut, left = timeOut;
                    while (_count <= 0 && left > 0)
                    {
                        Monitor.Wait(this, left);
                        left = deadline - System.Environment.TickCount;
                    }
                    if (_count > 0)
                    {
                        _count--;
                        Monitor.PulseAll(this);
                        return true;
                    }
                    Monitor.PulseAll(this);
                    return false;
                }
            }
        }
    }
}
