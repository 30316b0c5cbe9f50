/*
 * Installation status has one member, None, whose value 0 is also the enum's default.
 */
namespace BriveMex.DataModel.Models
{
    public enum InstallationStatus
    {
        None = 0,
    }
}
