/*
 * Holds one customer order: its lines, status, client name, table or take-away data and an
 * optional group id.
 */
using MenuOnlineFendanix.BusinessLogic;
using System.ComponentModel.DataAnnotations;

namespace MenuOnlineFendanix.Entities
{
    public class Order
    {
        public int Id { get; set; }

        public decimal? TotalPrice { get; set; }
        public List<OrderDetails> OrderDetails { get; set; } = new List<OrderDetails>();
        public OrderStatus OrderStatus { get; set; }
        /// <summary>
        /// Filled from ManageTimeZones when the instance is created.
        /// </summary>
        public DateTime timestamp { get; set; } = ManageTimeZones.GetCurrentTime();

        [StringLength(50)]
        public string ClientName { get; set; }
        /// <summary>
        /// BIDataAccess counts only the value 1 as take-away.
        /// </summary>
        public int? Take_Away { get; set; }
        public int? numTable { get; set; }
        public string? NotesToPrint { get; set; }
        public long? GroupId { get; set; }
    }
}
