/*
 * Contract that synchronously resolves a StoreInfo for the current store.
 */
namespace MenuOnlineFendanix.services
{
    public interface IStoreInfoResolver
    {
        StoreInfo GetCurrentStoreInfo();
    }
}
