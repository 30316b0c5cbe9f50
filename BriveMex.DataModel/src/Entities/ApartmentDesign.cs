/*
 * Join entity tying one apartment to one design and carrying per-pair delivery and installation
 * state: an optional delivery batch, an installation status and date, a checkout flag and an
 * optional assigned employee id. Installation steps, pictures and log entries belong to each pair.
 * The two-argument constructor fills both the navigation properties and their foreign-key ids.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Models;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
	public class ApartmentDesign : ExtendedEntityBase<ApartmentDesign>
	{
		#region DTO fields
		/// <summary>
		/// The order in which to deliver designs in an order
		/// </summary>
		public int DeliveryOrder { get; set; } = 0;
		/// <summary>
		/// A new pair starts with InstallationStatus.None and is not checked out.
		/// </summary>
		public virtual InstallationStatus InstallationStatus { get; set; } = InstallationStatus.None;
		public virtual DateTime? InstallationDate { get; set; }
		public virtual bool IsCheckedOut { get; set; } = false;
		#endregion

		#region RELATION ApartmentDesign - Apartment
		public virtual int ApartmentId { get; set; }
		public virtual Apartment Apartment { get; set; }
		#endregion

		#region RELATION ApartmentDesign - Design
		public virtual int DesignId { get; set; }
		public virtual Design Design { get; set; }
		#endregion

		#region RELATION ApartmentDesign - DeliveryBatch
		/// <summary>
		/// Nullable, so a pair need not be placed in a delivery batch.
		/// </summary>
		public virtual int? DeliveryBatchId { get; set; }
		public virtual DeliveryBatch DeliveryBatch { get; set; }
		#endregion
		#region RELATION ApartmentDesign - AssignedTo
		public virtual int? AssignedToEmployeeId { get; set; }
		#endregion

		#region RELATION ApartmentDesign - InstallationStep
		public virtual ICollection<InstallationStep> InstallationSteps { get; set; }
		#endregion

		#region RELATION ApartmentDesign - ApartmentDesignPicture
		public virtual ICollection<ApartmentDesignPicture> ApartmentDesignPictures { get; set; }
		#endregion

		#region RELATION ApartmentDesign - ApartmentDesignLog
		public virtual ICollection<ApartmentDesignLog> Logs { get; set; }
		#endregion

		#region COMPUTED ProductionOrder
		/// <summary>
		/// ProductionOrder is neither stored nor serialized and exists only on the in-memory
		/// object.
		/// </summary>
		[NotMapped]
		[IgnoreDataMember]
		public int ProductionOrder { get; set; }
		#endregion

		#region CONSTRUCTOR

		public ApartmentDesign()
		{

		}
		/// <summary>
		/// Reads apartment.Id and design.Id here, so both arguments must be non-null; the ids are
		/// copied once and do not follow later changes to either entity.
		/// </summary>
		public ApartmentDesign(Apartment apartment, Design design)
		{
			this.Apartment = apartment;
			this.ApartmentId = apartment.Id;
			this.Design = design;
			this.DesignId = design.Id;
		}
		#endregion
	}
}
