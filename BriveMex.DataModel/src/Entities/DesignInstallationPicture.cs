/*
 * Link entity that ties a design to an installation picture file through Ids and navigation
 * properties, with no behaviour of its own.
 */
using Common.DataModel.Models;
using Common.Utils;

namespace BriveMex.DataModel.Entities;

public class DesignInstallationPicture : EntityBase<DesignInstallationPicture>
{
    public virtual int DesignId { get; set; }
    public virtual Design Design { get; set; }
    public virtual int InstallationPictureId { get; set; }
    public virtual FileData InstallationPicture { get; set; }

    public DesignInstallationPicture()
    {

    }
}
