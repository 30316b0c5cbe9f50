/*
 * A keyless query result holding a sequence's increment, minimum, maximum and current value,
 * mapped to no table.
 */
using Common.DataModel.Interfaces;

namespace BriveMex.DataModel.Models
{
  public class SequenceInfo : IQueryBase
  {
    public int increment { get; set; }
    public int minimum_value { get; set; }
    public int maximum_value { get; set; }
    public int current_value { get; set; }
  }
}
