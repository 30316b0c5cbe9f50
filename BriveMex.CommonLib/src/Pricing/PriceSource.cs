/*
 * Holds one contribution to a price for a pricing group and order. It is either a unit's price
 * times a quantity or a script result with multiplier 1. For example, a unit price of 2.50 with
 * quantity 4 gives a TotalValue of 10.00.
 */
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Pricing;

public class PriceSource
{
    private decimal _value;

    public PricingGroup PricingGroup { get; }

    public int OrderId { get; }

    public int Multiplier { get; }

    public object Source { get; }

    public decimal TotalValue => _value * (decimal)Multiplier;

    public PriceSource(PricingGroup pricingGroup, int orderId, int quantity, Unit unit)
    {
        PricingGroup = pricingGroup;
        OrderId = orderId;
        _value = unit.UnitPrice;
        Multiplier = quantity;
        Source = unit;
    }

    public PriceSource(PricingGroup pricingGroup, int orderId, decimal result, Script script)
    {
        PricingGroup = pricingGroup;
        OrderId = orderId;
        _value = result;
        Multiplier = 1;
        Source = script;
    }
}
