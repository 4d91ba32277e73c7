/*
 * Builds per-line sales statistics for an order. For each order line it fetches the chosen
 * modifiers grouped by label through OrderUtilities and the two modifier repositories. It then
 * adds one statistics row per group, or a single row with empty modifier fields when the line has
 * none. Rows are only added to the context and nothing here calls SaveChanges, so they stay
 * pending until the context is saved.
 */
using MenuOnlineFendanix.BusinessLogic;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Entities.BusinessIntelligence;
using Microsoft.EntityFrameworkCore;

namespace MenuOnlineFendanix.Repositories.BusinessIntelligence
{
    internal class BIDataAccess : IBIDataAccess
    {
        private readonly ApplicationDbContext dbContext;
        private readonly OrderUtilities orderUtilities;
        private readonly IRepositoryModifierOptions modifierOptionsRepository;
        private readonly IRepositoryModifierGroups modifierGroupRepository;

        public BIDataAccess(ApplicationDbContext dbContext,
        OrderUtilities orderUtilities,
        IRepositoryModifierOptions modifierOptionsRepository,
        IRepositoryModifierGroups modifierGroupRepository)
        {
            this.dbContext = dbContext;
            this.orderUtilities = orderUtilities;
            this.modifierOptionsRepository = modifierOptionsRepository;
            this.modifierGroupRepository = modifierGroupRepository;
        }
        /// <summary>
        /// Example: a line with a Size group of one option and an Extras group of options Cheese
        /// and Bacon adds two rows, the Extras row holding "Cheese|Bacon"; a line with no modifiers
        /// adds one row with empty strings.
        /// </summary>
        public async Task CreateOrderDetailsStatistics(Order order)
        {
            // Passed unchanged to GetModifiersByGroupFromOrderDetail for every line.
            var useNameToPrint = false;
            var modifierGroup = "";
            var modifierOption = "";
            var isSaved = false;

            foreach (var orderDetail in order.OrderDetails)
            {
                var modifiers = await orderUtilities.GetModifiersByGroupFromOrderDetail(orderDetail, modifierOptionsRepository, modifierGroupRepository, useNameToPrint);
                // Groups are visited in ascending SortOrder; a null label keeps the group and
                // options from the previous group of this line (empty for the first), so that row
                // repeats those values.
                foreach (KeyValuePair<(string Label, int? SortOrder), IEnumerable<string>> item in modifiers.OrderBy(x => x.Key.SortOrder))
                {
                    if (item.Key.Label != null)
                    {
                        modifierGroup = item.Key.Label;
                        modifierOption = string.Join(OrderStatisticsConstants.OrderDetailModifierSeparator, item.Value);
                    }
                    // Each group row carries the line's full quantity, so summing quantities over
                    // rows counts a line once per group.
                    SaveOrderToStats(order, orderDetail, modifierGroup, modifierOption);
                    isSaved = true;
                }
                // Covers lines without modifier groups, which still need one row.
                if(!isSaved)
                {
                    SaveOrderToStats(order, orderDetail, modifierGroup, modifierOption);
                }
                
                // Reset per line so the next line doesn't inherit this line's group text.
                modifierGroup = "";
                modifierOption = "";
                isSaved = false;
            }
        }
        /// <summary>
        /// TakeAway becomes true only when Take_Away equals 1; null or any other value maps to
        /// false.
        /// </summary>
        private void SaveOrderToStats(Order order, OrderDetails orderDetail, string modifierGroup, string modifierOption)
        {
            var orderDetailStatistics = new OrderDetailStatistics
            {
                OrderId = order.Id,
                OrderDetailsId = orderDetail.Id,
                ProductName = orderDetail.ProductName,
                UnitPrice = orderDetail.Price,
                ModifierGroup = modifierGroup,
                ModifierOptions = modifierOption,
                ProductCategory = orderDetail.ProductCategory,
                Quantity = orderDetail.Quantity,
                TakeAway = order.Take_Away == 1,
                NumTable = order.numTable,
            };
            dbContext.OrderDetailStatistics.Add(orderDetailStatistics);
        }

        private class OrderStatisticsConstants
        {
            /// <summary>
            /// Joins the option names of one group into the ModifierOptions text.
            /// </summary>
            public const string OrderDetailModifierSeparator = "|";
        }
    }
}
