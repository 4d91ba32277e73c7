/*
 * Order lifecycle states; PreOrder is explicitly -1, so Requested is 0 and the later states count
 * upward to Completed at 4.
 */
namespace MenuOnlineFendanix.Entities
{
    public enum OrderStatus
    {
        PreOrder = -1,
        Requested,
        Printing,
        ReadyToCook,
        Cooking,
        Completed
    }
}
