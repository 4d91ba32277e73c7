using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.Extensions.Primitives;
using System.Net.Mime;
using Microsoft.AspNetCore.Http;
using MenuOnlineFendanix.Repositories;
using MenuOnlineFendanix.BusinessLogic;
using System.Diagnostics.CodeAnalysis;
using StarMicronics.CloudPrnt;
using StarMicronics.CloudPrnt.CpMessage;

namespace MenuOnlineFendanix.Endpoints
{
    /// <summary>
    /// CloudPRNT endpoints. Printers POST to poll and GET to fetch the content of a job.
    /// </summary>
    public static class StarPrinterEndpoints
    {
        public static RouteGroupBuilder MapStarPrinter(this RouteGroupBuilder group)
        {
            group.MapGet("/", HandleGetAvailableJob);

            group.MapPost("/", HandlePollRequestFromPrinter);

            return group;
        }
        /// <summary>
        /// The job is written straight to the response stream instead of being returned as a result
        /// object, so an early return sends an empty 200.
        /// </summary>
        static async Task HandleGetAvailableJob(IHttpContextAccessor httpContextAccessor,
            PrinterBusinessLogicHandler businessLogic, int shopId)
        {
            var response = httpContextAccessor.HttpContext.Response;
            var request = httpContextAccessor.HttpContext.Request;

            // The output format to use when converting the print job
            String outputFormat = request.Query["type"];

            // Without a "type" query value there is no format to convert to. The check runs before
            // a job is requested, so no job is fetched for a request that cannot receive one.
            if (outputFormat == null)
            {
                // 200 OK with no content just states there are no jobs to return
                return;
            }

            // Get the next print job, if available
            byte[] printJob = await businessLogic.GetNextPrintJobIfAvailable
                (PrinterType.StarMicronics);

            if (printJob == null)
            {
                // 200 OK with no content just states there are no jobs to return
                return;

            }

            // Convert to the desired output format
            response.ContentType = outputFormat;
            // The content type is set before conversion because headers are sent once the body is
            // written. The same requested type names both the header and the conversion target.
            Document.Convert(printJob, CloudPrintConstants.MarkupPrintType,
                response.BodyWriter.AsStream(), outputFormat);
        }

        static async Task<string> HandlePollRequestFromPrinter
            ([Microsoft.AspNetCore.Mvc.FromBody] Object payload, IHttpContextAccessor httpContextAccessor,
            StarPrinterBusinessLogic businessLogic, int shopId)
        {
            // Check that a payload was received
            var json = payload?.ToString();
            // A missing body is answered with 400 and an empty string.
            if (json == null)
            {
                httpContextAccessor.HttpContext.Response.StatusCode = 400;
                return string.Empty;            
            }

            // Binding to Object gives a JsonElement, whose ToString yields the raw JSON text that
            // PollRequest parses.
            PollRequest pollRequest = PollRequest.FromJson(json);

            // Handle the request
            string response = await businessLogic.HandleCloudPrintPollRequest(pollRequest);

            // return the response
            httpContextAccessor.HttpContext.Response.StatusCode = 200;
            return response;

        }

    }
}
