/*
 * Declares the single production-service settings key as a compile-time string constant.
 */
namespace BriveMex.FusionSalesService
{
    public static class ProductionServiceSettings
    {
        public const string AllowAnyUsername = "ProductionService.AllowAnyUsername";
    }
}
