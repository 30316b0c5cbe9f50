/*
 * Declares the string keys for shipping settings, all starting with "Shipping."; each underscore
 * in a member name becomes a dot in its key.
 */
namespace BriveMex.FusionSalesService
{
    public static class ShippingSettings
    {
        public const string DefaultTransporter = "Shipping.DefaultTransporter";
        public const string SetTransactionState_PartiallySent = "Shipping.SetTransactionState.PartiallySent";
        public const string SetTransactionState_Sent = "Shipping.SetTransactionState.Sent";
    }
}
