/*
 * Maps an order id to a table number and a group id.
 */
namespace MenuOnlineFendanix.Entities
{
    public class OrderTableGroup
    {
        public int OrderId { get; set; }


        public int NumTable { get; set; }
        public int GroupId { get; set; }
    }
}
