/*
 * Merges several orders into one summary: SetOrders copies them, takes the header fields from the
 * highest-Id order and sums totals across all. Call SetOrders before reading, since until then
 * every property keeps its default.
 */
using Dapper;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace MenuOnlineFendanix.Entities
{
    public class OrderCollection
    {
        public IReadOnlyCollection<Order> Orders { get; private set; }
        public bool HasOrders { get; private set; }
        public int? OrderId { get; private set; }
        public bool? TakeAway { get; private set; }
        public decimal? TotalPrice { get; private set; }
        public int? NumTable { get; private set; }
        public IEnumerable<OrderDetails>? OrderDetails { get; private set; }
        public DateTime? Timestamp { get; private set; }
        public string ClientName { get; private set; }

        public void SetOrders(IEnumerable<Order> orders)
        {
            Orders = orders?.ToArray() ?? Array.Empty<Order>();

            // On null or empty input only HasOrders and OrderDetails are reset, so the other
            // header fields keep any earlier values.
            if (Orders.Count == 0)
            {
                HasOrders = false;
                OrderDetails = Enumerable.Empty<OrderDetails>();
                return;
            }

            OrderId = Orders.Max(o => o.Id);
            // Single throws if two orders share the highest Id.
            Order? dataFromOrderId = Orders.Single(o => o.Id == OrderId);
            Timestamp = dataFromOrderId.timestamp;
            ClientName = dataFromOrderId.ClientName;
            NumTable = dataFromOrderId.numTable ?? 0;
            TakeAway = dataFromOrderId.Take_Away == 1;
            // Null totals count as zero, so totals of 10 and null give 10.
            TotalPrice = Orders.Sum(o => o.TotalPrice ?? 0);
            OrderDetails = Orders.OrderBy(o => o.Id).SelectMany(o => o.OrderDetails);
            HasOrders = Orders.Any();
        }
    }
}
