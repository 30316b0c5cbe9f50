/*
 * Entity for a message between two users, with a length-limited header and body and a read flag
 * set for the recipient.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;

using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    public class Message : EntityBase<Message>
    {
        /// <summary>
        /// Plain ids with no navigation properties on this entity.
        /// </summary>
        public virtual int SenderId { get; set; }
        public virtual int RecipientId { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Header { get; set; }

        [StringLength(LargeFieldMaxLength)]
        public virtual string BodyText { get; set; }
        public virtual bool ReadByRecipient { get; set; }
    }
}
