using Lantenix.Common.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lantenix.Common.Utilities
{
    /// <summary>
    /// Reading an item's Value resets its sliding expiry. Expired items are only swept after a
    /// GetOrAdd call.
    /// </summary>
    public class InMemorySlidingCache
    {
        private readonly NotWhenBusy _notWhenBusy = new NotWhenBusy();
        private readonly ITimeProvider _timeProvider;
        private readonly IDictionary<object, Item> _items;

        public InMemorySlidingCache(ITimeProvider timeProvider)
        {
            _timeProvider = timeProvider;
            _items = new Dictionary<object, Item>();
        }

        public void Add(object key, object value, Action<object> removalCallback, TimeSpan expirationTimeout)
        {
            // Throws if the key is already present. removalCallback receives a RemovalArguments
            // instance.
            _items.Add(key, CreateItem(value, removalCallback, expirationTimeout));
        }

        public object Get(object scope)
        {
            return _items.ValueOrDefault(scope);
        }

        public T GetOrAdd<T>(object key, Func<T> valueRetriever, Action<RemovalArguments> removalCallback, TimeSpan expirationTimeout)
        {
            // On a miss valueRetriever runs, and a null result throws with nothing stored. Reading
            // Value here also resets the item's expiry.
            var returnValue = (T)_items.GetOrAdd(key, item =>
            {
                var retrievedValue = valueRetriever();
                if (retrievedValue == null)
                    throw new InvalidOperationException();
                return CreateItem(retrievedValue, removalCallback, expirationTimeout);
            }).Value;
            // The sweep runs on a background task after every call and is not awaited.
            new TaskFactory().StartNew(InvalidateCache).ConfigureAwait(false);
            return returnValue;
        }

        public void Remove(object key)
        {
            var itemToRemove = _items.ValueOrDefault(key);
            if (itemToRemove == null)
                return;
            _items.Remove(key);
            itemToRemove.RemovalCallback(new RemovalArguments(key, itemToRemove));
        }

        private Item CreateItem(object value, Action<RemovalArguments> removalCallback, TimeSpan expirationTimeout)
        {
            return new Item(_timeProvider, value, removalCallback, expirationTimeout);
        }

        private void InvalidateCache()
        {
            // Expired entries are materialized with ToArray before removal, so the dictionary is
            // not enumerated while entries are removed.
            _notWhenBusy.Execute(() => _items.Where(pair => pair.Value.IsExpired).AsParallel().ToArray().AsParallel().ForEach(RemoveKeyValuePair));
        }

        private void RemoveKeyValuePair(KeyValuePair<object, Item> obj)
        {
            _items.Remove(obj.Key);
            obj.Value.RemovalCallback(new RemovalArguments(obj.Key, obj.Value.Value));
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
            /// </summary>
            public bool IsExpired => (_timeProvider.Get() - LastAccess) > _expirationTimeout;

            public DateTimeOffset LastAccess { get; private set; }

            public Action<RemovalArguments> RemovalCallback { get; }

            public object Value
            {
                get
                {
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
