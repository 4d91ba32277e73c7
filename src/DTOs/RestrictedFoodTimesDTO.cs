/*
 * Carries a category's start and end times plus an integer day-of-week option.
 */
namespace MenuOnlineFendanix.DTOs;

public class RestrictedFoodTimesDTO {
    public int Id {get; set;}    
    public int CategoryId {get; set;}    
    public TimeOnly StartTime {get; set;}    
    public TimeOnly EndTime {get; set;}    
    public int DayOfWeekOption {get; set;}    
}
