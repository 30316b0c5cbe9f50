/*
 * Describes shortage orders for a house in a project. An order has a type and a draft flag and
 * holds rows, each naming a product code and an amount. Each row links to the apartments it
 * concerns and to picture files.
 */
using Common.DataModel.Models;
using System.Collections.Generic;

namespace BriveMex.DataModel.Entities
{
	public class ShortageOrder : EntityBase<ShortageOrder>
	{
		public virtual Project Project { get; set; }
		public virtual int ProjectId { get; set; }
		public virtual bool IsDraft { get; set; }
		public virtual House House { get; set; }
		public virtual int HouseId { get; set; }
		public virtual ShortageOrderType ShortageOrderType { get; set; }
		public virtual int ShortageOrderTypeId { get; set; }
		public virtual string Description { get; set; }
		public virtual ICollection<ShortageOrderRow> ShortageOrderRows { get; set; }
	}

	/// <summary>
	/// Join row between a shortage order row and one apartment, so that one row can cover several
	/// apartments.
	/// </summary>
	public class ShortageOrderApartment : EntityBase<ShortageOrderApartment>
	{
		public virtual int ShortageOrderRowId { get; set; }
		public virtual ShortageOrderRow ShortageOrderRow { get; set; }
		public virtual int ApartmentId { get; set; }
		public virtual Apartment Apartment { get; set; }
	}

	public class ShortageOrderRow : EntityBase<ShortageOrderRow>
	{
		public virtual string ProductCode { get; set; }
		public virtual int Amount { get; set; }
		public virtual string Description { get; set; }
		public virtual int ShortageOrderId { get; set; }
		public virtual ShortageOrder ShortageOrder { get; set; }
		public virtual ICollection<ShortageOrderApartment> Apartments { get; set; }
		public virtual ICollection<ShortageOrderRowPicture> Pictures { get; set; }
	}

	/// <summary>
	/// Attaches one stored FileData picture to a row; a row can have many pictures.
	/// </summary>
	public class ShortageOrderRowPicture : EntityBase<ShortageOrderRowPicture>
	{
		public virtual ShortageOrderRow ShortageOrderRow { get; set; }
		public virtual int ShortageOrderRowId { get; set; }
		public virtual FileData FileData { get; set; }
		public virtual int FileDataId { get; set; }
	}

	/// <summary>
	/// Lookup of order types by code and description, referenced by each ShortageOrder.
	/// </summary>
	public class ShortageOrderType : EntityBase<ShortageOrderType>
	{
		public virtual string Code { get; set; }
		public virtual string Description { get; set; }
	}
}
