/*
 * Entity with three unbounded text fields: a title, a value source and a value property; no
 * StringLength limit is applied to them.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using BriveMex.DataModel.Models;
using Tomers.WPF.Localization;

namespace BriveMex.DataModel.Entities
{
    public class FusionCustomField : ExtendedEntityBase<FusionCustomField>
    {
        public virtual string GeneralTextTitle { get; set; }

        public virtual string ValueSource { get; set; }

        public virtual string ValueProperty { get; set; }
    }
}
