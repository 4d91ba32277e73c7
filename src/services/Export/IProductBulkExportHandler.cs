/*
 * Contract that asynchronously produces a product export as an in-memory stream.
 */
namespace MenuOnlineFendanix.services.Export
{
    public interface IProductBulkExportHandler
    {
        Task<MemoryStream> Export();
    }
}
