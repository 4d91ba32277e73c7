/*
 * Shared order values: separators for order detail text, a fallback product label, an hour offset
 * and a minute limit.
 */
namespace MenuOnlineFendanix.services
{
    public class OrderConstants
    {
        public const string OrderDetailVariantSeparator = "|";
        public const string OrderDetailModifierSeparator = ",";
        public const string UnknownProduct = "Unknown product";
        public const int ProcessableOrderHoursOffset = -2;
        public const int MaxMinutesToIncludeOrderInGroupDuringCreation = 1;
    }
}
