/*
 * Declares the string keys for pricing settings, all starting with "Pricing."; the const values
 * are compiled into each caller.
 */
namespace BriveMex.FusionSalesService
{
    public static class PricingSettings
    {
        public const string DefaultBuyingPriceList = "Pricing.DefaultBuyingPriceList";
        public const string DefaultSellingPriceList = "Pricing.DefaultSellingPriceList";
        public const string FuturaPlanToFusionPriceExportMultiplier = "Pricing.FuturaPlanToFusionPriceExportMultiplier";
        /// <summary>
        /// Each underscore in these member names becomes a dot, giving one PriceGroups key for each
        /// of the X, Y and Z dimensions.
        /// </summary>
        public const string PriceGroups_DimXDelta = "Pricing.PriceGroups.DimXDelta";
        public const string PriceGroups_DimYDelta = "Pricing.PriceGroups.DimYDelta";
        public const string PriceGroups_DimZDelta = "Pricing.PriceGroups.DimZDelta";
    }
}
