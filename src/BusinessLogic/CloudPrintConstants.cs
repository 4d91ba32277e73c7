/*
 * Holds a single constant, the content type string for markup print jobs.
 */
namespace MenuOnlineFendanix.BusinessLogic;

public class CloudPrintConstants {
    public const string MarkupPrintType = "text/vnd.star.markup";
}
