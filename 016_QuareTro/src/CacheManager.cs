/*
 * Keeps a size-bounded least-recently-used cache in memory and can optionally save it to a file in
 * the temp directory. An ever-increasing counter stamps each access. One dictionary maps each key
 * to its latest stamp and value, and a sorted dictionary maps stamps back to keys, so the first
 * entries are the oldest and are the ones Trim evicts. Public operations lock on the instance.
 * When auto persistence is on, the cache loads from disk as it is enabled and is flushed on
 * process exit and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CS8618
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable SuggestVarOrType_SimpleTypes
// ReSharper disable SuggestVarOrType_Elsewhere
// ReSharper disable UnusedMember.Global
// ReSharper disable AssignNullToNotNullAttribute
// ReSharper disable RedundantTypeArgumentsOfMethod
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable InconsistentlySynchronizedField

namespace QuareTro
{
    /// <summary>
    /// Thread safe deterministic LRU cache
    /// </summary>
    public sealed class CacheManager<TKey, TValue> : IDisposable
    {
        private readonly string cacheFilePath;
        /// <summary>
        /// The long in each pair is the key's last-use stamp, and it must also appear as a key in
        /// priorityKeys.
        /// </summary>
        private Dictionary<TKey, KeyValuePair<long, TValue>> cache;
        private SortedDictionary<long, TKey> priorityKeys;
        /// <summary>
        /// Every lookup or insert takes the next value, including lookups that miss.
        /// </summary>
        private long counter;
        private int maxCacheSize;
        private bool isDisposed;
        private bool isAutoPersistency;

        public string CacheId { get; }

        public bool IsLoadedFromDisk { get; private set; }

        public bool IsAutoPersistency
        {
            get => isAutoPersistency;
            set
            {
                lock (this)
                {
                    // Enabling auto persistence replaces the in-memory contents with the saved
                    // file, if one exists.
                    if (value)
                    {
                        LoadFromDisk();

                        AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
                    }
                    else
                    {
                        AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
                    }

                    isAutoPersistency = value;
                }
            }
        }

        public int MaxCacheSize
        {
            get => maxCacheSize;
            set
            {
                lock (this)
                {
                    maxCacheSize = value;

                    Trim();
                }
            }
        }

        public CacheManager(string cacheId, int maxCacheSize, bool isAutoPersistency)
        {
            this.CacheId = cacheId;

            this.cacheFilePath =
                Path.GetTempPath() + Path.DirectorySeparatorChar + CacheId + ".T1Kcache";
            this.cache = new Dictionary<TKey, KeyValuePair<long, TValue>>();
            this.priorityKeys = new SortedDictionary<long, TKey>();
            this.counter = 0;

            MaxCacheSize = maxCacheSize;
            // Setting this property after MaxCacheSize means a cache loaded from disk is already
            // trimmed to the new limit.
            IsAutoPersistency = isAutoPersistency;

            Trim();
        }

        public bool TryGetValue(
            TKey key,
            out TValue value,
            CacheMissHandler alternativeOnCacheMiss = null)
        {
            lock (this)
            {
                long t = ++this.counter;

                if (cache.TryGetValue(key, out var tuple))
                {
                    // The old stamp is swapped for the new one so the key becomes the most recent
                    // entry.
                    priorityKeys.Remove(tuple.Key);
                    priorityKeys[t] = key;
                    cache[key] = new KeyValuePair<long, TValue>(t, tuple.Value);
                    value = tuple.Value;
                    return true;
                }
                else if (alternativeOnCacheMiss is not null &&
                         alternativeOnCacheMiss(key, out value))
                {
                    // The value from the handler is stored as the newest entry. For example, with
                    // a maximum of 2 and entries A(1) and B(2), a miss on C gets stamp 3, and Trim
                    // then evicts A.
                    cache[key] = new KeyValuePair<long, TValue>(t, value);
                    priorityKeys[t] = key;
                    Trim();
                    return true;
                }

                else
                {
                    // A miss with no handler, or with a handler that returns false, leaves the
                    // cache unchanged.
                    value = default;
                    return false;
                }
            }
        }

        public bool Contains(TKey key)
        {
            lock (this)
            {
                return cache.ContainsKey(key);
            }
        }

        public long GetItemPriority(TKey key)
        {
            lock (this)
            {
                if (cache.TryGetValue(key, out var tuple))
                {
                    // The result is relative to the current counter: 0 means the item was just
                    // used, and older items are negative. With counter 10 and a stamp of 7, the
                    // result is -3.
                    return tuple.Key - this.counter;
                }
                else
                {
                    return -1;
                }
            }
        }

        public void Insert(TKey key, TValue value)
        {
            lock (this)
            {
                long t = ++this.counter;

                // Removing the old stamp keeps exactly one stamp per key in priorityKeys.
                if (cache.TryGetValue(key, out var oldTuple))
                {
                    priorityKeys.Remove(oldTuple.Key);
                }

                cache[key] = new KeyValuePair<long, TValue>(t, value);
                priorityKeys[t] = key;
                Trim();
            }
        }

        public void Invalidate()
        {
            lock (this)
            {
                // Only memory is cleared; the file on disk stays in place.
                this.cache = new Dictionary<TKey, KeyValuePair<long, TValue>>();
                this.priorityKeys = new SortedDictionary<long, TKey>();
                this.counter = 0;
                this.IsLoadedFromDisk = false;
            }
        }

        public void LoadFromDisk()
        {
            if (File.Exists(cacheFilePath))
            {
                KeyValuePair<SortedDictionary<long, TKey>, Dictionary<TKey, KeyValuePair<long, TValue>>> tuple;

                // If the file exists but cannot be deserialized, the cache is reset to empty
                // rather than left untouched.
                try
                {
                    tuple =
                        Utilities.Deserialize
                            <KeyValuePair<SortedDictionary<long, TKey>, Dictionary<TKey, KeyValuePair<long, TValue>>>>(
                                File.ReadAllBytes(cacheFilePath));
                }
                catch
                {
                    tuple =
                        new KeyValuePair<SortedDictionary<long, TKey>, Dictionary<TKey, KeyValuePair<long, TValue>>>(
                            new SortedDictionary<long, TKey>(),
                            new Dictionary<TKey, KeyValuePair<long, TValue>>());
                }

                // The file is read outside the lock, and only the swap of the collections is
                // locked.
                lock (this)
                {
                    this.priorityKeys = tuple.Key;
                    this.cache = tuple.Value;
                    this.IsLoadedFromDisk = true;
                    // The counter resumes from the largest saved stamp so that new stamps sort
                    // after loaded ones. An empty file gives 0.
                    this.counter = this.priorityKeys.LastOrDefault().Key;
                    // The saved file may hold more entries than the current MaxCacheSize allows.
                    this.Trim();
                }
            }
        }

        public void FlushToDisk()
        {
            lock (this)
            {
                // Both collections are written as one pair, the same shape LoadFromDisk expects.
                byte[] dump =
                    Utilities.Serialize(
                        new KeyValuePair<SortedDictionary<long, TKey>, Dictionary<TKey, KeyValuePair<long, TValue>>>(
                            priorityKeys,
                            cache));
                File.WriteAllBytes(cacheFilePath, dump);
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await completion. Only the two disk-access
        /// exceptions are caught here.
        /// </summary>
        public async void AsyncLoadFromDisk()
        {
            try
            {
                await Task.Run(() => this.LoadFromDisk());
            }
            catch (IOException)
            {
                // A background load that cannot read the disk leaves the cache as it was.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public async void AsyncFlushToDisk()
        {
            try
            {
                await Task.Run(() => this.FlushToDisk());
            }
            catch (IOException)
            {
                // A background flush that cannot write the disk leaves the in-memory cache intact.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Deletes only the file; the entries in memory are kept.
        /// </summary>
        public void RemoveDiskCache() => File.Delete(this.cacheFilePath);

        /// <summary>
        /// Returning true makes TryGetValue store newValue and report a hit.
        /// </summary>
        public delegate bool CacheMissHandler(TKey key, out TValue newValue);

        public void Dispose() => Dispose(true);

        private void Trim()
        {
            lock (this)
            {
                // With 5 entries and a maximum of 3, the overflow is 2, so the two smallest stamps
                // are evicted.
                int overflowCount = cache.Count - this.maxCacheSize;

                if (overflowCount > 0)
                {
                    // ToArray copies the entries first, because removing from the sorted
                    // dictionary while enumerating it would throw.
                    foreach (var kvp in priorityKeys.Take(overflowCount).ToArray())
                    {
                        cache.Remove(kvp.Value);
                        priorityKeys.Remove(kvp.Key);
                    }
                }
            }
        }

        private void OnProcessExit(object sender, EventArgs args) =>
            FlushToDisk();

        private void Dispose(bool disposing)
        {
            lock (this)
            {
                if (!isDisposed)
                {
                    // The isDisposed flag means repeated Dispose calls flush at most once.
                    if (disposing && isAutoPersistency)
                    {
                        FlushToDisk();
                    }

                    isDisposed = true;
                }
            }
        }
    }
}
