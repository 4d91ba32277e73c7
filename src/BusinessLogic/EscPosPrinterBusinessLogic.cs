/*
 * Turns an order, or a collection of orders, into one ESC/POS byte stream for an Epson-compatible
 * printer. Nothing is sent to a device here. The public overload builds a header with the local
 * date and time, order number, table, take-away mode and client name. It then appends per-product
 * blocks from GetOrderProductMarkupsForTicket, which looks up print names in the product
 * repository and groups modifiers through OrderUtilities. The stream ends with the total, a beep
 * and a partial cut. The single-order overload wraps its order in an OrderCollection, so both
 * overloads share the same layout.
 */
using ESCPOS_NET;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using Microsoft.AspNetCore.Http.Features;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using System.Collections;
using EscPosClientTests;

namespace MenuOnlineFendanix.BusinessLogic;

public class EscPosPrinterBusinessLogic : IPrinterBusinessLogic
{
    /// <summary>
    /// This field and the modifier group repository are not queried here; they are passed through
    /// to OrderUtilities for the modifier lookup.
    /// </summary>
    private readonly IRepositoryModifierOptions modifierOptionsRepository;
    private readonly IRepositoryModifierGroups modifierGroupRepository;
    /// <summary>
    /// Used only to resolve the print name of each ordered product.
    /// </summary>
    private readonly IRepositoryProducts productsRepository;
    private readonly OrderUtilities orderUtilities;

    /// <summary>
    /// Reports which printer type this implementation produces commands for.
    /// </summary>
    public PrinterType SupportedPrinterType => PrinterType.ESCPOSCompatible;

    public EscPosPrinterBusinessLogic(IRepositoryModifierOptions modifierOptionsRepository, IRepositoryModifierGroups modifierGroupRepository, IRepositoryProducts productsRepository, OrderUtilities orderUtilities)
    {
        this.modifierOptionsRepository = modifierOptionsRepository;
        this.modifierGroupRepository = modifierGroupRepository;
        this.productsRepository = productsRepository;
        this.orderUtilities = orderUtilities;
    }

    /// <summary>
    /// Wraps the single order with SetOrders so that it goes through the collection overload
    /// unchanged.
    /// </summary>
    public async Task<byte[]> GetNextPrinterCommands(Order order)
    {
        var orders = new OrderCollection();
        orders.SetOrders(new Order[] { order });

        return await GetNextPrinterCommands(orders);
    }

    public async Task<byte[]> GetNextPrinterCommands(OrderCollection orders)
    {
        // Each emitter call returns a byte array of commands; ByteSplicer.Combine joins them in
        // argument order.
        EPSON e = new EPSON();

        var cdt = orders.Timestamp;
        var zoneInfoDt = TimeZoneInfo.FindSystemTimeZoneById("Romance Standard Time");
        // The timestamp is treated as UTC whatever its Kind, and a null timestamp becomes
        // DateTime.MinValue. For example, 10:15 UTC during summer time prints as 12:15 in this
        // zone.
        var convertedDt = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(cdt.GetValueOrDefault(), DateTimeKind.Utc), zoneInfoDt);
        var cdtStr = convertedDt.ToString("dd-MM-yyyy HH:mm");
        
        // With OrderId 42 and NumTable 3 the line reads "N. 42 Table: 3". When NumTable is 0 or
        // below the table part is empty, which leaves a trailing space.
        string orderIdStr = "N. " + orders.OrderId;
        string tableNumberStr = "";
        if (orders.NumTable > 0)
            tableNumberStr = "Table: " + orders.NumTable;
        
        // Any value other than true prints "Take In".
        string takeAwayStr = orders.TakeAway == true ? "Take Away" : "Take In";
        string clientName  = "Name: " + orders.ClientName;
        
        // A null total prints as "0.00". F2 uses the current culture, so the decimal separator can
        // be a comma.
        string totalPriceString = orders.TotalPrice.GetValueOrDefault().ToString("F2");

        // Styles are reset to None before DoubleWidth is set, so flags from earlier sections do
        // not carry over. The code page switch comes right before the total, so the extra byte
        // appended to it is read in PC858.
        var receipt = ByteSplicer.Combine(
            e.LeftAlign(),
            e.SetStyles(PrintStyle.None),
            e.SetStyles(PrintStyle.DoubleWidth),
            e.PrintLine(cdtStr),
            e.PrintLine(string.Empty),
            e.PrintLine(orderIdStr + " " + tableNumberStr),
            e.PrintLine(takeAwayStr),
            e.PrintLine(clientName),
            e.PrintLine(string.Empty),
            e.SetStyles(PrintStyle.None),
            await GetOrderProductMarkupsForTicket(e, orders.OrderDetails),
            e.SetStyles(PrintStyle.None),
            e.SetStyles(PrintStyle.DoubleWidth),
            e.PrintLine(string.Empty),
            e.LeftAlign(),
            e.CodePage(ESCPOS_NET.Emitters.CodePage.PC858_EURO),
            e.Print(totalPriceString).Concat(new byte[] { 0xd5 } ).ToArray(),
            e.PrintLine(string.Empty),
            EscPosExtensions.Beep(5, 50),
            e.PartialCutAfterFeed(3));

