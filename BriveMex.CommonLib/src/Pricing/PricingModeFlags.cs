/*
 * Bit flags that adjust a pricing calculation; zero, named both CalculateEverything and None, sets
 * no flag.
 */
namespace BriveMex.CommonLib.Pricing
{
    [System.Flags]
    public enum PricingModeFlags
    {
        CalculateEverything = 0,
        None = CalculateEverything,
        NoScripts = 1 << 0,
        NoUnits = 1 << 1,
        IgnoreQuantity = 1 << 2,
        SingleApartment = 1 << 3,
        IncludeProjectPriceChange = 1 << 4,
        HideFactoryPrice = 1 << 5,
        HideProfit = 1 << 6
    }
}
