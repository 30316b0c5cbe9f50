/*
 * Numeric ids with explicit values, so each member's number counts rather than its position.
 */
namespace BriveMex.MainUI.Helpers
{
    public enum GeneralNumberId
    {
        GeneralNumber = 1,
        CargoUnits = 11,
        ManufacturingUnits = 197,
        InstallUnits = 1971,
    }
}
