/*
 * Two back panel kinds: US is 0, Panel is 1.
 */
namespace FusionExtensions.FusionWebIntegration
{
    public enum BackPanelType
    {
        US,
        Panel
    }
}
