/*
 * Declares the string keys for purchase-order settings. The key prefix is "PurchaseOrderManager.",
 * not the class name, and the const values are compiled into callers.
 */
namespace BriveMex.FusionSalesService
{
    public static class PurchaseOrderSettings
    {
        public const string IsTransactionSpecific = "PurchaseOrderManager.IsTransactionSpecific";
        public const string UseFixedCostFactor = "PurchaseOrderManager.UseFixedCostFactor";
        public const string AutomaticBillChecking = "PurchaseOrderManager.AutomaticBillChecking";
        public const string UseCargoNumberToCalculateLatestOrderingDate = "PurchaseOrderManager.UseCargoNumberToCalculateLatestOrderingDate";
        /// <summary>
        /// The keys for info tags 1 to 3 follow the same pattern and differ only in their number.
        /// </summary>
        public const string Info1Tags = "PurchaseOrderManager.Info1Tags";
        public const string Info2Tags = "PurchaseOrderManager.Info2Tags";
        public const string Info3Tags = "PurchaseOrderManager.Info3Tags";
    }
}
