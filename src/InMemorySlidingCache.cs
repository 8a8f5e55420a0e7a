/*
 * Caches values by key and drops an entry once it has gone unread longer than its own timeout,
 * then calls the entry's removal callback. Reading through Get or GetOrAdd refreshes the entry's
 * last access time. Expired entries are swept only by a background task that each GetOrAdd call
 * starts; Add, Get and Remove never start one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities
{
/// <summary>
/// Reading an item's Value resets its sliding expiry. Expired items are only swept after a
/// GetOrAdd call.
/// </summary>
public class InMemorySlidingCache
{
    private readonly ITimeProvider _timeProvider;
    private readonly IDictionary<object, Item> _items = new ConcurrentDictionary<object, Item>();
    private readonly NotWhenBusy _notWhenBusy = new NotWhenBusy();

    public InMemorySlidingCache(ITimeProvider timeProvider)
    {
        _timeProvider = timeProvider;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key. By contravariance the Action&lt;object&gt;
    /// callback is taken as Action&lt;RemovalArguments&gt;, so it receives a RemovalArguments.
    /// </summary>
    public void Add(object key, object value, Action<object> removalCallback, TimeSpan expirationTimeout)
    {
        // Throws if the key is already present. removalCallback receives a RemovalArguments
        // instance.
        _items.Add(key, CreateItem(value, removalCallback, expirationTimeout));
    }
    public object Get(object key)
    {
        // Reading Value resets the entry's idle timer.
        return _items.ValueOrDefault(key)?.Value;
    }

    public T GetOrAdd<T>(object key, Func<T> valueRetriever, Action<RemovalArguments> removalCallback, TimeSpan expirationTimeout)
    {
        // On a miss valueRetriever runs, and a null result throws with nothing stored. Reading
        // Value here also resets the item's expiry.
        var value = (T)_items.GetOrAdd(key, _ =>
        {
            var newValue = valueRetriever();
            // A null from valueRetriever throws, and no item is created.
            if (newValue is null) throw new InvalidOperationException();
            return CreateItem(newValue, removalCallback, expirationTimeout); 
        }).Value;
        // The sweep runs on a background task after every call and is not awaited.
        // Each call queues an expiry sweep without waiting for it; the value is returned right
        // away.
        new TaskFactory().StartNew(InvalidateCache).ConfigureAwait(false);
        return value;
    }

    public void Remove(object key)
    {
        if (!(_items.ValueOrDefault(key) is { } item)) return;
        
        _items.Remove(key);
        // The callback runs after the entry is gone, so it sees the cache without it.
        item.RemovalCallback(new RemovalArguments(key, item.Value));
    }
    
    private Item CreateItem(object value, Action<RemovalArguments> removalCallback, TimeSpan expirationTimeout) => new Item(_timeProvider, value, removalCallback, expirationTimeout);

    private void InvalidateCache()
    {
        _notWhenBusy.Execute(() =>
        {
            // Expired entries are materialized with ToArray before removal, so the dictionary is
            // not enumerated while entries are removed.
            // ToArray collects the expired pairs before any removal, so the dictionary is not
            // changed while it is being enumerated.
            _items
                .Where(
                    pair => pair.Value.IsExpired)
                .AsParallel()
                .ToArray().AsParallel()
                .ForEach(RemoveKeyValuePair);
        });
    }

    private void RemoveKeyValuePair(KeyValuePair<object, Item> pair)
    {
        _items.Remove(pair.Key);
        pair.Value.RemovalCallback(new RemovalArguments(pair.Key, pair.Value.Value));
    }

    private class Item
    {
        private readonly TimeSpan _expirationTimeout;
        private readonly ITimeProvider _timeProvider;

        public Item(ITimeProvider timeProvider, object value, Action<RemovalArguments> removalCallback, TimeSpan expirationTimeout)
        {
            _timeProvider = timeProvider;
            _expirationTimeout = expirationTimeout;
            RemovalCallback = removalCallback;
            InternalValue = value;
            LastAccess = _timeProvider.Get();
        }

        /// <summary>
        /// Expired only when strictly more than the timeout has passed since the last read. For
        /// example, with a 5 minute timeout and a read at t, the item expires just after
        /// t+5min.
        /// The comparison is strictly greater. With a 5 minute timeout and last access at minute 0,
        /// the item is still live at minute 5 and expired just after.
        /// </summary>
        public bool IsExpired => _timeProvider.Get() - LastAccess > _expirationTimeout;

        public DateTimeOffset LastAccess { get; private set; }
        public Action<RemovalArguments> RemovalCallback { get; }
        public object Value
        {
            get
            {
                // Each read restamps LastAccess, which is what makes the expiration sliding.
                LastAccess = _timeProvider.Get();
                return InternalValue;
            }
        }

        private object InternalValue { get; }
    }

    public class RemovalArguments
    {
        public RemovalArguments(object key, object item)
        {
            Key = key;
            Item = item;
        }

        public object Item { get; }
        public object Key { get; }
    }
}
}
