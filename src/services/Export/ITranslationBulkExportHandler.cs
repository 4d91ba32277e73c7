/*
 * Translation export contract: either a full export to a memory stream, or adding translation
 * worksheets to an EPPlus ExcelPackage that the caller supplies.
 */
using OfficeOpenXml;

namespace MenuOnlineFendanix.services.Export
{
    public interface ITranslationBulkExportHandler
    {
        Task<MemoryStream> Export();
        Task AddTranslationWorksheets(ExcelPackage excelPackage);
    }
}
