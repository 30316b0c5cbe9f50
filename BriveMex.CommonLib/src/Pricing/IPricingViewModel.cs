/*
 * Lists what a pricing view supplies: units with quantities, the order ids and the apartment
 * count.
 */
using System.Collections.Generic;
using BriveMex.DataModel.Helpers;

namespace BriveMex.CommonLib.Pricing
{
    public interface IPricingViewModel
    {
        List<UnitsWithQuantity> UnitsWithQuantity { get; }
        List<int> OrderIds { get; }
        int ApartmentCount { get; }
    }
}
