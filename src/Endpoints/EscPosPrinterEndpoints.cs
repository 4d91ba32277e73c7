/*
 * Serves the next queued print job for ESC/POS-compatible printers as raw bytes through a single
 * GET route.
 */
using AutoMapper;
using ESCPOS_NET;
using MenuOnlineFendanix.BusinessLogic;
using Microsoft.AspNetCore.Mvc;
namespace MenuOnlineFendanix.Endpoints
{
    public static class EscPosPrinterEndpoints
    {

        public static RouteGroupBuilder MapEscPosPrinter(this RouteGroupBuilder group)
        {
            group.MapGet("/", GetTicketCommands);

            return group;

            static async Task<IResult> GetTicketCommands(PrinterBusinessLogicHandler businessLogic, int shopId)
            {
                var data = await businessLogic.GetNextPrintJobIfAvailable(PrinterType.ESCPOSCompatible);

                // When no job is pending, the route returns 204 with an empty body instead of a
                // file.
                if (data is null)
                {
                    return TypedResults.NoContent();
                }

                // The octet-stream content type sends the job bytes as plain binary.
                return Results.File(data, "application/octet-stream");
            }
        }

    }
}
