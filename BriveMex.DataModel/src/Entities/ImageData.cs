/*
 * Entity tying a stored file to a catalogue version, with a description and an ImageType.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using BriveMex.DataModel.Models;

namespace BriveMex.DataModel.Entities
{
    public class ImageData : ExtendedEntityBase<ImageData>
    {
        [StringLength(SmallFieldMaxLength)]
        public virtual string Description { get; set; }
        public virtual ImageType Type { get; set; }
        /// <summary>
        /// Non-nullable, so every image must belong to a catalogue version.
        /// </summary>
        public virtual int FusionCatalogueVersionId { get; set; }
        public virtual FusionCatalogueVersion FusionCatalogueVersion { get; set; }
        public virtual int FileId { get; set; }
        public virtual FileData File { get; set; }
    }
}
