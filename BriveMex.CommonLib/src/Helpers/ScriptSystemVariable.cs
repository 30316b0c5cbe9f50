/*
 * Enumerates four script system variables, numbered 0 to 3 in declaration order.
 */
namespace BriveMex.CommonLib.Helpers
{
    public enum ScriptSystemVariable
    {
        CargoUnits,
        InstallUnits,
        ManufacturingUnits,
        ApartmentCount
    }
}
