/*
 * Holds a flat dashboard card: the same data the cards from GetAll carry, with the comparison and
 * style members moved to the top level.
 */
namespace MenuOnlineFendanix.DTOs.Dashboard;

public class DashboardWidgetsDTO
{
    public int Id { get; set; }
    public string Description { get; set; }
    public double? Value { get; set; }
    public string Unit { get; set; }
    public string ComparisonLabel { get; set; }
    public double? ComparisonValue { get; set; }
    public string ComparisonUnit { get; set; }
    public string Title { get; set; }
    public string StyleBackground { get; set; }
    public string StyleIcon { get; set; }
    public bool? isToShowByDefault { get; set; }
}
