/*
 * Holds per-site configuration keyed by domain and store: design template, input switches stored
 * as integers rather than booleans, loading, logo and default images with a version number,
 * redirect settings, print font size and an FTP path, all as plain properties.
 */
namespace MenuOnlineFendanix.Entities
{
    public class SiteSettings
    {
        public int Id { get; set; }
        public string DomainName { get; set; }
        public string StoreName { get; set; }
        public int StoreId { get; set; }
        public int DesignTemplate { get; set; }
        public int UseCartShop { get; set; }
        public int UseInputTake { get; set; }
        public int UseInputName { get; set; }
        public int UseInputNameMandatory { get; set; }
        public string LoadingImage { get; set; }
        public string Logo { get; set; }
        public string DefaultImage { get; set; }
        public int ImgVersion { get; set; }
        public string RedirectIfMissingValueFrom { get; set; }
        public string RedirectUrlIfMissingValue { get; set; }
        public int PrintFontSize { get; set; }
        public string FTPPath { get; set; }

    }

}
