using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace SolsaTec.Shared.Services
{
    /// <summary>
    /// In memory cache wrapper. Available to use globally or per user/http circuit (scoped) lifetime. Simulates a singleton
    /// cache across blazor's http circuits. Which have a scoped lifetime.
    /// </summary>
    public class LazyCacheWrapper : ILazyCacheWrapper
    {
        private readonly IMemoryCache _memoryCache;
        private static readonly object _createLock = new object();

        public LazyCacheWrapper(IMemoryCache memoryCache)
        {
            _memoryCache = memoryCache;
        }

        public async Task<T> GetOrCreateAsync<T>(object key,
            Func<Task<T>> createItem,
            MemoryCacheEntryOptions options = null,
            System.Threading.LazyThreadSafetyMode mode = System.Threading.LazyThreadSafetyMode.ExecutionAndPublication)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (createItem == null)
            {
                throw new ArgumentNullException(nameof(createItem));
            }

            // Set default options if none provided
            if (options == null)
            {
                options = new MemoryCacheEntryOptions()
                    .SetAbsoluteExpiration(TimeSpan.FromSeconds(5)); // Default cache duration.
            }

            // Try to get the cached value
            Lazy<Task<T>> lazyResult;
            lock (_createLock)
            {
                if (!_memoryCache.TryGetValue(key, out lazyResult))
                {
                    lazyResult = new Lazy<Task<T>>(createItem, mode);
                    _memoryCache.Set(key, lazyResult, options);
                }
            }

            return await lazyResult.Value;
        }

        public void Remove(object key)
        {
            _memoryCache.Remove(key);
        }
    }
}
