/*
 * Reads an uploaded Excel workbook of menu translations and passes them on as one batch.
 * Import(IFormFile) buffers the upload and opens it as an ExcelPackage; Import(ExcelPackage) then
 * requires five named sheets and sends each through HandleWorksheet. HandleWorksheet reads the
 * language codes from the sheet's header row, then hands every data row to HandleEntityRow.
 * HandleEntityRow turns a row into one TranslationDTO per language and collects them into a single
 * TranslationBulkImportDTO. That DTO reaches the business logic only after all five sheets are
 * read.
 */
using MenuOnlineFendanix.BusinessLogic.Import;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Utilities;
using OfficeOpenXml;

namespace MenuOnlineFendanix.services.Import
{
    public class TranslationBulkImportHandler : ITranslationBulkImportHandler
    {
        /// <summary>
        /// Receives the finished TranslationBulkImportDTO once every worksheet has been collected.
        /// </summary>
        private readonly TranslationBulkImportBusinessLogic importBusinessLogic;

        public TranslationBulkImportHandler(TranslationBulkImportBusinessLogic importBusinessLogic)
        {
            this.importBusinessLogic = importBusinessLogic;
        }

        /// <summary>
        /// Returns false, without calling the business logic, when the workbook lacks a required
        /// sheet or one of them is empty.
        /// </summary>
        public async Task<bool> Import(IFormFile file)
        {
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            // CopyToAsync leaves the position at the end, so the package would otherwise read from
            // there and find no data.
            stream.Position = 0;

            using var package = new ExcelPackage(stream);
            return await Import(package);
        }

        private void HandleWorksheet(
            ExcelWorksheet worksheet,
            TranslationBulkImportDTO importDto,
            TranslationEntityType entityType,
            Action<CustomExcelRow, TranslationBulkImportDTO, List<string>, TranslationEntityType> handleRowMethod,
            int rowOffset = 2,
            int columnOffset = 0
        )
        {
            // Modifier-group sheets have only a name column per language, so their header is read
            // one column at a time instead of in name/description pairs.
            var languageCodes = ReadLanguageCodes(worksheet, entityType != TranslationEntityType.ModifierGroup);
            // Row 1 is the header read above, so data starts at rowOffset 2 and runs to the last
            // used row.
            for (var row = rowOffset; row <= worksheet.Dimension.Rows; row++)
            {
                var excelRow = worksheet.Cells[row, 1, row, worksheet.Dimension.Columns];
                var customRow = new CustomExcelRow(excelRow, row);

                handleRowMethod(customRow, importDto, languageCodes, entityType);
            }
        }

        private List<string> ReadLanguageCodes(ExcelWorksheet worksheet, bool hasDescriptionColumn = true)
        {
            var languageCodes = new List<string>();

            var headerRow = 1;
            var firstColumn = 1;
            var row = worksheet.Cells[headerRow, firstColumn, headerRow, worksheet.Dimension.Columns];
            var customRow = new CustomExcelRow(row, headerRow);
            var i = 1;
            // Index 0 holds the entity-name column, so language headers start at index 1.
            var code = customRow.GetTextValue(i);
            // Reading stops at the first blank or one-character header, so a gap in the header
            // drops every language after it.
            while (!string.IsNullOrWhiteSpace(code) && code.Length >= 2)
            {
                languageCodes.Add(code.Substring(0, 2));
                // Example with descriptions: "English" at index 1 and "French" at index 3 give
                // ["En", "Fr"]. Without descriptions the next language header sits at the very
                // next index.
                i = hasDescriptionColumn ? i + 2 : i + 1;
                code = customRow.GetTextValue(i);
            }
            return languageCodes;
        }

        private void HandleEntityRow(
            CustomExcelRow row,
            TranslationBulkImportDTO importDto,
            List<string> languageCodes,
            TranslationEntityType entityType)
        {
            var translations = TransformTranslationRow(row, entityType, languageCodes, entityType != TranslationEntityType.ModifierGroup);
            if (translations != null && translations.Any())
            {
                importDto.Translations.AddRange(translations);
            }
        }

        /// <summary>
        /// Columns are consumed in the same order ReadLanguageCodes walked the header. The entity
        /// name comes first, then a name and, if present, a description for each language, so the
        /// list order decides which language a cell belongs to.
        /// </summary>
        private static List<TranslationDTO> TransformTranslationRow(CustomExcelRow value, TranslationEntityType entityType, List<string> languageCodes, bool hasDescription = true)
        {
            ArgumentNullException.ThrowIfNull(nameof(value));
            var translationDTOs = new List<TranslationDTO>();

            var i = 0;
            var entityName = value.GetTextValue(i++);
            foreach (var languageCode in languageCodes)
            {
                var translationDTO = new TranslationDTO()
                {
                    EntityName = entityName,
                    TranslatedName = value.GetTextValue(i++),
                    TranslatedDescription = hasDescription ? value.GetTextValue(i++) : null,
                    TranslationEntityType = entityType,
                    LanguageCode = languageCode,
                    EntityText = entityName
                };

                // A language with both its name and description blank is left out, so empty cells
                // add no translation.
                if (!string.IsNullOrWhiteSpace(translationDTO.TranslatedName) || !string.IsNullOrWhiteSpace(translationDTO.TranslatedDescription))
                {
                    translationDTOs.Add(translationDTO);
                }
            }
            return translationDTOs;
        }

        public async Task<bool> Import(ExcelPackage package)
        {

            var packageDto = new TranslationBulkImportDTO();

            var productTranslationWorkSheet = package.Workbook.Worksheets["Translation Products"];
            var modifierGroupTranslationWorkSheet = package.Workbook.Worksheets["Translation Modifier Groups"];
            var modifierOptionTranslationWorkSheet = package.Workbook.Worksheets["Translation Modifier Options"];
            var variantsTranslationWorkSheet = package.Workbook.Worksheets["Translation Variants"];
            var categoriesTranslationWorkSheet = package.Workbook.Worksheets["Translation Categories"];

            // A workbook that lacks one of these sheets, or holds an empty one, is not imported, so
            // the stored translations stay as they are.
            if (new[] { productTranslationWorkSheet, modifierGroupTranslationWorkSheet, modifierOptionTranslationWorkSheet, variantsTranslationWorkSheet, categoriesTranslationWorkSheet }
                .Any(worksheet => worksheet?.Dimension == null))
            {
                return false;
            }

            // Every sheet adds to the same packageDto, so the Translations list ends up holding
            // products, modifier groups, modifier options, variants and categories, in that order.
            HandleWorksheet(productTranslationWorkSheet, packageDto, TranslationEntityType.Product, HandleEntityRow, 2, 0);
            HandleWorksheet(modifierGroupTranslationWorkSheet, packageDto, TranslationEntityType.ModifierGroup, HandleEntityRow, 2, 0);
            HandleWorksheet(modifierOptionTranslationWorkSheet, packageDto, TranslationEntityType.ModifierOption, HandleEntityRow, 2, 0);
            HandleWorksheet(variantsTranslationWorkSheet, packageDto, TranslationEntityType.Variant, HandleEntityRow, 2, 0);
            HandleWorksheet(categoriesTranslationWorkSheet, packageDto, TranslationEntityType.Category, HandleEntityRow, 2, 0);

            // Called only after all five sheets are parsed, so the business logic receives the
            // whole batch at once.
            await importBusinessLogic.Import(packageDto);

            return true;
        }
    }
}
