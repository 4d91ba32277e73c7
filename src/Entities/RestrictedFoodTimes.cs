/*
 * Holds a time-of-day window, from start to end, for a category id, with an integer day option.
 */
using System;

namespace MenuOnlineFendanix.Entities
{
    public class RestrictedFoodTimes
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }

        public TimeOnly StartTime { get; set; }

        public TimeOnly EndTime { get; set; }

        public int DayOfWeekOption { get; set; }
    }
}
