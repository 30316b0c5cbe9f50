/*
 * Join row that links a Design to a FileData image; Design.OtherImages creates these rows when
 * images are added.
 */
using Common.DataModel.Helpers;
using Common.Utils;
using Common.DataModel.Models;
using Toolbelt.ComponentModel.DataAnnotations.Schema.V5;

namespace BriveMex.DataModel.Entities;

public class DesignImage
{
    public virtual int DesignId { get; set; }
    public virtual Design Design { get; set; }


    public virtual int ImageId { get; set; }
    public virtual FileData Image { get; set; }

    public DesignImage()
    {

    }

    /// <summary>
    /// Both arguments must be non-null; the Ids are copied as they are now, so an unsaved side
    /// contributes 0.
    /// </summary>
    public DesignImage(Design design, FileData image)
    {
        Design = design;
        DesignId = design.Id;
        Image = image;
        ImageId = image.Id;
    }
}
