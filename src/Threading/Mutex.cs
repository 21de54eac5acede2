/*
 * A Semaphore that starts with one permit unless given a count.
 */
namespace ValvoVel.Threading
{
    class Mutex : Semaphore
    {
        public Mutex() : base(1) { }

        public Mutex(int count) : base(count) { }
    }
}
