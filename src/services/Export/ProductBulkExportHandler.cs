/*
 * Builds an in-memory Excel workbook that exports the whole menu catalogue: products, modifier
 * groups and options, variants, categories, a product-to-variant grid and translation sheets.
 * Export first loads every collection once through getExportData into a single
 * ProductBulkExportDTO. It then fills each worksheet from that snapshot, so the sheets point to
 * each other by id and name without further repository calls. The static WriteProductsWorksheet
 * writes the Products sheet, and the other sheets are written inline. The translation handler then
 * adds its own sheets to the same package before it is saved, and the stream is returned rewound
 * to position zero.
 */
using AutoMapper;
using MenuOnlineFendanix.DTOs;
using MenuOnlineFendanix.Entities;
using MenuOnlineFendanix.Repositories;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using StarCloudPRNTUtility;
using System.Drawing;

namespace MenuOnlineFendanix.services.Export
{
    /// <summary>
    /// Exports through a set of repositories, each read once per export, and maps their results to
    /// DTOs with AutoMapper.
    /// </summary>
    internal class ProductBulkExportHandler : IProductBulkExportHandler
    {
        private readonly IRepositoryProducts repositoryProducts;
        private readonly IRepositoryCategories repositoryCategories;
        private readonly IRepositoryModifierGroups repositoryModifierGroups;
        private readonly IRepositoryModifierOptions repositoryModifierOptions;
        private readonly IRepositoryVariants repositoryVariants;
        private readonly IMapper mapper;
        /// <summary>
        /// Adds its own worksheets to the package that Export builds, after the six sheets created
        /// here.
        /// </summary>
        private readonly ITranslationBulkExportHandler translationExportHandler;
        /// <summary>
        /// First worksheet column of the product matrix on the Modifier Groups sheet. Columns 1 to
        /// 10 hold each group's own fields, so the i-th product (counting from zero) in
        /// exportDto.Products owns column 11 + i.
        /// </summary>
        private const int BeginProducts = 11;
        private static string _previousCategoryName = null;

        public ProductBulkExportHandler(IRepositoryProducts repositoryProducts,
            IRepositoryCategories repositoryCategories,
            IRepositoryModifierGroups repositoryModifierGroups,
            IRepositoryModifierOptions repositoryModifierOptions,
            IRepositoryVariants repositoryVariants,
            IMapper mapper,
            ITranslationBulkExportHandler translationExportHandler)
        {
            this.repositoryProducts = repositoryProducts;
            this.repositoryCategories = repositoryCategories;
            this.repositoryModifierGroups = repositoryModifierGroups;
            this.repositoryModifierOptions = repositoryModifierOptions;
            this.repositoryVariants = repositoryVariants;
            this.mapper = mapper;
            this.translationExportHandler = translationExportHandler;
        }

