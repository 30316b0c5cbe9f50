/*
 * Declares the string keys for product-manager settings, all starting with "ProductManager.".
 */
namespace BriveMex.FusionSalesService
{
    public static class ProductManagerSettings
    {
        public const string AccessoryInfoTag1 = "ProductManager.AccessoryInfoTag1";
        public const string AccessoryInfoTag2 = "ProductManager.AccessoryInfoTag2";
        public const string AccessoryInfoTag3 = "ProductManager.AccessoryInfoTag3";
        /// <summary>
        /// Each of tags 1 to 3 has a matching Header key, formed by adding Header to the end of
        /// that tag's key.
        /// </summary>
        public const string AccessoryInfoTag1Header = "ProductManager.AccessoryInfoTag1Header";
        public const string AccessoryInfoTag2Header = "ProductManager.AccessoryInfoTag2Header";
        public const string AccessoryInfoTag3Header = "ProductManager.AccessoryInfoTag3Header";
    }
}
