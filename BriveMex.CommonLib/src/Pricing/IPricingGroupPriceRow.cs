/*
 * Describes a price row that also reports the PricingGroup it belongs to.
 */
using Common.DataModel.Models;
using Common.Utils.Pricing;
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Pricing
{
    public interface IPricingGroupPriceRow : IPriceRow
    {
        PricingGroup PricingGroup { get; }
    }
}