        /// <summary>
        /// Creates the six sheets, fills them in a fixed sequence from one data snapshot, lets the
        /// translation handler add its sheets, then saves the package into the stream.
        /// </summary>
        public async Task<MemoryStream> Export()
        {
            var stream = new MemoryStream();
            stream.Position = 0;
            using (var package = new ExcelPackage(stream))
            {
                // Tabs appear in the order they are added here, not in the order they are filled
                // below.
                var modifierGroupsWorksheet = package.Workbook.Worksheets.Add("Modifier Groups");
                var modifierGroupsOptionsWorksheet = package.Workbook.Worksheets.Add("Modifier Options");
                var variantWorksheet = package.Workbook.Worksheets.Add("Variants");
                var categoryWorksheet = package.Workbook.Worksheets.Add("Categories");
                var productVariantsWorkSheet = package.Workbook.Worksheets.Add("ProdVariants");
                var productWorksheet = package.Workbook.Worksheets.Add("Products");

                // Every sheet below reads only from this snapshot, so ids and names match across
                // sheets within one export.
                var exportDto = await getExportData();
                var row = 1;
                var column = BeginProducts;

                row = WriteProductsWorksheet(productWorksheet, exportDto);
                //-- Modifier Groups --
                row = 1;
                modifierGroupsWorksheet.Cells[row, 1].Value = "Id";
                modifierGroupsWorksheet.Cells[row, 2].Value = "Modifier Options";
                modifierGroupsWorksheet.Cells[row, 3].Value = "Modifier Group Base";
                modifierGroupsWorksheet.Cells[row, 4].Value = "Label";
                modifierGroupsWorksheet.Cells[row, 5].Value = "Style";
                modifierGroupsWorksheet.Cells[row, 6].Value = "Closed";
                modifierGroupsWorksheet.Cells[row, 7].Value = "Ordering";
                modifierGroupsWorksheet.Cells[row, 8].Value = "ExtraPrice";
                modifierGroupsWorksheet.Cells[row, 9].Value = "Name to Print";
                modifierGroupsWorksheet.Cells[row, 10].Value = "Is Mandatory";

                modifierGroupsWorksheet.Cells[row, BeginProducts].Value = "Products=>";
                column = BeginProducts;
                List<int> productsIds = new List<int> { };
                // Product names run across row 1 from column 11. The tick-mark loop below walks
                // exportDto.Products in the same order, so its columns line up with these headers.
                foreach (var prod in exportDto.Products)
                {
                    modifierGroupsWorksheet.Cells[row, column].Value = prod.Name;
                    productsIds.Add(prod.Id);
                    column++;
                }
                row++;

                var pos = 0;
                List<int> mgIds = new List<int> { };
                // Group rows start at row 2, and mgIds records each row's group id in the same
                // order. This lets the matrix find a group's row as 2 plus its index in mgIds.
                foreach (ModifierGroupDTO mg in exportDto.ModifierGroups)
                {
                    modifierGroupsWorksheet.Cells[row, 1].Value = mg.Id;
                    modifierGroupsWorksheet.Cells[row, 2].Value = mg.OptionsGroup;
                    modifierGroupsWorksheet.Cells[row, 3].Value = mg.ModifierGroupBase;
                    modifierGroupsWorksheet.Cells[row, 4].Value = mg.Label;
                    // The stored integer style is written as its readable name; see
                    // getGroupStyleString for the fallback on unknown values.
                    modifierGroupsWorksheet.Cells[row, 5].Value = getGroupStyleString(mg.GroupStyle);
                    modifierGroupsWorksheet.Cells[row, 6].Value = mg.GroupStyleClosed ? "x" : string.Empty;
                    modifierGroupsWorksheet.Cells[row, 7].Value = mg.Ordering;
                    modifierGroupsWorksheet.Cells[row, 8].Value = mg.ExtraPrice;
                    modifierGroupsWorksheet.Cells[row, 9].Value = mg.NameToPrint;
                    // A null IsRequired is treated as false, leaving the cell empty.
                    modifierGroupsWorksheet.Cells[row, 10].Value = mg.IsRequired.GetValueOrDefault() ? "x" : string.Empty;
                    modifierGroupsWorksheet.Cells[row, BeginProducts].Value = string.Empty;
                    mgIds.Add(mg.Id);
                    pos++;
                    row++;
                }

                column = BeginProducts;
                // Marks "x" where a product uses a group, for example with mgIds [7, 3, 9] a
                // second product that has group 3 gets an "x" at row 2 + 1 = 3, column 12. The
                // column advances once per product even when it has no groups, keeping it aligned
                // with the header row.
                foreach (var prod in exportDto.Products)
                {
                    foreach (var mg in prod.ModifierGroups)
                    {
                        var posMg = 2 + mgIds.IndexOf(mg.Id);
                        modifierGroupsWorksheet.Cells[posMg, column].Value = "x";
                    }
                    column++;

                }
                //-- Modifier Groups Options --
                row = 1;
                modifierGroupsOptionsWorksheet.Cells[row, 1].Value = "Id";
                modifierGroupsOptionsWorksheet.Cells[row, 2].Value = "Name";
                modifierGroupsOptionsWorksheet.Cells[row, 3].Value = "Description";
                modifierGroupsOptionsWorksheet.Cells[row, 4].Value = "Price";
                modifierGroupsOptionsWorksheet.Cells[row, 5].Value = "Group";
                modifierGroupsOptionsWorksheet.Cells[row, 6].Value = "Ordering";
                modifierGroupsOptionsWorksheet.Cells[row, 7].Value = "Name to Print";
                row++;

                // Options are written in the order the repository returned them, one row each,
                // starting below the header.
                foreach (ModifierOption mgo in exportDto.ModifierOptions)
                {
                    modifierGroupsOptionsWorksheet.Cells[row, 1].Value = mgo.Id;
                    modifierGroupsOptionsWorksheet.Cells[row, 2].Value = mgo.Name;
                    modifierGroupsOptionsWorksheet.Cells[row, 3].Value = mgo.Description;
                    modifierGroupsOptionsWorksheet.Cells[row, 4].Value = mgo.Price;
                    // The Group column shows the OptionsGroup text of the matching exported group.
                    // It stays empty when the option has no group or its group id is not among the
                    // exported groups.
                    modifierGroupsOptionsWorksheet.Cells[row, 5].Value = (mgo.ModifierGroup != null) ? ((exportDto.ModifierGroups.Where(x => x.Id == mgo.ModifierGroup.Id).Any()) ? exportDto.ModifierGroups.Where(x => x.Id == mgo.ModifierGroup.Id).FirstOrDefault().OptionsGroup : string.Empty) : string.Empty;
                    modifierGroupsOptionsWorksheet.Cells[row, 6].Value = mgo.Ordering;
                    modifierGroupsOptionsWorksheet.Cells[row, 7].Value = mgo.NameToPrint;
                    row++;
                }

                //-- Variants --                
                row = 1;
                variantWorksheet.Cells[row, 1].Value = "Id";
                variantWorksheet.Cells[row, 2].Value = "Name";
                variantWorksheet.Cells[row, 3].Value = "Description";
                variantWorksheet.Cells[row, 4].Value = "Price";
                variantWorksheet.Cells[row, 5].Value = "Stock";
                row++;

                foreach (VariantDTO variant in exportDto.Variants)
                {
                    variantWorksheet.Cells[row, 1].Value = variant.Id;
                    variantWorksheet.Cells[row, 2].Value = variant.Name;
                    variantWorksheet.Cells[row, 3].Value = variant.Description;
                    variantWorksheet.Cells[row, 4].Value = variant.Price;
                    variantWorksheet.Cells[row, 5].Value = variant.Stock;
                    row++;
                }

                //-- Categories --
                row = 1;
                categoryWorksheet.Cells[row, 1].Value = "Id";
                categoryWorksheet.Cells[row, 2].Value = "Category";
                categoryWorksheet.Cells[row, 3].Value = "SubCategory";
                categoryWorksheet.Cells[row, 4].Value = "Description";
                categoryWorksheet.Cells[row, 5].Value = "Disabled";
                categoryWorksheet.Cells[row, 6].Value = "Top Menu Default Selected";
                categoryWorksheet.Cells[row, 7].Value = "Category Icon";
                categoryWorksheet.Cells[row, 8].Value = "Ordering";
                categoryWorksheet.Cells[row, 9].Value = "Name To Print";
                row++;

                // Only top-level categories drive this loop, and each is followed at once by its
                // direct children. Top-level rows therefore fill the Category column and child
                // rows the SubCategory column. Categories whose parent is itself a child, or whose
                // parent id is not a top-level category, get no row.
                foreach (var cat in exportDto.Categories.Where(x => x.ParentId == null))
                {
                    categoryWorksheet.Cells[row, 1].Value = cat.Id;
                    categoryWorksheet.Cells[row, 2].Value = !cat.ParentId.HasValue ? cat.Name : string.Empty;
                    categoryWorksheet.Cells[row, 3].Value = cat.ParentId.HasValue ? cat.Name : string.Empty;
                    categoryWorksheet.Cells[row, 4].Value = cat.Description;
                    // Disabled is marked when Enabled is null or false, so a missing flag exports
                    // as disabled.
                    categoryWorksheet.Cells[row, 5].Value = cat.Enabled == null || !cat.Enabled.Value ? "x" : string.Empty;
                    // Top Menu Default Selected is marked only when the flag is explicitly true;
                    // null leaves it empty.
                    categoryWorksheet.Cells[row, 6].Value = cat.DefaultMenuSelected == null || !cat.DefaultMenuSelected.Value ? string.Empty : "x";
                    categoryWorksheet.Cells[row, 7].Value = cat.Icon;
                    categoryWorksheet.Cells[row, 8].Value = cat.Ordering;
                    categoryWorksheet.Cells[row, 9].Value = cat.NameToPrint;
                    row++;

                    // Scans the full category list once per top-level category, keeping children
                    // in their original list order.
                    foreach (var subCat in exportDto.Categories.Where(x => x.ParentId == cat.Id))
                    {
                        categoryWorksheet.Cells[row, 1].Value = subCat.Id;
                        categoryWorksheet.Cells[row, 2].Value = !subCat.ParentId.HasValue ? subCat.Name : string.Empty;
                        categoryWorksheet.Cells[row, 3].Value = subCat.ParentId.HasValue ? subCat.Name : string.Empty;
                        categoryWorksheet.Cells[row, 4].Value = subCat.Description;
                        categoryWorksheet.Cells[row, 5].Value = subCat.Enabled == null || !subCat.Enabled.Value ? "x" : string.Empty;
                        categoryWorksheet.Cells[row, 6].Value = subCat.DefaultMenuSelected == null || !subCat.DefaultMenuSelected.Value ? string.Empty : "x";
                        categoryWorksheet.Cells[row, 7].Value = subCat.Icon;
                        categoryWorksheet.Cells[row, 8].Value = subCat.Ordering;
                        categoryWorksheet.Cells[row, 9].Value = subCat.NameToPrint;
                        row++;
                    }
                }

                //-- Product Variants --                
                row = 1;
                productVariantsWorkSheet.Cells[row, 1].Value = "Product";

                // Max throws on an empty sequence, so with no products the sheet keeps only its
                // "Product" header.
                if (exportDto.Products.Any())
                {
                    // The widest product sets the number of header columns, for example counts 2,
                    // 0 and 3 give headers "Variant 1" to "Variant 3" in columns 2 to 4.
                    var quantityVariants = exportDto.Products.Select(x => x.Variants.Count).Max();
                    int variantPos = 1;
                    while (quantityVariants >= variantPos)
                    {
                        productVariantsWorkSheet.Cells[row, 1 + variantPos].Value = $"Variant {variantPos}";
                        variantPos++;
                    }

                    row++;

                    // Each product gets one row with its name in column 1 and its variant names
                    // from column 2 onward.
                    foreach (ProductDTO product in exportDto.Products)
                    {
                        productVariantsWorkSheet.Cells[row, 1].Value = product.Name;
                        variantPos = 1;

                        while (quantityVariants >= variantPos)
                        {
                            // Stops filling a product's row at its last variant or at the first
                            // null entry, leaving the remaining columns empty. For example, a
                            // product with 2 variants when the maximum is 3 fills columns 2 and 3
                            // and stops at position 3.
                            if (product.Variants == null || !product.Variants.Any() ||
                                product.Variants.Count < variantPos ||
                                product.Variants.ElementAt(variantPos - 1) == null)
                            {
                                break;
                            }

                            // Writes the variant's name as found in the exported Variants list by
                            // id, not the name carried on the product's own variant object.
                            productVariantsWorkSheet.Cells[row, 1 + variantPos].Value =
                                exportDto.Variants.Where(x => x.Id == product.Variants.ElementAt(variantPos - 1).Id).FirstOrDefault().Name;

                            variantPos++;
                        }

                        row++;
                    }
                }

                //-- Translations --
                await translationExportHandler.AddTranslationWorksheets(package);

                package.SaveAs(stream);
                // Rewinds after SaveAs so whoever reads the returned stream starts at the
                // workbook's first byte.
                stream.Position = 0;
            }

            return stream;
        }

