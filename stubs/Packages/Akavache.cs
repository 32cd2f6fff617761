// Replacement for the akavache package, which no registry here serves: BlobCache.LocalMachine is a
// key/value cache kept in memory for the life of the process. Objects are stored as JSON
// (Newtonsoft) with their creation time and an optional absolute expiry; GetAndFetchLatest gives
// the cached object first and then, when the caller's predicate or an empty cache asks for it, a
// freshly fetched one that is stored in its place.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>A key/value store of bytes. Each call does its work at once; the observable it gives back
    /// hands the result to every subscriber.</summary>
    public interface IBlobCache
    {
        /// <summary>The clock of the cache: creation times and expiry are read from Scheduler.Now.</summary>
        IScheduler Scheduler { get; }

        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>Fails with KeyNotFoundException when the key is absent or expired.</summary>
        IObservable<byte[]> Get(string key);

        /// <summary>The creation time of the entry, or null when the key is absent or expired.</summary>
        IObservable<DateTimeOffset?> GetCreatedAt(string key);

        IObservable<Unit> Invalidate(string key);

        IObservable<Unit> InvalidateAll();
    }

    public static class BlobCache
    {
        /// <summary>The cache the app keeps its objects in; a test may put a cache with its own clock here
        /// before the objects that read it are made.</summary>
        public static IBlobCache LocalMachine { get; set; } = new InMemoryBlobCache();
    }

    /// <summary>Entries live in a dictionary of this process.</summary>
    public class InMemoryBlobCache : IBlobCache
    {
        class Entry
        {
            public byte[] Data;
            public DateTimeOffset CreatedAt;
            public DateTimeOffset? ExpiresAt;
        }

        readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

        public InMemoryBlobCache(IScheduler scheduler = null)
        {
            Scheduler = scheduler ?? System.Reactive.Concurrency.Scheduler.Default;
        }

        public IScheduler Scheduler { get; }

        Entry Find(string key)
        {
            lock (entries)
            {
                if (!entries.TryGetValue(key, out var entry))
                    return null;
                if (entry.ExpiresAt.HasValue && entry.ExpiresAt.Value <= Scheduler.Now)
                {
                    entries.Remove(key);
                    return null;
                }
                return entry;
            }
        }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            lock (entries)
                entries[key] = new Entry { Data = data, CreatedAt = Scheduler.Now, ExpiresAt = absoluteExpiration };
            return Observable.Return(Unit.Default);
        }

        public IObservable<byte[]> Get(string key)
        {
            var entry = Find(key);
            return entry == null
                ? Observable.Throw<byte[]>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."))
                : Observable.Return(entry.Data);
        }

        public IObservable<DateTimeOffset?> GetCreatedAt(string key)
        {
            return Observable.Return(Find(key)?.CreatedAt);
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (entries)
                entries.Remove(key);
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> InvalidateAll()
        {
            lock (entries)
                entries.Clear();
            return Observable.Return(Unit.Default);
        }
    }

    /// <summary>The object calls of the cache: values go in and out as JSON text.</summary>
    public static class BlobCacheExtensions
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return cache.Insert(key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), absoluteExpiration);
        }

        /// <summary>Fails with KeyNotFoundException when the key is absent or expired.</summary>
        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key)
        {
            return cache.Get(key).Select(data => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data)));
        }

        public static IObservable<Unit> Invalidate(this IBlobCache cache, IEnumerable<string> keys)
        {
            foreach (var key in keys)
                cache.Invalidate(key);
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Gives the cached object, if there is one, and then, when nothing usable is cached or
        /// fetchPredicate (given the time the cached object was stored) returns true, the result of
        /// fetchFunc, which is stored under the key first. The work starts with the first subscriber
        /// and runs once; later subscribers are given the same values. A failed fetch ends the
        /// sequence with its error, after the cached object.
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc, Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null)
        {
            var results = new ReplaySubject<T>();
            var started = 0;

            async Task Run()
            {
                try
                {
                    var createdAt = await cache.GetCreatedAt(key);
                    if (createdAt.HasValue)
                    {
                        T cached;
                        try
                        {
                            cached = await cache.GetObject<T>(key);
                        }
                        catch (Exception)
                        {
                            // An entry that has gone, or that no longer reads as T, counts as not cached.
                            createdAt = null;
                            cached = default(T);
                        }
                        if (createdAt.HasValue)
                            results.OnNext(cached);
                    }

                    if (!createdAt.HasValue || fetchPredicate == null || fetchPredicate(createdAt.Value))
                    {
                        var fresh = await fetchFunc().ConfigureAwait(false);
                        await cache.InsertObject(key, fresh, absoluteExpiration);
                        results.OnNext(fresh);
                    }
                    results.OnCompleted();
                }
                catch (Exception ex)
                {
                    results.OnError(ex);
                }
            }

            return Observable.Create<T>(observer =>
            {
                // A subscriber without an error handler throws from OnError; that must not keep the
                // error from the other subscribers.
                var subscription = results.Subscribe(Observer.Create<T>(
                    observer.OnNext,
                    ex => { try { observer.OnError(ex); } catch (Exception) { } },
                    observer.OnCompleted));
                if (Interlocked.Exchange(ref started, 1) == 0)
                    _ = Run();
                return subscription;
            });
        }
    }
}

namespace Akavache.Sqlite3
{
    /// <summary>
    /// The persistent cache type that the linker-preserve lists name (004 LinkerPreserve.cs, 003
    /// Linker.cs); nothing here makes one. It keeps its entries in memory, as LocalMachine does.
    /// </summary>
    public class SQLitePersistentBlobCache : InMemoryBlobCache
    {
    }
}
