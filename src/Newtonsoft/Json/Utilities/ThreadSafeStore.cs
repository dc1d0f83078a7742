/*
 * Caches one value per key, produced by the creator. Reads take no lock and look at the current
 * dictionary; writes lock and publish a new copy, so a dictionary readers hold is never changed.
 * The creator runs outside the lock, so two threads missing one key may both call it; the first
 * stored value is returned to both.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    internal class ThreadSafeStore<TKey, TValue>
    {
        private readonly object _lock = new object();
        private Dictionary<TKey, TValue> _store;
        private readonly Func<TKey, TValue> _creator;

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            if (creator == null)
                throw new ArgumentNullException("creator");

            _creator = creator;
        }

        public TValue Get(TKey key)
        {
            if (_store == null)
                return AddValue(key);

            TValue cached;
            if (!_store.TryGetValue(key, out cached))
                return AddValue(key);

            return cached;
        }

        private TValue AddValue(TKey key)
        {
            TValue created = _creator(key);

            lock (_lock)
            {
                if (_store == null)
                {
                    // The first write creates the dictionary directly, as no reader can hold it
                    // yet.
                    _store = new Dictionary<TKey, TValue>();
                    _store[key] = created;
                }
                else
                {
                    // another thread may have added the value meanwhile
                    TValue existing;
                    if (_store.TryGetValue(key, out existing))
                        return existing;

                    Dictionary<TKey, TValue> copy = new Dictionary<TKey, TValue>(_store);
                    copy[key] = created;
                    _store = copy;
                }

                return created;
            }
        }
    }
}
