/*
 * Defines two string keys, each equal to its own identifier through nameof.
 */
namespace Common.FusionUtils
{
    public static class ExportImageParameters
    {
        public const string DesignId = nameof(DesignId);
        public const string TransferInstallationImages = nameof(TransferInstallationImages);
    }
}
