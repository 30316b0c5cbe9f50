/*
 * Customer entity with a name, an address and company details, owning orders, units and users.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using BriveMex.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
	public class Customer : ExtendedEntityBase<Customer>
	{
		#region CONSTRUCTOR
		public Customer() : base()
		{
			// Only non-proxy instances get a fresh empty Address; proxy instances keep whatever
			// the data layer supplies.
			if (!this.IsProxyObject())
				this.Address = new Models.Address();
		}
		#endregion

		#region DTO fields
		[StringLength(SmallFieldMaxLength)]
		public virtual string Name { get; set; }
		/// <summary>
		/// Address is a model type from BriveMex.DataModel.Models rather than a separate entity,
		/// and the constructor fills it for plain instances.
		/// </summary>
		public virtual Address Address { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string UnitName { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string CompanyId { get; set; }
		public virtual bool IsUserCompany { get; set; }
		#endregion

		#region RELATION Customer - Order
		public virtual ICollection<Order> Orders { get; set; }
		#endregion

		#region RELATION Customer - Unit
		public virtual ICollection<CustomerUnit> Units { get; set; }
		#endregion

		#region RELATION Customer - User
		public virtual ICollection<User> Users { get; set; }
		#endregion
	}
}
