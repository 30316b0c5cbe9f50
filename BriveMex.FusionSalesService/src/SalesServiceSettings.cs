/*
 * Declares the string keys for sales-service settings, all starting with "SalesService.". Most
 * keys sit under a Transaction segment, and the rest sit directly under the prefix. Because the
 * fields are const, their values are copied into calling code at compile time, so changing a key
 * string requires rebuilding the callers.
 */
namespace BriveMex.FusionSalesService
{
    public static class SalesServiceSettings
    {
        public const string InitialTransactionState = "SalesService.Transaction.InitialState";
        public const string TransactionFilteringTags = "SalesService.Transaction.FilteringTags";
        /// <summary>
        /// Members ending in GeneralTextNumber have keys under
        /// "SalesService.Transaction.GeneralTextNumber.". The last segment drops that suffix, so
        /// DeliveryDate1FromGeneralTextNumber maps to GeneralTextNumber.DeliveryDate1From, and the
        /// label key also drops the word Transaction.
        /// </summary>
        public const string DeliveryDate1FromGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate1From";
        public const string DeliveryDate2FromGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate2From";
        public const string DeliveryDate3FromGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate3From";
        public const string DeliveryDate4FromGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate4From";
        /// <summary>
        /// Delivery dates 1 to 4 each have a From key and a To key, eight keys in total that differ
        /// only in number and direction.
        /// </summary>
        public const string DeliveryDate1ToGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate1To";
        public const string DeliveryDate2ToGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate2To";
        public const string DeliveryDate3ToGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate3To";
        public const string DeliveryDate4ToGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryDate4To";
        public const string TransactionLabelGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.Label";
        public const string CustomerReferenceGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.CustomerReference";
        public const string CustomerNumberGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.CustomerNumber";
        public const string DeliveryNameGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryName";
        public const string DeliveryPhoneGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryPhone";
        public const string DeliveryEmailGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryEmail";
        public const string DeliveryCommentGeneralTextNumber = "SalesService.Transaction.GeneralTextNumber.DeliveryComment";
        /// <summary>
        /// The key's last segment is CopyNumberFromSales, without the word Transaction that appears
        /// in the member name.
        /// </summary>
        public const string CopyTransactionNumberFromSales = "SalesService.Transaction.CopyNumberFromSales";
        /// <summary>
        /// From here on, the keys sit directly under the "SalesService." prefix, with no
        /// Transaction segment.
        /// </summary>
        public const string CopyFusionPriceToPlaceholder = "SalesService.CopyFusionPriceToPlaceholder";
        public const string RowIndexMultiplier = "SalesService.RowIndexMultiplier";
        public const string DefaultDimensionCopyRule = "SalesService.DefaultDimensionCopyRule";
        public const string CalculateFactoryMultiplierByUsingFusionPrices = "SalesService.CalculateFactoryMultiplierByUsingFusionPrices";
        public const string AllowToUseFusionPriceAsListedPrice = "SalesService.AllowToUseFusionPriceAsListedPrice";
        public const string CopyRowFactoryPriceFromSales = "SalesService.CopyRowFactoryPriceFromSales";
    }
}
