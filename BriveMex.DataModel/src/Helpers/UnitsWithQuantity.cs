/*
 * Pairs a quantity with an array copy of the given units and sets each unit's TotalAmount to its
 * Amount times that quantity.
 */
#nullable enable
using BriveMex.DataModel.Entities;
using System.Collections.Generic;
using System.Linq;

namespace BriveMex.DataModel.Helpers
{
	public class UnitsWithQuantity
	{
		public int Quantity { get; }
		public Unit[] Units { get; }

		public UnitsWithQuantity(int quantity, IEnumerable<Unit> units)
		{
			this.Quantity = quantity;
			this.Units = units.ToArray();
			foreach(Unit unit in this.Units)
			{
				// This changes the passed Unit objects themselves, so Amount 2 with quantity 5
				// gives TotalAmount 10.
				unit.TotalAmount = unit.Amount * quantity;
			}
		}

	}
}
