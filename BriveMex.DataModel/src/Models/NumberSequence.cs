/*
 * A keyless query result with a single integer Number, mapped to no table.
 */
using Common.DataModel.Interfaces;

namespace BriveMex.DataModel.Models
{
  public class NumberSequence : IQueryBase
  {
    public virtual int Number { get; set; }
  }
}
