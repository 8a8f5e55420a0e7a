/*
 * Creates one value per key on first request with the supplied initializer and keeps it.
 */
using System.Collections.Concurrent;
using Lantenix.Common.ExtensionMethods;

namespace Lantenix.Common.Utilities;

/// <summary>
/// Builds each missing value through the initializer on first request and keeps it until Clear
/// is called.
/// </summary>
public class CacheWithInitializer<TKey, TItem>
{
  private readonly Func<TKey, TItem> _initializer;

  private readonly IDictionary<TKey, TItem> _items = new ConcurrentDictionary<TKey, TItem>();

  private readonly object _lockObject = new();

  public CacheWithInitializer(Func<TKey, TItem> initializer)
  {
    _initializer = initializer;
  }

  public void Clear()
  {
    lock (_lockObject)
    {
      _items.Clear();
    }
  }

  /// <summary>
  /// Returns the backing dictionary itself, so caller changes alter the cache.
  /// </summary>
  public IDictionary<TKey, TItem> GetAll()
  {
    // Returns the live dictionary, not a copy.
    return _items;
  }

  public TItem GetItem(TKey key)
  {
    // This read skips the lock, which the concurrent dictionary allows. The second lookup inside
    // the lock stops two callers that both miss from running the initializer twice for one key.
    if (_items.TryGetValue(key, out var item))
    {
      return item;
    }

    lock (_lockObject)
    {
      // Checked again under the lock because another thread may have added the key
      // meanwhile.
      if (_items.TryGetValue(key, out item))
      {
        return item;
      }

      // If the initializer throws, nothing is stored and the next request retries.
      // If the initializer throws, nothing is added, so a later call retries it.
      item = _initializer(key);
      _items.Add(key, item);
    }

    return item;
  }

  public TItem this[TKey key]
  {
    get => GetItem(key);

    set
    {
      lock (_lockObject)
      {
        _items.AddOrUpdate(key, value);
      }
    }
  }
}
