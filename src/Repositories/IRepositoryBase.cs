/*
 * Base repository contract with one integer-id check, marked obsolete and pointing callers to the
 * asynchronous IfExists methods.
 */
namespace MenuOnlineFendanix.Repositories
{
    public interface IRepositoryBase
    {
        [Obsolete("Use IfExists(..)")]
        bool IsEmptyId(int value);
    }

}
