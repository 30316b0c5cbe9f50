/*
 * Declares the string keys for stock-manager settings, all starting with "StockManager."; an
 * underscore in a member name becomes a dot.
 */
namespace BriveMex.FusionSalesService
{
    public static class StockManagerSettings
    {
        public const string SetTransactionState_StockReservationsRealized = "StockManager.SetTransactionState.StockReservationsRealized";
        public const string WaybillCreationRealizesStockReservations = "StockManager.WaybillCreationRealizesStockReservations";
    }
}
