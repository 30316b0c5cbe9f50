/*
 * Two edge profiles: Straight is 0, Heightened is 1.
 */
namespace FusionExtensions.FusionWebIntegration
{
    public enum EdgeProfiles
    {
        Straight,
        Heightened
    }
}
