/*
 * Transaction processing states, with Unknown as the zero default and calculation errors kept
 * apart from other errors.
 */
namespace BriveMex.DataModel.Helpers
{
    public enum TransactionState
    {
        Unknown,
        Queued,
        Processing,
        Processed,
        CalculationError,
        Error
    }
}
