/*
 * Extension methods that map a Fusion unit object into the Unit entity and its coordinate triple
 * into a Coordinates value. ToUnitEntity looks up the unit's catalogue and style by the catalogue
 * reference's UniqueId, copies names, sizes and price, and resolves a unit type by name. When that
 * name is unknown, it falls back to a '-' type, which is created and registered in the catalogue
 * if it does not exist yet.
 */
using Common.FusionUtils.Serialized;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using System.Collections.Generic;

namespace BriveMex.MainUI.Helpers
{
    public static class EntityConverter
    {
        public static Unit ToUnitEntity(this FusionUnitCom fusionUnit, Dictionary<int, Dictionary<string, Style>> privateStyleDict, Dictionary<int, FusionCatalogueVersion> catalogueData)
        {
            // Dictionary indexers throw KeyNotFoundException here, and in the style lookup below,
            // when the catalogue id or block name is absent.
            var catalogue = catalogueData[fusionUnit.CatRef.UniqueId];
            // Dimensions map X to Width, Y to Length and Z to Height. UnitPrice adds retail and
            // surcharge and divides by 100, so 12000 + 500 gives 125.00.
            Unit ret = new Unit
            {
                Name = fusionUnit.Name,
                OrderCode = fusionUnit.OrderCode,
                Handedness = fusionUnit.Handedness,
                Description = fusionUnit.Description,
                Amount = fusionUnit.Qty,
                Coordinates = fusionUnit.Coordinates.ToCoordinatesEntity(),
                Height = fusionUnit.Dimensions.Z,
                Width = fusionUnit.Dimensions.X,
                Length = fusionUnit.Dimensions.Y,
                Index = fusionUnit.Index,
                ReportCategory = fusionUnit.ReportCategory,
                SpecialDimensions = !fusionUnit.Dimensions.IsFixed,
                UnitPrice = (fusionUnit.Prices.Retail + fusionUnit.Prices.SurchargePrice) / 100.0m,
                Style = privateStyleDict[fusionUnit.CatRef.UniqueId][fusionUnit.DltBlock.Name],
                UnitType = catalogue.GetUnitType(fusionUnit.Name),
                AnnotationNumber = fusionUnit.AnnotationNumber
            };
            if (ret.UnitType != null)
            {
                ret.UnitTypeId = ret.UnitType.Id;
            }
            else
            {
                // A name with no matching type falls back to the catalogue's '-' type.
                ret.UnitType = catalogue.GetUnitType("-");
                if (ret.UnitType == null)
                {
                    var newUnitType = new UnitType
                    {
                        Name = "-",
                        FusionCatalogue = catalogue,
                        FusionCatalogueId = catalogue.Id
                    };
                    ret.UnitType = newUnitType;
                    // The new '-' type is added to the catalogue's UnitTypeDict under its name, so
                    // the catalogue holds it beside its other types.
                    catalogue.UnitTypeDict.Add(newUnitType.Name, newUnitType);
                }
            }
            return ret;
        }

        public static Coordinates ToCoordinatesEntity(this DimensionsCom coordinates)
        {
            return new Coordinates(coordinates.X, coordinates.Y, coordinates.Z);
        }
    }
}
