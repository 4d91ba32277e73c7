/*
 * Translation import contract that takes either an uploaded form file or an already opened EPPlus
 * ExcelPackage, each returning a boolean result.
 */
using OfficeOpenXml;

namespace MenuOnlineFendanix.services.Import
{
    public interface ITranslationBulkImportHandler
    {
        Task<bool> Import(IFormFile file);
        public Task<bool> Import(ExcelPackage workbook);
    }
}
