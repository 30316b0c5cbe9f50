/*
 * A keyless query result with a single MigrationId string, mapped to no table.
 */
using Common.DataModel.Interfaces;

namespace BriveMex.DataModel.Models
{
  public class OldMigrationHistory : IQueryBase
  {
    public virtual string MigrationId { get; set; }
  }
}
