using System.Threading;

namespace ValvoVel.Threading
{
    /// <summary>
    /// Two threads meet and swap values. The first stores its value and waits, and the second takes
    /// that value and leaves its own behind.
    /// </summary>
    class Exchanger<T>
    {
        Semaphore _m1 = new Semaphore(1);
        Semaphore _m2 = new Semaphore(0);

        T _dataHolder = default(T);
        bool _isFirst = true;

        public void Exchange(ref T value)
        {
            _m1.Acquire();
            lock (this)
            {
                if (_isFirst)
                {
                    _isFirst = false;
                    _dataHolder = value;
                    // Lets the partner thread in while this one waits on _m2.
                    _m1.Release();
                }
                else
                {
                    _isFirst = true;
                    T tmp = value;
                    value = _dataHolder;
                    _dataHolder = tmp;
                    _m2.Release();
                    return;
                }
            }

            _m2.Acquire();
            lock (this)
            {
                value = _dataHolder;
                _dataHolder = default(T);
                // _m1 is freed only once the swap is done, so a third caller cannot interfere with
                // a pair in progress.
                _m1.Release();
            }
        }
    }
}
