/*
 * Entity for a house inside a project, with a name, an address and its apartments.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Common.DataModel.Models;
using Common.DataModel.Interfaces;
using Common.DataModel.Helpers;
using Microsoft.EntityFrameworkCore;
using ZALRIRO.Common.Utils;
using Common.Utils;
using BriveMex.DataModel.Models;
using System.ComponentModel.DataAnnotations;

namespace BriveMex.DataModel.Entities
{
    public class House : ExtendedEntityBase<House>
    {
        /// <summary>
        /// Only objects that IsProxyObject does not report as proxies get an empty Address here, so
        /// a plainly constructed House never starts with a null Address.
        /// </summary>
        public House()
        {
            if (!EntityFrameworkExtensions.IsProxyObject(this))
            {
                Address = new Address();
            }
        }

        [StringLength(SmallFieldMaxLength)]
        public virtual string Name { get; set; }
        public virtual Address Address { get; set; }
        public virtual int ProjectId { get; set; }
        public virtual Project Project { get; set; }
        public virtual ICollection<Apartment> Apartments { get; set; }
    }
}
