using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;

using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using static BriveMex.DataModel.Resources.Localizations.UnitLocalizations;
using static BriveMex.DataModel.Resources.Localizations.PackingLocalizations;
using static BriveMex.DataModel.Resources.Localizations.FileDataLocalizations;
using static BriveMex.DataModel.Resources.Localizations.SerialNumberLocalizations;
using static BriveMex.DataModel.Resources.Localizations.MediaLocalizations;
using static BriveMex.DataModel.Resources.Localizations.StockLocalizations;
using static BriveMex.DataModel.Resources.Localizations.IntDataLocalisations;
using static BriveMex.DataModel.Resources.Localizations.AddressLocalizations;
using static BriveMex.DataModel.Resources.Localizations.PhaseTypeLocalizations;

namespace BriveMex.DataModel.Entities
{
    /// <summary>
    /// A message between two users, stored by ids only.
    /// </summary>
    public class Message : EntityBase<Message>
    {
        /// <summary>
        /// Plain ids with no navigation properties, so sender and recipient are not loaded with the
        /// message.
        /// </summary>
        public virtual int SenderId { get; set; }
        public virtual int RecipientId { get; set; }

        [StringLength(255)]
        public virtual string Header { get; set; }

        /// <summary>
        /// Bodies over 4000 characters fail validation.
        /// </summary>
        [StringLength(4000)]
        public virtual string BodyText { get; set; }
        /// <summary>
        /// False until the recipient reads the message.
        /// </summary>
        public virtual bool ReadByRecipient { get; set; }
    }
}
