/*
 * Entity contract that adds name and description setters on top of the integer Id inherited from
 * IBaseEntity.
 */
namespace MenuOnlineFendanix.Entities
{
    public interface ITranslatableEntity : IBaseEntity
    {
        void SetName(string value);
        void SetDescription(string value);
    }
}
