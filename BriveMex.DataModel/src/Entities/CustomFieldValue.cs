/*
 * Stores the string value of one CustomField for one record identified by ReferenceId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Common.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
	public class CustomFieldValue : ExtendedEntityBase<CustomFieldValue>
	{
		#region DTO fields

		[StringLength(SmallFieldMaxLength)]
		public virtual string Value { get; set; }

		#endregion DTO fields

		#region RELATION CustomFieldValue - CustomField

		public virtual int CustomFieldId { get; set; }
		public virtual CustomField CustomField { get; set; }

		#endregion

		#region RELATION CustomFieldValue - Reference
		/// <summary>
		/// ReferenceId is a bare id with no navigation property, so nothing here ties it to a
		/// particular table.
		/// </summary>
		public virtual int ReferenceId { get; set; }
		#endregion

		#region CONSTRUCTOR

		public CustomFieldValue()
		{
		}


		/// <summary>
		/// Sets only the ids and the value; the CustomField navigation is left null until it is
		/// loaded.
		/// </summary>
		public CustomFieldValue(int customFieldId, int referenceId, string value)
		{
			CustomFieldId = customFieldId;
			ReferenceId = referenceId;
			Value = value;
		}

		#endregion
	}
}
