/*
 * Holds one lazily built value for a key, made by the subclass's BuildModel and rebuilt when
 * forced or older than a time-to-live. A one-slot semaphore lets only one caller build at a time.
 * Other callers either return the current value or keep waiting until a first value exists.
 */
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Logging;
using NodaTime;

namespace BeldeVel.Core.NETStandard.Caching;

public abstract class CacheItem<TKey, TModel, TFactoryArg>
{
    private static readonly ExtendedLogger _logger = NLog.LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    private bool _isInitialized;
    private readonly TKey _key;
    private TModel _cachedModel;
    private Instant? _lastRefreshTime;

    protected CacheItem(TKey key)
    {
        _key = key;
    }

    /// <summary>
    /// true maps to a ttl of 0, which forces a rebuild; false maps to -1, which never expires.
    /// </summary>
    public async Task<TModel> GetModel(TFactoryArg factoryArg, bool forceRefresh, int interval)
    {
        return await GetModel(factoryArg, forceRefresh ? 0 : -1, interval);
    }

    /// <summary>
    /// A ttlMinutes of 0 forces a rebuild. A positive value rebuilds once more than that many
    /// minutes have passed since the last build, and a negative one builds only when nothing is
    /// cached. The first try does not wait for the semaphore; later tries wait up to interval ms
    /// each.
    /// </summary>
    public async Task<TModel> GetModel(TFactoryArg factoryArg, int ttlMinutes, int interval)
    {
        var forceRefresh = ttlMinutes == 0;
        var isChecking = true;
        bool gotSemaphore;
        do
        {
            if (isChecking)
            {
                gotSemaphore = await _semaphore.WaitAsync(0);
            }
            else
            {
                gotSemaphore = await _semaphore.WaitAsync(interval);
            }

            if (gotSemaphore)
            {
                try
                {
                    var now = Clock.Now();
                    if (_cachedModel == null || forceRefresh ||
                        (ttlMinutes > 0 && now - _lastRefreshTime > Duration.FromMinutes(ttlMinutes)))
                    {
                        _cachedModel = await BuildModel(_key, factoryArg);
                        _lastRefreshTime = now;
                        _isInitialized = true;
                    }
                }
                catch (Exception e)
                {
                    _logger.Error(e, "{59F617FB-C46D-4763-81A7-600B4C15922B}",
                        $"Failed to compute cached model for {factoryArg}.");
                    // The semaphore is released in finally and _isInitialized is left unchanged,
                    // so after a failed first build later callers try again.
                    throw;
                }
                finally
                {
                    _semaphore.Release();
                }
            }

            isChecking = false;
        } while (!_isInitialized || (forceRefresh && !gotSemaphore));

        return _cachedModel;
    }

    public abstract Task<TModel> BuildModel(TKey key, TFactoryArg factoryArg);
}
