/*
 * Stores a supplier with its type, a default flag, a login user name, a password hash and a
 * service URL. Names and credentials are limited to the small field length and the URL to the
 * large one.
 */
using Common.DataModel.Models;
using BriveMex.DataModel.Models;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
	public class Supplier : ExtendedEntityBase<Supplier>
	{
		[StringLength(SmallFieldMaxLength)]
		public virtual string Name { get; set; }
		public virtual bool IsDefault { get; set; }
		public virtual SupplierType SupplierType { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string Username { get; set; }
		[StringLength(SmallFieldMaxLength)]
		public virtual string PasswordHash { get; set; }
		[StringLength(LargeFieldMaxLength)]
		public virtual string Url { get; set; }
	}
}
