/*
 * Collects price sources, each from a script result or from a unit and quantity, into a flat list
 * and a lookup keyed by pricing group and then by order id. Both public Add overloads route
 * through the private Add, which fills both stores.
 */
using System.Collections.Generic;
using BriveMex.DataModel.Entities;

namespace BriveMex.CommonLib.Pricing;

internal class PriceData
{
	private List<PriceSource> _costPrices;

	public Dictionary<PricingGroup, Dictionary<int, List<PriceSource>>> GroupedCostPrices { get; }

	public PriceData()
	{
		_costPrices = new List<PriceSource>();
		GroupedCostPrices = new Dictionary<PricingGroup, Dictionary<int, List<PriceSource>>>();
	}

	internal void Add(PricingGroup pricingGroup, int orderId, decimal result, Script script)
	{
		PriceSource newCostPrice = new PriceSource(pricingGroup, orderId, result, script);
		Add(pricingGroup, orderId, newCostPrice);
	}

	internal void Add(PricingGroup pricingGroup, int orderId, Unit unit, int quantity)
	{
		PriceSource newCostPrice = new PriceSource(pricingGroup, orderId, quantity, unit);
		Add(pricingGroup, orderId, newCostPrice);
	}

	private void Add(PricingGroup pricingGroup, int orderId, PriceSource newCostPrice)
	{
		_costPrices.Add(newCostPrice);
		// Missing group and order entries are created on first use, so a repeated group and order
		// id appends to the existing list.
		if (!GroupedCostPrices.ContainsKey(pricingGroup))
		{
			GroupedCostPrices.Add(pricingGroup, new Dictionary<int, List<PriceSource>>());
		}
		Dictionary<int, List<PriceSource>> dictionary = GroupedCostPrices[pricingGroup];
		if (!dictionary.ContainsKey(orderId))
		{
			dictionary.Add(orderId, new List<PriceSource>());
		}
		dictionary[orderId].Add(newCostPrice);
	}
}
