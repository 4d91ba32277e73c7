/*
 * Lists the two printer command families that an IPrinterBusinessLogic implementation can declare
 * through SupportedPrinterType.
 */
using MenuOnlineFendanix.Entities;

namespace MenuOnlineFendanix.BusinessLogic
{
    public enum PrinterType
    {
        StarMicronics,
        ESCPOSCompatible
    }
}
