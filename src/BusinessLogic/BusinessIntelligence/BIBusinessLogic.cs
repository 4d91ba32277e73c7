/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace MenuOnlineFendanix.BusinessLogic.BusinessIntelligence
{
    public class BIBusinessLogic
    {
        public BIBusinessLogic()
        {
        }
    }
}
