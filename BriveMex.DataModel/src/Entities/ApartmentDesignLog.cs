/*
 * Stores one text log entry, with the name of the user who wrote it, attached to a single
 * ApartmentDesign through ApartmentDesignId.
 */
using Common.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
	public class ApartmentDesignLog : EntityBase<ApartmentDesignLog>
	{
		#region DTO fields
		public virtual string LogText { get; set; }
		public virtual string Username { get; set; }
		#endregion

		#region RELATION ApartmentDesign - ApartmentDesignLog
		public virtual ApartmentDesign ApartmentDesign { get; set; }
		public virtual int ApartmentDesignId { get; set; }
		#endregion
	}
}
