/*
 * Lets threads meet in groups of three: _entry admits three, the third arrival releases _exit once
 * per member, and the last member to leave refills _entry, so a new group forms only after the old
 * one has left.
 */
using System.Threading;

namespace ValvoVel.Threading
{
    class Rendezvous
    {
        int _count = 0;
        Semaphore _entry = new Semaphore(_needed);
        Semaphore _exit = new Semaphore(0);

        const int _needed = 3;

        public void CountMe()
        {
            _entry.Acquire();
            lock (this)
            {
                _count++;
                if (_count == _needed)
                {
                    for (int i = 0; i < _needed; i++)
                        _exit.Release();
                }
            }
            // The third arrival releases _exit three times, once for each waiting thread.
            _exit.Acquire();
            lock (this)
            {
                _count--;
                if (_count == 0)
                {
                    for (int i = 0; i < _needed; i++)
                        _entry.Release();
                }
            }
        }
    }
}
