using System.Threading;

namespace ValvoVel.Threading
{
    /// <summary>
    /// Barrier for groups of three threads: none leaves CountMe until three have arrived, and no
    /// new group enters until all three have left.
    /// </summary>
    class Rendezvous
    {
        int _count = 0;
        Semaphore _m1 = new Semaphore(3);
        Semaphore _m2 = new Semaphore(0);

        const int _needed = 3;

        public void CountMe()
        {
            _m1.Acquire();
            lock (this)
            {
                _count++;
                if (_count == 3)
                {
                    for (int i = 0; i < 3; i++)
                        _m2.Release();
                }
            }
            // The third arrival releases _m2 three times, once for each waiting thread.
            _m2.Acquire();
            lock (this)
            {
                _count--;
                // The last thread out reopens the three entry slots for the next group.
                if (_count == 0)
                {
                    for (int i = 0; i < 3; i++)
                        _m1.Release();
                }
            }
        }
    }
}
