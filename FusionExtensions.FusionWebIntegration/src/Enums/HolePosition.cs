/*
 * Hole placement choices, with NoHole as 0, the default value.
 */
namespace FusionExtensions.FusionWebIntegration
{
    public enum HolePosition
    {
        NoHole,
        Middle,
        Right,
        Left,
        Both
    }
}
