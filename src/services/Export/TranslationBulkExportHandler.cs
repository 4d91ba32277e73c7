/*
 * Builds an Excel workbook of translations for products, modifier groups, modifier options,
 * variants and categories, and returns it as an in-memory stream. Export creates the package, and
 * AddTranslationWorksheets adds five sheets and loads every entity and translation once through
 * GetExportData. It fills each sheet the same way: a header row from AddLanguageCodesColumns, then
 * one row per entity, with translations found by matching their entity text to the entity's name.
 * Each language takes two columns, except on the modifier group sheet, and missing translations
 * leave blank cells aligned with the header.
 */
using AutoMapper;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using OfficeOpenXml;

namespace MenuOnlineFendanix.services.Export
{
    public class TranslationBulkExportHandler : ITranslationBulkExportHandler
    {
        private readonly IRepositoryProducts _repositoryProducts;
        private readonly IRepositoryCategories _repositoryCategories;
        private readonly IRepositoryModifierGroups _repositoryModifierGroups;
        private readonly IRepositoryModifierOptions _repositoryModifierOptions;
        private readonly IRepositoryVariants _repositoryVariants;
        private readonly IRepositoryTranslations _repositoryTranslations;
        private readonly IMapper _mapper;

        public TranslationBulkExportHandler(IRepositoryProducts repositoryProducts, IRepositoryCategories repositoryCategories, IRepositoryModifierGroups repositoryModifierGroups, IRepositoryModifierOptions repositoryModifierOptions, IRepositoryVariants repositoryVariants, IRepositoryTranslations repositoryTranslations, IMapper mapper)
        {
            _repositoryProducts = repositoryProducts;
            _repositoryCategories = repositoryCategories;
            _repositoryModifierGroups = repositoryModifierGroups;
            _repositoryModifierOptions = repositoryModifierOptions;
            _repositoryVariants = repositoryVariants;
            _repositoryTranslations = repositoryTranslations;
            _mapper = mapper;
        }

        /// <summary>
        /// Writes the workbook into a new MemoryStream through SaveAs and rewinds it to position 0
        /// so the caller reads from the start. The stream is not disposed here; it belongs to the
        /// caller.
        /// </summary>
        public async Task<MemoryStream> Export()
        {
            var stream = new MemoryStream();
            stream.Position = 0;

            using (var package = new ExcelPackage(stream))
            {
                await AddTranslationWorksheets(package);
                package.SaveAs(stream);
                stream.Position = 0;
            }

            return stream;
        }

        /// <summary>
        /// Loads all rows from each repository, one awaited call after another, and maps them.
        /// Nothing is filtered, so every entity and translation is available to the sheets.
        /// </summary>
        private async Task<TranslationsBulkExportDTO> GetExportData()
        {
            var exportDto = new TranslationsBulkExportDTO();
            exportDto.Entities.Products = _mapper.Map<List<ProductDTO>>(await _repositoryProducts.GetAll());
            exportDto.Entities.Variants = _mapper.Map<List<VariantDTO>>(await _repositoryVariants.GetAll());
            exportDto.Entities.ModifierGroups = _mapper.Map<List<ModifierGroupDTO>>(await _repositoryModifierGroups.GetAll());
            exportDto.Entities.ModifierOptions = _mapper.Map<List<ModifierOption>>(await _repositoryModifierOptions.GetAll());
            exportDto.Entities.Categories = _mapper.Map<List<CategoryDTO>>(await _repositoryCategories.GetAll());
            exportDto.Translations = _mapper.Map<List<TranslationDTO>>(await _repositoryTranslations.GetAll());
            return exportDto;
        }

        /// <summary>
        /// Writes the header row from column 2 onward; column 1 holds the source text. Modifier
        /// groups get one column per language and every other type gets two. Example: codes ["de",
        /// "fr"] give a product sheet B "de Name", C "de Description", D "fr Name", E "fr
        /// Description", and a modifier group sheet B "de Label", C "fr Label".
        /// </summary>
        private void AddLanguageCodesColumns(ExcelWorksheet workSheet, TranslationEntityType entityType, List<string> languageCodes)
        {
            int col = 1;
            int row = 1;
            foreach (var item in languageCodes)
            {
                if (entityType == TranslationEntityType.ModifierGroup)
                {
                    col++;
                    workSheet.Cells[row, col].Value = item + " Label";
                }
                else
                {
                    col++;
                    workSheet.Cells[row, col].Value = item + " Name";
                    col++;
                    workSheet.Cells[row, col].Value = item + " Description";
                }
            }
        }