        /// <summary>
        /// Writes the header plus one row per product and returns the next free row, for example 5
        /// products give rows 2 to 6 and a return value of 7.
        /// </summary>
        private static int WriteProductsWorksheet(ExcelWorksheet productWorksheet, ProductBulkExportDTO exportDto)
        {
            int row = 1;

            //-- Products --
            productWorksheet.Cells[row, 1].Value = "Id";
            productWorksheet.Cells[row, 2].Value = "Name";
            productWorksheet.Cells[row, 3].Value = "Description";
            productWorksheet.Cells[row, 4].Value = "Price";
            productWorksheet.Cells[row, 5].Value = "SellMinOptions";
            productWorksheet.Cells[row, 6].Value = "SellMinPrice";
            productWorksheet.Cells[row, 7].Value = "Ordering";
            productWorksheet.Cells[row, 8].Value = "HideOptions";
            productWorksheet.Cells[row, 9].Value = "Categoria 1";
            productWorksheet.Cells[row, 10].Value = "Categoria 2";
            productWorksheet.Cells[row, 11].Value = "Categoria 3";
            productWorksheet.Cells[row, 12].Value = "SubCategoria 1";
            productWorksheet.Cells[row, 13].Value = "SubCategoria 2";
            productWorksheet.Cells[row, 14].Value = "SubCategoria 3";
            productWorksheet.Cells[row, 15].Value = "Image";
            productWorksheet.Cells[row, 16].Value = "Disabled";
            productWorksheet.Cells[row, 17].Value = "Name To Print";
            row++;

            foreach (ProductDTO product in exportDto.Products)
            {
                // Splits the product's categories by whether they have a parent. Both lists follow
                // the order of exportDto.Categories, not the order on the product, and only
                // categories present in the export are kept.
                var categories = exportDto.Categories.Where(x => product.Categories.Select(y => y.Id).Contains(x.Id) && x.ParentId == null).ToList();
                var subCategories = exportDto.Categories.Where(x => product.Categories.Select(y => y.Id).Contains(x.Id) && x.ParentId != null).ToList();

                var hideOptions = "x";
                // HideOptions exports as "x" only when explicitly true; null and false both give
                // an empty cell.
                if (!product.HideOptions.HasValue || product.HideOptions.Value == false)
                {
                    hideOptions = string.Empty;
                }

                // Forces the Id cell to a plain integer format so Excel does not show it with
                // decimals or in scientific notation.
                productWorksheet.Cells[row, 1].Style.Numberformat.Format = "0";
                productWorksheet.Cells[row, 1].Value = product.Id;
                productWorksheet.Cells[row, 2].Value = product.Name;
                productWorksheet.Cells[row, 3].Value = product.Description;
                productWorksheet.Cells[row, 4].Value = product.Price;
                productWorksheet.Cells[row, 5].Value = product.SellMinOptions;
                productWorksheet.Cells[row, 6].Value = product.SellMinPrice;
                productWorksheet.Cells[row, 7].Value = product.Ordering;
                productWorksheet.Cells[row, 8].Value = hideOptions;
                // Up to three top-level categories go into columns 9 to 11 and up to three
                // subcategories into columns 12 to 14. Any beyond the third are not written, and
                // missing ones leave empty strings.
                productWorksheet.Cells[row, 9].Value = categories.FirstOrDefault() != null ? categories.FirstOrDefault().Name : string.Empty;
                productWorksheet.Cells[row, 10].Value = categories.Skip(1).FirstOrDefault() != null ? categories.Skip(1).FirstOrDefault().Name : string.Empty;
                productWorksheet.Cells[row, 11].Value = categories.Skip(2).FirstOrDefault() != null ? categories.Skip(2).FirstOrDefault().Name : string.Empty;
                productWorksheet.Cells[row, 12].Value = subCategories.FirstOrDefault() != null ? subCategories.FirstOrDefault().Name : string.Empty;
                productWorksheet.Cells[row, 13].Value = subCategories.Skip(1).FirstOrDefault() != null ? subCategories.Skip(1).FirstOrDefault().Name : string.Empty;
                productWorksheet.Cells[row, 14].Value = subCategories.Skip(2).FirstOrDefault() != null ? subCategories.Skip(2).FirstOrDefault().Name : string.Empty;
                productWorksheet.Cells[row, 15].Value = product.Images;
                // Disabled is the inverse of Enabled, matching the "x" convention used on the
                // Categories sheet.
                productWorksheet.Cells[row, 16].Value = product.Enabled ? string.Empty : "x";
                productWorksheet.Cells[row, 17].Value = product.NameToPrint;
                row++;
            }

            return row;
        }

