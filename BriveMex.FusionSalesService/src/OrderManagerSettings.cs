/*
 * Declares the string keys for order-manager settings, all starting with "OrderManager."; as const
 * fields, their values are copied into callers when those callers are compiled.
 */
namespace BriveMex.FusionSalesService
{
    public static class OrderManagerSettings
    {
        public const string DefaultRoomName = "OrderManager.DefaultRoomName";
        /// <summary>
        /// Each underscore in a member name becomes a dot in its key, so the Pricing,
        /// SetTransactionState and PlaceholderDefaults members get a second dotted segment after
        /// the prefix.
        /// </summary>
        public const string Pricing_IsProfitBased = "OrderManager.Pricing.IsProfitBased";
        public const string Pricing_WorkProfitPercentage = "OrderManager.Pricing.WorkProfitPercentage";
        public const string Pricing_MiscProfitPercentage = "OrderManager.Pricing.MiscProfitPercentage";
        public const string SetTransactionState_MaterialNeedsCalculated = "OrderManager.SetTransactionState.MaterialNeedsCalculated";
        public const string SetTransactionState_InProduction = "OrderManager.SetTransactionState.InProduction";
        public const string TransactionNumbersAreEditable = "OrderManager.TransactionNumbersAreEditable";
        public const string PlaceholderDefaults_ShowNameFirst = "OrderManager.PlaceholderDefaults.ShowNameFirst";
        /// <summary>
        /// This key sits under a Transaction segment. It differs from the SalesService
        /// filtering-tags key, so the two values are stored separately.
        /// </summary>
        public const string TransactionFilteringTags = "OrderManager.Transaction.FilteringTags";
        public const string DeliveryCargoIsDefaultDeliveryInfoDate = "OrderManager.DeliveryCargoIsDefaultDeliveryInfoDate";
        public const string ReplacingSellerChangesTransactionNumber = "OrderManager.ReplacingSellerChangesTransactionNumber";
    }
}
