/*
 * Base class for persisted entities, giving them a database-generated Id, creation and
 * modification timestamps, and equality by Id. ModifiedDate is marked as a concurrency token.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Common.DataModel.Interfaces;

namespace Common.DataModel.Models
{
    public abstract class EntityBase
    {
        public const int SmallFieldMaxLength = 255;
        public const int LargeFieldMaxLength = 4000;

        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int Id { get; set; }
        [Required]
        public virtual DateTime CreatedDate { get; set; }
        [Required]
        [ConcurrencyCheck]
        public virtual DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Both dates start at construction time, and BaseDataContext overwrites them when the
        /// entity is saved.
        /// </summary>
        internal EntityBase()
        {
            CreatedDate = DateTime.Now;
            ModifiedDate = DateTime.Now;
        }


        /// <summary>
        /// Both types must lie in one inheritance line. If either Id is positive, the Ids decide: 5
        /// and 5 are equal, 5 and 0 are not. Two unsaved entities with Id 0 are equal only when
        /// they are the same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var myType = this.GetType();
            var objType = obj.GetType();

            if (!(obj is EntityBase)
                || (!objType.IsAssignableFrom(myType) && !myType.IsAssignableFrom(objType))
                )
                return false;

            if (this.Id > 0
                || ((EntityBase)obj).Id > 0
                )
                return this.Id.Equals(((EntityBase)obj).Id);

            return this == obj;
        }

        /// <summary>
        /// Uses Id when it is positive, to match Equals, and otherwise the default object hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.Id > 0)
                return this.Id.GetHashCode();

            return base.GetHashCode();
        }
    }

    public abstract class EntityBase<TEntity> : EntityBase, ICloneable<TEntity> where TEntity : EntityBase
    {
        /// <summary>
        /// Shallow copy: Id is kept, and related objects and collections are referenced, not
        /// duplicated.
        /// </summary>
        public TEntity Clone()
        {
            return (TEntity)MemberwiseClone();
        }
    }
}
