/*
 * Entity for one installation phase of an apartment design, holding a comment, an optional
 * signature file and its checklist entries.
 */
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using BriveMex.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
    public class InstallationStep : EntityBase<InstallationStep>
    {
        public virtual int PhaseTypeId { get; set; }
        public virtual PhaseType PhaseType { get; set; }
        public virtual int ApartmentDesignId { get; set; }
        public virtual ApartmentDesign ApartmentDesign { get; set; }
        /// <summary>
        /// Nullable, so a step may exist without a signature.
        /// </summary>
        public virtual int? SignatureId { get; set; }
        public virtual FileData Signature { get; set; }
        public virtual ICollection<InstallationStepCheckList> InstallationStepCheckList { get; set; }
        public virtual string Comment { get; set; }
    }
}
