/*
 * Project entity with a unique number, a type, an address, a state and its orders, houses, style
 * collections, variable values and deliveries. New projects start active with an empty Address.
 * GetNextSequenceValue hands out project numbers from a database sequence and skips values already
 * stored.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.DataModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlTypes;
using ZALRIRO.Common.Utils.Extensions;
using System.Security.Principal;

namespace BriveMex.DataModel.Entities
{
    public class Project : ExtendedEntityBase<Project>
    {
        public Project()
        {
            IsActive = true;
            // Only instances that IsProxyObject does not flag get a fresh Address, so a proxy
            // keeps whatever address is loaded for it.
            if (!Common.DataModel.Helpers.EntityFrameworkExtensions.IsProxyObject(this))
            {
                Address = new Address();
            }
        }


        #region Properties

        /// <summary>
        /// The unique index rejects a second project with the same Number, which is why
        /// GetNextSequenceValue skips taken values.
        /// </summary>
        [IndexColumn(IsUnique = true)]

        public virtual long Number { get; set; }

        [StringLength(SmallFieldMaxLength)]

        public virtual string Name { get; set; }

        public virtual ProjectType Type { get; set; }

        public virtual Address Address { get; set; }

        [IndexColumn]
        public virtual bool IsActive { get; set; }


        public virtual int ProjectStateId { get; set; }

        public virtual ProjectState State { get; set; }

        public virtual ICollection<Order> Orders { get; set; }

        public virtual ICollection<House> Houses { get; set; }

        public virtual ICollection<StyleCollection> StyleCollections { get; set; }

        public virtual ICollection<VariableValue> VariableValue { get; set; }

        public virtual ICollection<DeliveryBatch> Deliveries { get; set; }

        

        #endregion


        public static int GetNextSequenceValue(IDataContext context)
        {
            // The raw SQL aliases the sequence value as Number so it maps onto NumberSequence.
            var query = ((DbSet<NumberSequence>)context.GetNonEntityQuery<NumberSequence>()).FromSqlRaw("SELECT NEXT VALUE FOR ProjectNrSequence AS Number");

            var num = query.ToList().First().Number;

            var projectWithSameNumber = context.GetQuery<Project>().Where(o => o.Number == num).FirstOrDefault();

            if (projectWithSameNumber != null)
            {
                // Each clash uses up one sequence step and the method recurses until it finds a
                // number no project holds.
                return GetNextSequenceValue(context);
            }

            return num;
        }

       
    }
}
