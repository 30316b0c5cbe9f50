using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using BriveMex.DataModel.Models;
using static BriveMex.DataModel.Resources.Localizations.UnitLocalizations;
using static BriveMex.DataModel.Resources.Localizations.PackingLocalizations;
using static BriveMex.DataModel.Resources.Localizations.ProductSearchLocalizations;
using static BriveMex.DataModel.Resources.Localizations.FileDataLocalizations;
using static BriveMex.DataModel.Resources.Localizations.SerialNumberLocalizations;
using static BriveMex.DataModel.Resources.Localizations.FirmLocalizations;
using static BriveMex.DataModel.Resources.Localizations.MediaLocalizations;
using static BriveMex.DataModel.Resources.Localizations.StockLocalizations;
using static BriveMex.DataModel.Resources.Localizations.IntDataLocalisations;
using static BriveMex.DataModel.Resources.Localizations.MessageLocalizations;
using static BriveMex.DataModel.Resources.Localizations.PhaseTypeLocalizations;

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// An icon image owned by one catalogue version and listed in its Icons collection.
    /// </summary>
    public class ImageData : ExtendedEntityBase<ImageData>
    {
        [StringLength(255)]
        public virtual string Description { get; set; }
        public virtual ImageType Type { get; set; }
        /// <summary>
        /// Both keys are non-nullable, so an image always needs a catalogue version and a stored
        /// file.
        /// </summary>
        public virtual int FusionCatalogueVersionId { get; set; }
        public virtual FusionCatalogueVersion FusionCatalogueVersion { get; set; }
        public virtual int FileId { get; set; }
        public virtual FileData File { get; set; }
    }
}
