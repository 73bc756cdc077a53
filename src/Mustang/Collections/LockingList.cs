using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NORVOLOR.Mustang.Collections
{
    /// <summary>
    /// A list guarded by one re-entrant lock. Enumeration works on a copy taken under the lock;
    /// WriteLock holds the lock until it is disposed, so several calls can run as one step.
    /// </summary>
    public class LockingList<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly object syncRoot = new object();

        public IDisposable WriteLock
        {
            get
            {
                Monitor.Enter(this.syncRoot);
                return new Releaser(this.syncRoot);
            }
        }

        public void Add(T item)
        {
            lock (this.syncRoot)
            {
                this.items.Add(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (this.syncRoot)
            {
                return this.items.ToArray().AsEnumerable().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        private sealed class Releaser : IDisposable
        {
            private object syncRoot;

            public Releaser(object syncRoot)
            {
                this.syncRoot = syncRoot;
            }

            public void Dispose()
            {
                var held = Interlocked.Exchange(ref this.syncRoot, null);
                if (held != null)
                {
                    Monitor.Exit(held);
                }
            }
        }
    }
}
