/*
 * Contract for importing products from an uploaded form file, returning a boolean that reports
 * success.
 */
namespace MenuOnlineFendanix.services.Import
{
    public interface IProductBulkImportHandler
    {
        Task<bool> Import(IFormFile file);
    }
}
