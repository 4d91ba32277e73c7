/*
 * Groups fixed values in nested static classes: image storage container and naming parts, the
 * import/export worksheet prefix, a default order category and a ticket length limit.
 */
namespace MenuOnlineFendanix.BusinessLogic;

public static class BusinessLogicConstants
{
    public static class Images
    {
        public const string Container = "images";
        public const string ImageCategoryFolderPrefix = "imgs";
        public const string ReferredObjectIdSeparator = "_";
        public const string ProductsFolderAndImagesPrefix = "prod";
        public const string CategoriesFolderPrefix = "cat";
    }

    public static class ImportExportConstants
    {
        /// <summary>
        /// The trailing space belongs to the prefix, so any name built from it keeps a space before
        /// what follows.
        /// </summary>
        public const string TranslationsWorksheetPrefix = "Translation ";
    }
    
    public static class OrderDetails
    {
        public const string DefaultProductCategory = "Product";
    }

    public static class PrinterConstants
    {
        public const int ProductCategoryTicketMaxLength = 15;
    }
}
