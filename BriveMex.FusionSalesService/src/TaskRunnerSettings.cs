/*
 * Declares string keys whose prefix is "DataIEService.", not the class name, so these settings are
 * stored under that prefix. Because the fields are const, their values are compiled into callers.
 */
namespace BriveMex.FusionSalesService
{
    public static class TaskRunnerSettings
    {
        /// <summary>
        /// Offer and order each have a Before key, an After key and a Path key under the
        /// TransactionState segment.
        /// </summary>
        public const string OfferStateBefore = "DataIEService.TransactionState.OfferStateBefore";
        public const string OfferStateAfter = "DataIEService.TransactionState.OfferStateAfter";
        public const string OrderStateBefore = "DataIEService.TransactionState.OrderStateBefore";
        public const string OrderStateAfter = "DataIEService.TransactionState.OrderStateAfter";
        public const string OfferPath = "DataIEService.TransactionState.OfferPath";
        public const string OrderPath = "DataIEService.TransactionState.OrderPath";
        public const string ComponentTags = "DataIEService.Tags.ComponentTags";
        /// <summary>
        /// The six Taitava keys follow one pattern and sit directly under the prefix, differing
        /// only in the word before CustomField.
        /// </summary>
        public const string TaitavaGroupCustomField = "DataIEService.TaitavaGroupCustomField";
        public const string TaitavaColorCustomField = "DataIEService.TaitavaColorCustomField";
        public const string TaitavaOrderCodeCustomField = "DataIEService.TaitavaOrderCodeCustomField";
        public const string TaitavaPatternCustomField = "DataIEService.TaitavaPatternCustomField";
        public const string TaitavaDrillingCustomField = "DataIEService.TaitavaDrillingCustomField";
        public const string TaitavaGlassCustomField = "DataIEService.TaitavaGlassCustomField";
    }
}
