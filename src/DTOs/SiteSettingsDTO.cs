/*
 * Carries settings for one store site: domain and store identity, template choice, and the Use*
 * switches held as integers rather than booleans. It also holds image paths with a version number,
 * a pair of redirect settings, the print font size and an FTP path.
 */
namespace MenuOnlineFendanix.DTOs;

public class SiteSettingsDTO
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
