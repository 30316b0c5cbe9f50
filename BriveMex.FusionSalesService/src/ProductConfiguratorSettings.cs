/*
 * Declares the single product-configurator settings key as a compile-time string constant.
 */
namespace BriveMex.FusionSalesService
{
    public static class ProductConfiguratorSettings
    {
        public const string DefaultImportExportFormat = "ProductConfigurator.DefaultImportExportFormat";
    }
}
