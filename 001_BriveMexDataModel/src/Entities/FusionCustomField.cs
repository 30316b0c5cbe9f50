using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using BriveMex.DataModel.Models;
using Tomers.WPF.Localization;
using static BriveMex.DataModel.Resources.Localizations.UnitLocalizations;
using static BriveMex.DataModel.Resources.Localizations.PackingLocalizations;
using static BriveMex.DataModel.Resources.Localizations.ProjectsLocalization;
using static BriveMex.DataModel.Resources.Localizations.ProductSearchLocalizations;
using static BriveMex.DataModel.Resources.Localizations.FileDataLocalizations;
using static BriveMex.DataModel.Resources.Localizations.SerialNumberLocalizations;
using static BriveMex.DataModel.Resources.Localizations.FirmLocalizations;
using static BriveMex.DataModel.Resources.Localizations.MediaLocalizations;
using static BriveMex.DataModel.Resources.Localizations.StockLocalizations;
using static BriveMex.DataModel.Resources.Localizations.IntDataLocalisations;
using static BriveMex.DataModel.Resources.Localizations.AddressLocalizations;
using static BriveMex.DataModel.Resources.Localizations.MessageLocalizations;
using static BriveMex.DataModel.Resources.Localizations.PhaseTypeLocalizations;

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// A custom field with a title and two text settings. Unlike the name fields on other entities,
    /// these strings carry no StringLength limit.
    /// </summary>
    public class FusionCustomField : ExtendedEntityBase<FusionCustomField>
    {
        public virtual string GeneralTextTitle { get; set; }

        public virtual string ValueSource { get; set; }

        public virtual string ValueProperty { get; set; }
    }
}