        /// <summary>
        /// Adds five sheets and writes cells only; saving is left to the caller. Tabs appear in the
        /// order they are added here, which differs from the order in which the sheets are filled
        /// below.
        /// </summary>
        public async Task AddTranslationWorksheets(ExcelPackage package)
        {
            var modifierGroupsWorksheet = package.Workbook.Worksheets.Add("Translation Modifier Groups");
            var modifierOptionsWorksheet = package.Workbook.Worksheets.Add("Translation Modifier Options");
            var variantWorksheet = package.Workbook.Worksheets.Add("Translation Variants");
            var categoryWorksheet = package.Workbook.Worksheets.Add("Translation Categories");
            var productWorksheet = package.Workbook.Worksheets.Add("Translation Products");
            var exportData = await GetExportData();
            // Language columns come only from codes that occur in at least one translation, sorted
            // so every sheet shares the same column order. With no translations, only
            // the source column is written.
            var languageCodes = exportData.Translations.Select(x => x.LanguageCode).Distinct().OrderBy(x => x).ToList();
            int row = 1;
            int col = 1;
            // Row 1, column 1 is the header for the source text; data rows start at row 2.
            productWorksheet.Cells[row, col].Value = "Name";
            AddLanguageCodesColumns(productWorksheet, TranslationEntityType.Product, languageCodes);

            row++;
            // Each product gets its own row, in loaded order; products with equal names get
            // identical translation cells.
            foreach (var product in exportData.Entities.Products) //product names
            {
                col = 1;
                productWorksheet.Cells[row, col].Value = product.Name;
                // Translations are tied to products by name, not by id. The type must be Product
                // and EntityText must equal the name ignoring case, so a translation for "pizza"
                // fills the row for "Pizza".
                var productTrans = exportData.Translations.Where(x => x.TranslationEntityType == TranslationEntityType.Product
                && string.Equals(x.EntityText, product.Name, StringComparison.OrdinalIgnoreCase)).ToList();
                if (productTrans != null)
                {
                    foreach (var languageCode in languageCodes)
                    {
                        // Language codes compare case-sensitively, matching how Distinct built the
                        // header. If several translations share a code, the first in the loaded
                        // list wins.
                        var entityTrans = productTrans.FirstOrDefault(x => x.LanguageCode == languageCode);
                        if (entityTrans != null)
                        {
                            col++;
                            productWorksheet.Cells[row, col].Value = entityTrans.TranslatedName;
                            col++;
                            productWorksheet.Cells[row, col].Value = entityTrans.TranslatedDescription;
                        }
                        else
                        {
                            // Skipping two columns keeps later languages under their headers.
                            // Example: codes [de, fr] with only a fr translation leave B and C
                            // empty and fill D and E.
                            col += 2;
                        }
                    }
                }

                row++;
            }

            // Both counters are reset so that this sheet also starts its header at row 1 and its
            // data at row 2.
            row = col = 1;
            modifierGroupsWorksheet.Cells[row, col].Value = "Label";
            AddLanguageCodesColumns(
                modifierGroupsWorksheet
                , TranslationEntityType.ModifierGroup, languageCodes);

            row++;
            foreach (var modifierGroup in exportData.Entities.ModifierGroups) //mod group labels
            {
                col = 1;
                modifierGroupsWorksheet.Cells[row, col].Value = modifierGroup.Label;
                // Modifier groups are matched by Label rather than Name, with the same
                // case-insensitive rule.
                var modifierGroupTrans = exportData.Translations.Where(x => x.TranslationEntityType == TranslationEntityType.ModifierGroup
                && string.Equals(x.EntityText, modifierGroup.Label, StringComparison.OrdinalIgnoreCase)).ToList();
                if (modifierGroupTrans != null)
                {
                    foreach (var languageCode in languageCodes)
                    {
                        var entityTrans = modifierGroupTrans.FirstOrDefault(x => x.LanguageCode == languageCode);
                        if (entityTrans != null)
                        {
                            // Only TranslatedName is written, under the single "<code> Label"
                            // column; TranslatedDescription is not exported for modifier groups.
                            col++;
                            modifierGroupsWorksheet.Cells[row, col].Value = entityTrans.TranslatedName;
                        }
                        else
                        {
                            // With one column per language, a missing translation advances by one
                            // column, not two.
                            col++;
                        }
                    }
                }

                row++;
            }

            
            row = col = 1;
            modifierOptionsWorksheet.Cells[row, col].Value = "Name";
            AddLanguageCodesColumns(modifierOptionsWorksheet
                , TranslationEntityType.ModifierOption
                , languageCodes);

            row++;
            
            // Modifier options follow the product layout: a name and a description per language,
            // and two columns skipped when a translation is missing.
            foreach (var modifierOption in exportData.Entities.ModifierOptions)
            { //mod option names
                col = 1;
                modifierOptionsWorksheet.Cells[row, col].Value = modifierOption.Name;
                var modifierOptionTrans = exportData.Translations.Where(x => x.TranslationEntityType == TranslationEntityType.ModifierOption
                && string.Equals(x.EntityText, modifierOption.Name, StringComparison.OrdinalIgnoreCase)).ToList();
                if (modifierOptionTrans != null)
                {
                    foreach (var languageCode in languageCodes)
                    {
                        var entityTrans = modifierOptionTrans.FirstOrDefault(x => x.LanguageCode == languageCode);
                        if (entityTrans != null)
                        {
                            col++;
                            modifierOptionsWorksheet.Cells[row, col].Value = entityTrans.TranslatedName;
                            col++;
                            modifierOptionsWorksheet.Cells[row, col].Value = entityTrans.TranslatedDescription;
                        }
                        else
                        {
                            col += 2;
                        }
                    }
                }

                row++;
            }

            // Variants use the same two-columns-per-language layout, matched by the Variant type
            // and the variant's name.
            row = col = 1;
            variantWorksheet.Cells[row, col].Value = "Name";
            AddLanguageCodesColumns(variantWorksheet
                , TranslationEntityType.Variant
                , languageCodes);

            row++;
            foreach (var variant in exportData.Entities.Variants)
            { // variant names
                col = 1;
                variantWorksheet.Cells[row, col].Value = variant.Name;
                var variantTrans = exportData.Translations.Where(x => x.TranslationEntityType == TranslationEntityType.Variant
                && string.Equals(x.EntityText, variant.Name, StringComparison.OrdinalIgnoreCase)).ToList();
                if (variantTrans != null)
                {
                    foreach (var languageCode in languageCodes)
                    {
                        var entityTrans = variantTrans.FirstOrDefault(x => x.LanguageCode == languageCode);
                        if (entityTrans != null)
                        {
                            col++;
                            variantWorksheet.Cells[row, col].Value = entityTrans.TranslatedName;
                            col++;
                            variantWorksheet.Cells[row, col].Value = entityTrans.TranslatedDescription;
                        }
                        else
                        {
                            col += 2;
                        }
                    }
                }

                row++;
            }

            // Categories are filled last, with the same layout and matching as products.
            row = col = 1;
            categoryWorksheet.Cells[row, col].Value = "Name";
            AddLanguageCodesColumns(categoryWorksheet
                , TranslationEntityType.Category
                , languageCodes);

            row++;
            foreach (var category in exportData.Entities.Categories)
            { // category names
                col = 1;
                categoryWorksheet.Cells[row, col].Value = category.Name;
                var categoryTrans =
                    exportData.Translations.Where(x => x.TranslationEntityType == TranslationEntityType.Category
                && string.Equals(x.EntityText, category.Name, StringComparison.OrdinalIgnoreCase)).ToList();
                if (categoryTrans != null)
                {
                    foreach (var languageCode in languageCodes)
                    {
                        var entityTrans = categoryTrans.FirstOrDefault(x => x.LanguageCode == languageCode);
                        if (entityTrans != null)
                        {
                            col++;
                            categoryWorksheet.Cells[row, col].Value = entityTrans.TranslatedName;
                            col++;
                            categoryWorksheet.Cells[row, col].Value = entityTrans.TranslatedDescription;
                        }
                        else
                        {
                            col += 2;
                        }
                    }
                }

                row++;
            }
        }
    }
}
