/*
 * Holds units, a plan image and installation images for one data set; the image list is always
 * created, so callers can add to it without null checks.
 */
using System.Collections.Generic;
using Common.FusionUtils.Serialized;

namespace BriveMex.CommonLib.Helpers
{
    public class FusionData
    {
        public FusionUnitsCom Units { get; set; }
        public FusionImageCom PlanImage { get; set; }
        public List<FusionImageCom> InstallationImages { get; set; }

        public FusionData(FusionUnitsCom units = null, FusionImageCom planImage = null, FusionImageCom installationImage = null)
        {
            Units = units;
            PlanImage = planImage;
            InstallationImages = new List<FusionImageCom>();
            // A null image leaves the list empty instead of holding a null entry.
            if (installationImage != null)
            {
                InstallationImages.Add(installationImage);
            }
        }
    }
}