        return receipt;
    }

    /// <summary>
    /// Appends the commands for each order line in turn. bytesToSend starts as null, so an empty
    /// orderDetails returns null to the caller's Combine.
    /// </summary>
    private async Task<byte[]> GetOrderProductMarkupsForTicket(EPSON e, IEnumerable<OrderDetails> orderDetails)
    {
        byte[]? bytesToSend = null;
        foreach (var orderDetail in orderDetails)
        {
            // The category is cut to the configured maximum length. If the limit were 10,
            // "Hamburguesas" would print as "Hamburgues".
            string categoryNameForTicket = orderDetail.ProductCategory.Length > BusinessLogicConstants.PrinterConstants.ProductCategoryTicketMaxLength ? orderDetail.ProductCategory.Substring(0, BusinessLogicConstants.PrinterConstants.ProductCategoryTicketMaxLength) : orderDetail.ProductCategory;

            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.PrintLine(string.Empty));
            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.SetStyles(PrintStyle.DoubleHeight | PrintStyle.DoubleWidth));
            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.PrintLine(categoryNameForTicket));

            // One repository lookup runs for each order line, matched by product name.
            var detectedProduct = await productsRepository.FindByName(orderDetail.ProductName);

            var productNameToPrint = orderDetail.ProductName ?? string.Empty;
            if (detectedProduct != null)
            {
                // The fallback order is the product's NameToPrint, then its Name, then the name
                // stored on the order line, then a fixed error text.
                productNameToPrint = detectedProduct.NameToPrint ?? detectedProduct.Name ?? orderDetail.ProductName ?? "Error 823XTPI";
            }

            // The quantity is written with Print rather than PrintLine, so "x2" and the enlarged
            // product name share one printed line.
            var quantity = "x" + orderDetail.Quantity.ToString();
            bytesToSend = ByteSplicer.Combine( bytesToSend,
                                              e.SetStyles(PrintStyle.None));
            bytesToSend = ByteSplicer.Combine( bytesToSend,
                                              e.SetStyles(PrintStyle.DoubleWidth));
            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.Print(quantity));
            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.SetStyles(PrintStyle.None));
            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.SetStyles(PrintStyle.DoubleHeight | PrintStyle.DoubleWidth));
            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.PrintLine(productNameToPrint));

            // Modifier output, including the style switch, is emitted only when the line has
            // modifiers.
            if (orderDetail.OrderDetailModifier.Any())
            {
                bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.SetStyles(PrintStyle.None));
                bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.SetStyles(PrintStyle.DoubleWidth));

                var modifiersForTicket = await GetModifiersByGroupFromOrderDetail(orderDetail);

                // Groups print by SortOrder, and groups with a null SortOrder sort first.
                var modifierGroupOrdered = modifiersForTicket.OrderBy(g => g.Key.SortOrder);
                foreach (var modifierGroup in modifierGroupOrdered)
                {
                    // A group labelled "Salsa" with names ["Ketchup", ""] prints "Salsa: " and
                    // then "->Ketchup". Blank names are skipped.
                    bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.PrintLine(modifierGroup.Key.Label + ": "));
                    var modifierNames = modifierGroup.Value.ToList();

                    foreach (var modifierName in modifierNames)
                    {
                        if (!string.IsNullOrWhiteSpace(modifierName))
                        {
                            bytesToSend = ByteSplicer.Combine(bytesToSend,
                                              e.PrintLine("->" + modifierName));
                        }
                    }   
                }
            }
        }

        return bytesToSend;
    }

    /// <summary>
    /// Passes this class's injected repositories to OrderUtilities along with a fixed true flag.
    /// </summary>
    private Task<IDictionary<(string Label, int? SortOrder), IEnumerable<string>>> GetModifiersByGroupFromOrderDetail(OrderDetails orderDetail)
    {
        return orderUtilities.GetModifiersByGroupFromOrderDetail(orderDetail, modifierOptionsRepository, modifierGroupRepository, true);
    }
}
