/*
 * Minimal entity contract: every implementing entity exposes a settable integer Id.
 */
namespace MenuOnlineFendanix.Entities
{
    public interface IBaseEntity
    {
        int Id { get; set; }
    }
}
