/*
 * Resolves the store for the current request. The numeric shopId route value is matched against a
 * table of store names and connection strings, which is built once from configuration options when
 * the resolver is constructed.
 */
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Http;

namespace MenuOnlineFendanix.services
{
    internal class StoreInfoResolver : IStoreInfoResolver
    {
        private readonly IHttpContextAccessor contextAccessor;
        /// <summary>
        /// This initializer is always replaced by the constructor.
        /// </summary>
        private readonly IReadOnlyDictionary<int, StoreInfo> availableStores = new Dictionary<int, StoreInfo>();

        public StoreInfoResolver(IHttpContextAccessor contextAccessor, IOptions<StoreSettingOptions> storeOptions)
        {
            this.contextAccessor = contextAccessor;
            availableStores = LoadAvailableStores(storeOptions);
        }

        public StoreInfo GetCurrentStoreInfo()
        {
            // This is null when there is no current request or the route has no shopId. TryParse
            // then fails, so this case throws too.
            var shopIdRouteValue = contextAccessor.HttpContext?.GetRouteValue("shopId")?.ToString();
            var parsedSuccess = int.TryParse(shopIdRouteValue, out int shopIdInt);
            if (!parsedSuccess)
            {
                throw new InvalidOperationException("Invalid ShopId");
            }

            // Unknown ids throw the same message as unparsable ones.
            var available = availableStores.TryGetValue(shopIdInt, out var storeFound);
            if (!available)
            {
                throw new InvalidOperationException("Invalid ShopId");
            }

            return storeFound;
        }

        private IReadOnlyDictionary<int, StoreInfo> LoadAvailableStores(IOptions<StoreSettingOptions> storeOptions)
        {
            var stores = storeOptions?.Value?.Stores;
            // A missing Stores section fails at construction, not at first lookup.
            ArgumentNullException.ThrowIfNull(stores);
            // A duplicate store Id makes ToDictionary throw an ArgumentException.
            return stores.ToDictionary(v => v.Id, v => new StoreInfo
            {
                Name = v.Name,
                ConnectionString = v.ConnectionString,
            });
        }
    }

    public class StoreInfo
    {
        public string Name { get; set; }

        public string ConnectionString { get; set; }
    }
}
