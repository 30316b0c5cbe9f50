/*
 * Models a self-delivery for a house in a project, covering a set of apartments and a checklist.
 * SelfDeliveryApartment joins a delivery to each apartment. SelfDeliveryItemCheck pairs a delivery
 * with a reusable SelfDeliveryItem text and records whether that item is checked for the delivery.
 */
using Common.DataModel.Models;
using ZALRIRO.Common.DataModel.Helpers;
using BriveMex.DataModel.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;


namespace BriveMex.DataModel.Entities
{
	public class SelfDelivery : ExtendedEntityBase<SelfDelivery>
	{
		public virtual int ProjectId { get; set; }
		public virtual Project Project { get; set; }
		public virtual int HouseId { get; set; }
		public virtual House House { get; set; }
		public virtual ICollection<SelfDeliveryApartment> Apartments { get; set; }
		public virtual int TypeId { get; set; }
		public virtual SelfDeliveryType Type { get; set; }
		public virtual ICollection<SelfDeliveryItemCheck> Items { get; set; }
		public virtual string Description { get; set; }
	}

	public class SelfDeliveryApartment : ExtendedEntityBase<SelfDeliveryApartment>
	{
		public virtual int ApartmentId { get; set; }
		public virtual Apartment Apartment { get; set; }
		public virtual int SelfDeliveryId { get; set; }
		public virtual SelfDelivery SelfDelivery { get; set; }
	}

	public class SelfDeliveryItem : ExtendedEntityBase<SelfDeliveryItem>
	{
		public virtual string Text { get; set; }
	}

	/// <summary>
	/// There is one row per delivery and item, so the same item text can be checked in one delivery
	/// and unchecked in another.
	/// </summary>
	public class SelfDeliveryItemCheck : ExtendedEntityBase<SelfDeliveryItemCheck>
	{
		public virtual int SelfDeliveryId { get; set; }
		public virtual SelfDelivery SelfDelivery { get; set; }
		public virtual int SelfDeliveryItemId { get; set; }
		public virtual SelfDeliveryItem SelfDeliveryItem { get; set; }
		public virtual bool Checked { get; set; }
	}
}
