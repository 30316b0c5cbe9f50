using Common.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
	/// <summary>
	/// The kind of a self-delivery, shared by the deliveries that name it.
	/// </summary>
	public class SelfDeliveryType : ExtendedEntityBase<SelfDeliveryType>
	{
		public virtual string Text { get; set; }
	}
}
