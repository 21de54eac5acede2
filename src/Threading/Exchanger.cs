using System.Threading;

namespace ValvoVel.Threading
{
    /// <summary>
    /// Two threads meet and swap values. The first stores its value and waits, and the second takes
    /// that value and leaves its own behind.
    /// </summary>
    class Exchanger<T>
    {
        Semaphore _entry = new Semaphore(1);
        Semaphore _partnerArrived = new Semaphore(0);

        T _dataHolder = default(T);
        bool _isFirst = true;

        public void Exchange(ref T value)
        {
            _entry.Acquire();
            lock (this)
            {
                if (_isFirst)
                {
                    _isFirst = false;
                    _dataHolder = value;
                    // Lets the partner thread in while this one waits on _partnerArrived.
                    _entry.Release();
                }
                else
                {
                    _isFirst = true;
                    T tmp = value;
                    value = _dataHolder;
                    _dataHolder = tmp;
                    _partnerArrived.Release();
                    return;
                }
            }

            _partnerArrived.Acquire();
            lock (this)
            {
                value = _dataHolder;
                _dataHolder = default(T);
                // _entry is freed only once the swap is done, so a third caller cannot interfere
                // with a pair in progress.
                _entry.Release();
            }
        }
    }
}
