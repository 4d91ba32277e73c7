/*
 * Implements the Star Micronics CloudPRNT side of printing: it answers printer polls and renders
 * orders as Star Document Markup text. A poll reports a job as ready when any Requested order
 * falls inside the time window. It also lists the output media types that the CloudPRNT library
 * derives from the markup type. GetNextPrinterCommands fills a ticket template from an
 * OrderCollection with the date, order number, table, service mode, customer name, one block per
 * order line and the total, and returns the result as UTF-8 bytes. Products and modifier groups
 * are looked up in repositories while each line is built.
 */
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using Microsoft.IdentityModel.Tokens;
using StarMicronics.CloudPrnt;
using StarMicronics.CloudPrnt.CpMessage;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MenuOnlineFendanix.BusinessLogic
{
    public class StarPrinterBusinessLogic : IPrinterBusinessLogic
    {
        private readonly IOrdersDataAccess ordersDataAccess;
        private readonly IRepositoryModifierOptions modifierOptionsRepository;
        private readonly IRepositorySiteSettings siteSettingsRepository;
        private readonly IRepositoryProducts productsRepository;
        private readonly IRepositoryModifierGroups modifierGroupRepository;
        private readonly OrderUtilities orderUtilities;

        public PrinterType SupportedPrinterType => PrinterType.StarMicronics;

        public StarPrinterBusinessLogic(IOrdersDataAccess ordersDataAccess, IRepositoryModifierOptions modifierOptionsRepository,
            IRepositorySiteSettings siteSettingsRepository, IRepositoryProducts productsRepository,
            IRepositoryModifierGroups modifierGroupRepository,
            OrderUtilities orderUtilities)
        {
            this.ordersDataAccess = ordersDataAccess;
            this.modifierOptionsRepository = modifierOptionsRepository;
            this.siteSettingsRepository = siteSettingsRepository;
            this.productsRepository = productsRepository;
            this.modifierGroupRepository = modifierGroupRepository;
            this.orderUtilities = orderUtilities;
        }

        public async Task<string?> HandleCloudPrintPollRequest(PollRequest request)
        {
            System.Console.WriteLine("Received CloudPRNT request from {0}, status: {1}", request.printerMAC, request.statusCode);

            // jobReady only signals that a job exists; the ticket content is built on a separate
            // call to GetNextPrinterCommands.
            var pollResponse = new PollResponse
            {
                jobReady = await HasOrdersToPrint(),
                mediaTypes = new List<string>()
            };

            // The listed media types are the formats the library can produce from the markup
            // source type, so the printer can pick one it supports.
            pollResponse.mediaTypes.AddRange(Document.GetOutputTypesFromType(CloudPrintConstants.MarkupPrintType));

            var responseBody = Newtonsoft.Json.JsonConvert.SerializeObject(pollResponse);

            return responseBody;
        }

        private async Task<bool> HasOrdersToPrint()
        {
            var minDate = GetMinimumDateForNextOrder();
            // This checks every Requested order in the window, regardless of table, so jobReady is
            // true whenever at least one such order exists.
            var requestedOrders = await this.ordersDataAccess.GetOrdersByStatusForPrinting(OrderStatus.Requested, minDate);

            return requestedOrders.Any();
        }

        private DateTime GetMinimumDateForNextOrder()
        {
            return DateTime.UtcNow.AddHours(OrderConstants.ProcessableOrderHoursOffset);
        }

        /// <summary>
        /// Wraps a single order in a one-element OrderCollection so that both overloads share the
        /// same rendering path.
        /// </summary>
        public async Task<byte[]> GetNextPrinterCommands(Order order)
        {
            var orders = new OrderCollection();
            orders.SetOrders(new Order[] { order });

            var result = await GetNextPrinterCommands(orders);

            return result;
        }
        public async Task<byte[]> GetNextPrinterCommands(OrderCollection orders)
        {
            // Magnify factor for width and height from the site settings; "1" (normal size) when there are none.
            var printFontSize = (await siteSettingsRepository.GetAll())?.PrintFontSize.ToString();

            // Names in braces are placeholders filled by the string Replace calls below. The
            // bracketed tags are Star markup commands: magnify scales the characters, column
            // aligns text to the left, and cut feeds the paper and makes a partial cut.
            var template = @"
[magnify: width {printFontSize}; height {printFontSize}]
{OrderDate}
N.Order {OrderID}
{numTable}
{TakeAway}
Name: {CustomerName}
-------
{AllProductsMarkup}
[column: left Total €{Total}]
[cut: feed; partial]";

            template = template.Replace("{printFontSize}", printFontSize ?? "1");

            // Get the product markups
            string totalPriceString = orders.TotalPrice.GetValueOrDefault().ToString("F2");
            // Product blocks are built from orders.OrderDetails before the template is filled, and
            // each block may trigger repository lookups.
            var AllProductsMarkup = await GetOrderProductMarkupsForTicket(orders.OrderDetails);

            // A null TakeAway counts as false and prints 'Take In'.
            var takeAway = orders.TakeAway.GetValueOrDefault() ? "Take Away" : "Take In";

            // Asignar el número de mesa si es en local
            var numTable = "";
            // A table number of zero or below leaves the table line empty; table 7 prints
            // 'Num.Table 7'.
            if (orders.NumTable > 0)
            {
                numTable = "Num.Table " + orders.NumTable.ToString();
            }


            // The stored timestamp is treated as UTC, converted using the Windows zone ID 'Romance
            // Standard Time', and formatted as day-month-year with 24-hour time.
            // FindSystemTimeZoneById throws if the host cannot resolve that ID. The total uses the
            // 'F2' format, so 12.5 prints as 12.50 with the current culture's decimal separator.
            var printMarkup = template
                .Replace("{OrderDate}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(
                    orders.Timestamp.GetValueOrDefault(), DateTimeKind.Utc),
                    TimeZoneInfo.FindSystemTimeZoneById("Romance Standard Time")).ToString("dd-MM-yyyy HH:mm"))
                .Replace("{OrderID}", orders.OrderId.ToString())
                .Replace("{numTable}", numTable)
                .Replace("{CustomerName}", orders.ClientName)
                .Replace("{TakeAway}", takeAway)
                .Replace("{AllProductsMarkup}", AllProductsMarkup)
                .Replace("{Total}", totalPriceString);

            // Encoding as UTF-8 keeps the euro sign and accented names intact in the bytes sent to
            // the printer.
            return Encoding.UTF8.GetBytes(printMarkup);
        }

        private async Task<string> GetOrderProductMarkupsForTicket(IEnumerable<OrderDetails> orderDetails)
        {
            string lineSeparator = "---";
            var productMarkups = new List<string>();

            foreach (var orderDetail in orderDetails)
            {
                var modifiers = string.Empty;

                string productMarkup = @"
{ProductCategory}: [column: left {Product_Name}; indent 0]
{AllVariantsAndModifiers}";


                // Determinar en número de carácteres de la columna 'productCategory' [MAX=15]
                var productCategory = orderDetail.ProductCategory.Length > BusinessLogicConstants.PrinterConstants.ProductCategoryTicketMaxLength ? orderDetail.ProductCategory.Substring(0, BusinessLogicConstants.PrinterConstants.ProductCategoryTicketMaxLength) : orderDetail.ProductCategory;
                // Categories longer than ProductCategoryTicketMaxLength are cut to that many
                // characters; shorter ones pass through unchanged.
                productMarkup = productMarkup.Replace("{ProductCategory}", productCategory);


                // Each order line triggers its own repository lookup by name, and a product found
                // there supplies the printed name.
                var product = await productsRepository.FindByName(orderDetail.ProductName);

                // Condición de que se renombren los productos para el ticket o para mostrar y que se mantengan los que estan
                string productName = orderDetail.ProductName ?? string.Empty;
                if (product != null)
                {
                    // The printed name is chosen in this order: NameToPrint, then the catalogue
                    // Name, then the name stored on the order line. When no product matches, the
                    // order-line name is used, or an empty string if that is null.
                    productName = product.NameToPrint ?? product.Name ?? orderDetail.ProductName ?? "Error 823XTPI";
                }

                // The quantity is appended only when it is above 1: 'Burger' with quantity 3
                // prints 'Burger x 3', while quantity 1 prints just 'Burger'.
                if (orderDetail.Quantity > 1)
                    productName = productName + " x " + orderDetail.Quantity;

                productMarkup = productMarkup.Replace("{Product_Name}", productName);

                productMarkup = productMarkup.Replace("{lineSeparator}", lineSeparator);
                lineSeparator = "---";

                // Lines without modifiers get an empty modifier section, because modifiers stays
                // an empty string.
                if (orderDetail.OrderDetailModifier.Any())
                {
                    var modifiersByGroup = await GetModifiersByGroupFromOrderDetail(orderDetail);

                    // Groups print in SortOrder order, and a null SortOrder sorts before any
                    // number under the default comparer. Each group prints its label at indent 20,
                    // then one option per line at indent 22, followed by a line break.
                    foreach (var modifierGroup in modifiersByGroup.OrderBy(g => g.Key.SortOrder))
                    {
                        modifiers += "[column: left {GroupLabel}; indent 20]".Replace("{GroupLabel}", modifierGroup.Key.Label);
                        modifiers += Environment.NewLine;

                        modifiers += string.Join(Environment.NewLine, modifierGroup.Value.Select(modifierName =>
                            "[column: left {ModifierName}; indent 22]".Replace("{ModifierName}", modifierName)));

                        modifiers += Environment.NewLine;
                    }
                }

                productMarkup = productMarkup.Replace("{AllVariantsAndModifiers}", modifiers);

                productMarkups.Add(productMarkup);
            }

            // Blocks are joined with Environment.NewLine, so the line separator depends on the
            // host operating system.
            var productMarkupsString = string.Join(Environment.NewLine, productMarkups);

            return productMarkupsString;
        }

        private Task<IDictionary<(string Label, int? SortOrder), IEnumerable<string>>> GetModifiersByGroupFromOrderDetail(OrderDetails orderDetail)
        {
            // The grouping is delegated to OrderUtilities, which receives this class's modifier
            // option and modifier group repositories.
            return orderUtilities.GetModifiersByGroupFromOrderDetail(orderDetail, modifierOptionsRepository, modifierGroupRepository, true);
        }
    }
}
