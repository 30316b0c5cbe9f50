/*
 * Holds the old and new value, both as strings, of one named column within a ChangeHistory entry.
 */
using Common.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
	public class ChangeHistoryColumn : EntityBase<ChangeHistoryColumn>
	{
		#region DTO fields
		public virtual string Name { get; set; }
		public virtual string OldValue { get; set; }
		public virtual string NewValue { get; set; }
		#endregion

		#region RELATION ChangeHistoryColumn - ChangeHistory
		public virtual int ChangeHistoryId { get; set; }
		public virtual ChangeHistory ChangeHistory { get; set; }
		#endregion
	}
}
