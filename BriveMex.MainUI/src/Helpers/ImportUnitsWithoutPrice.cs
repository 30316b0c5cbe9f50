/*
 * Three-way setting, No, Ask or Always, each member marked with an empty description attribute.
 */
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.Helpers
{
  public enum ImportUnitsWithoutPrice
  {
    [EnumStringDescription("")]
    No,
    [EnumStringDescription("")]
    Ask,
    [EnumStringDescription("")]
    Always,
  }
}