        /// <summary>
        /// Turns the stored group style number into the label written on the Modifier Groups sheet.
        /// Any value other than 0, 1 or 2 falls back to "CheckBoxes", the same label as 0.
        /// </summary>
        private string getGroupStyleString(int groupStyle) => groupStyle switch
        {
            0 => "CheckBoxes",
            1 => "SingleOption",
            2 => "Dropdown",
            _ => "CheckBoxes",
        };

        /// <summary>
        /// Awaits each repository's GetAll one after another and maps every result list into the
        /// single snapshot Export works from.
        /// </summary>
        private async Task<ProductBulkExportDTO> getExportData()
        {
            ProductBulkExportDTO exportDto = new ProductBulkExportDTO();
            exportDto.Products = mapper.Map<List<ProductDTO>>(await repositoryProducts.GetAll());

            exportDto.Variants = mapper.Map<List<VariantDTO>>(await repositoryVariants.GetAll());

            var modifierGroups = await repositoryModifierGroups.GetAll();
            exportDto.ModifierGroups = mapper.Map<List<ModifierGroupDTO>>(modifierGroups);

            // Modifier options are mapped to the ModifierOption entity type rather than a DTO,
            // which is why Export reads their ModifierGroup navigation to find the group.
            exportDto.ModifierOptions = mapper.Map<List<ModifierOption>>(await repositoryModifierOptions.GetAll());
            exportDto.Categories = mapper.Map<List<CategoryDTO>>(await repositoryCategories.GetAll());

            return exportDto;
        }
    }
}
