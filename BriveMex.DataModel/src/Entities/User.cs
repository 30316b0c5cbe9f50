/*
 * Persisted user account with length-limited identity and contact fields, a required customer
 * link, and a login flag whose validity is computed from the last activity time rather than
 * stored.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace BriveMex.DataModel.Entities
{
    public class User : ExtendedEntityBase<User>
    {
        /// <summary>
        /// Milliseconds, compared against the time elapsed since LastActivity, so 60000 allows one
        /// minute of inactivity.
        /// </summary>
        public const int Timeout = 60000;

        [StringLength(SmallFieldMaxLength)]
        public virtual string Username { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public string FirstName { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public string LastName { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string PasswordHash { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Email { get; set; }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Phone { get; set; }

        public virtual DateTime LastActivity { get; set; }

        public virtual bool IsLoggedIn { get; set; }

        public virtual int CustomerId { get; set; }

        public virtual Customer Customer { get; set; }

        /// <summary>
        /// Computed on each read and excluded from mapping and serialization. LastActivity must be
        /// local time because it is subtracted from DateTime.Now. For example, last activity 30
        /// seconds ago gives true, and 61 seconds ago gives false even while IsLoggedIn stays set.
        /// </summary>
        [NotMapped]
        [IgnoreDataMember]
        public bool IsLoggedInValidly => IsLoggedIn && (DateTime.Now - LastActivity).TotalMilliseconds < Timeout;

        public override string ToString()
        {
            return Email;
        }
    }
}
