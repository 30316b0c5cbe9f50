/*
 * Records one database operation on one row, identified by table name and ReferenceId, with one
 * ChangeHistoryColumn for each changed column.
 */
using Common.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
	public class ChangeHistory : EntityBase<ChangeHistory>
	{
		#region DTO fields
		public virtual string Table { get; set; }
		public virtual int ReferenceId { get; set; }
		public virtual Models.DatabaseOperation DatabaseOperation { get; set; }
		#endregion

		#region RELATION ChangeHistory - ChangeHistoryColumn
		public virtual ICollection<ChangeHistoryColumn> ChangeHistoryColumns { get; set; }
		#endregion

		#region COMPUTED Reference
		/// <summary>
		/// Reference is not persisted or serialized and holds an entity in memory only when
		/// something sets it.
		/// </summary>
		[NotMapped]
		[IgnoreDataMember]
		public EntityBase Reference { get; set; }
		#endregion
	}
}
