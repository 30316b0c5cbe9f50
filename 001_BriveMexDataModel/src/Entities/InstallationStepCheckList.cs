using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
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

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// Marks one phase item as checked or not within an installation step.
    /// </summary>
    public class InstallationStepCheckList : EntityBase<InstallationStepCheckList>
    {
        public virtual bool Checked { get; set; }
        public virtual int ItemId { get; set; }
        public virtual PhaseItem Item { get; set; }
        /// <summary>
        /// No key property is declared, so the column to the step follows EF Core naming by
        /// convention.
        /// </summary>
        public virtual InstallationStep InstallationStep { get; set; }
    }
}
