/*
 * Links a stored picture file to an ApartmentDesign, and optionally to the shortage order row or
 * installation step it documents.
 */
using Common.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
	public class ApartmentDesignPicture : EntityBase<ApartmentDesignPicture>
	{
		#region RELATION ApartmentDesignPicture - ApartmentDesign
		public virtual int ApartmentDesignId { get; set; }
		public virtual ApartmentDesign ApartmentDesign { get; set; }
		#endregion

		#region RELATION ApartmentDesignPicture - ShortageOrderRow
		/// <summary>
		/// The shortage row and installation step keys are both nullable, so a picture can belong
		/// to neither, one or both.
		/// </summary>
		public virtual int? ShortageOrderRowId { get; set; }
		public virtual ShortageOrderRow ShortageOrderRow { get; set; }
		#endregion

		#region RELATION ApartmentDesignPicture - InstallationStep
		public virtual int? InstallationStepId { get; set; }
		public virtual InstallationStep InstallationStep { get; set; }
		#endregion
		#region RELATION ApartmentDesignPicture - Picture
		public virtual int PictureId { get; set; }
		public virtual FileData Picture { get; set; }
		#endregion
	}
}
