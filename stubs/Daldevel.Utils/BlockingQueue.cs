// Stand-in for BlockingQueue<T> of the maker's Daldevel.Utils library, which can't be had here: a queue whose Dequeue waits for an item until the queue is stopped.
using System.Collections.Generic;
using System.Threading;

namespace Daldevel.Utils
{
    public class BlockingQueue<T>
    {
        #region Fields
        private readonly Queue<T> items = new Queue<T>();
        private readonly object itemsLock = new object();
        private bool isStopped;
        #endregion

        #region Properties
        public bool HasItems
        {
            get
            {
                lock (this.itemsLock)
                {
                    return this.items.Count > 0;
                }
            }
        }

        public bool IsStopped
        {
            get
            {
                lock (this.itemsLock)
                {
                    return this.isStopped;
                }
            }
        }
        #endregion

        #region Methods
        public T Dequeue()
        {
            lock (this.itemsLock)
            {
                while (this.items.Count == 0 && !this.isStopped)
                {
                    Monitor.Wait(this.itemsLock);
                }

                return this.items.Count > 0 ? this.items.Dequeue() : default(T);
            }
        }

        public void Enqueue(T item)
        {
            lock (this.itemsLock)
            {
                this.items.Enqueue(item);
                Monitor.PulseAll(this.itemsLock);
            }
        }

        public void Stop()
        {
            lock (this.itemsLock)
            {
                this.isStopped = true;
                Monitor.PulseAll(this.itemsLock);
            }
        }
        #endregion
    }
}
