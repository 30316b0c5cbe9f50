/*
 * Wraps a pricing group as a summing price row, named and levelled from the group, with totals
 * keyed to its id and scoped by its parent's id.
 */
using Common.Utils.Pricing;
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Pricing
{
	public class PriceRowGroup : PriceRowSum, IPricingGroupPriceRow
	{
		public PricingGroup PricingGroup { get; private set; }

		public PriceRowGroup(IPriceRowProvider priceRowProvider, PricingGroup pricingGroup) : base(priceRowProvider, pricingGroup.Name, pricingGroup.GetLevel())
		{
			PricingGroup = pricingGroup;
			TotalForGroup = pricingGroup.Id.ToString();
			// A group with no parent id leaves the scope null.
			TotalGroupScope = pricingGroup.ParentId?.ToString();
			ProfitMoneyIsReadOnly = false;
			SelectAllSubrowsByDefault = true;
		}
	}
}
