/*
 * Has one member, Seitsikko, with value 0, which is also the type's default.
 */
namespace FusionExtensions.FusionWebIntegration
{
    public enum TableType
    {
        Seitsikko
    }
}
