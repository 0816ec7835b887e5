/*
 * An asynchronous get-or-create cache keyed by object, with removal. The entry options default to
 * null and the Lazy mode to ExecutionAndPublication.
 */
using Microsoft.Extensions.Caching.Memory;

namespace SolsaTec.Shared.Services
{
    public interface ILazyCacheWrapper
    {
        Task<T> GetOrCreateAsync<T>(object key, Func<Task<T>> createItem, MemoryCacheEntryOptions options = null,
            LazyThreadSafetyMode mode = LazyThreadSafetyMode.ExecutionAndPublication);

        void Remove(object key);
    }
}
