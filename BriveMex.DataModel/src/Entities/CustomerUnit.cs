/*
 * Describes one unit of a customer, with its name, address and orders, tied to its owning customer
 * by CustomerId.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using BriveMex.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
	public class CustomerUnit : ExtendedEntityBase<CustomerUnit>
	{
		#region CONSTRUCTOR
		public CustomerUnit() : base()
		{
			// Proxy objects are skipped, so only plain instances start with an empty Address.
			if (!this.IsProxyObject())
				this.Address = new Models.Address();
		}
		#endregion

		#region DTO fields
		[StringLength(SmallFieldMaxLength)]
		public virtual string Name { get; set; }
		/// <summary>
		/// Not null for instances made with new, because the constructor sets it.
		/// </summary>
		public virtual Address Address { get; set; }
		#endregion

		#region RELATION CustomerUnit - Customer
		public virtual Customer Customer { get; set; }
		#endregion

		#region RELATION CustomerUnit - Order
		public virtual ICollection<Order> Orders { get; set; }
		#endregion
		/// <summary>
		/// Key of the Customer navigation above; by naming convention, both describe one relation.
		/// </summary>
		public virtual int CustomerId { get; set; }
	}
}
