/*
 * Contract for turning one order or a whole order collection into printer command bytes, for the
 * printer type that the implementation declares.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.BusinessLogic
{
    public interface IPrinterBusinessLogic
    {
        PrinterType SupportedPrinterType { get; }
        Task<byte[]> GetNextPrinterCommands(Order order);
        Task<byte[]> GetNextPrinterCommands(OrderCollection orders);
    }
}
