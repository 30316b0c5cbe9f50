/*
 * Maps PricingColumnType values to translated column captions and back. AsString picks a
 * GetTranslation member for each column. FromString reverses it by translating every value and
 * comparing the text. ToList and Values walk every value Enum.GetValues returns, sorted by
 * underlying value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriveMex.DataModel.Models;

namespace BriveMex.CommonLib.Helpers
{
    public static class PricingColumnTypeExtensions
    {
        /// <summary>
        /// The property is re-enumerated on every read, and OfType turns the boxed array from
        /// Enum.GetValues into typed values.
        /// </summary>
        public static IEnumerable<PricingColumnType> Values
        {
            get { return Enum.GetValues(typeof(PricingColumnType)).OfType<PricingColumnType>(); }
        }

        public static string AsString(this PricingColumnType type)
        {
            switch (type)
            {
                case PricingColumnType.PriceListPrice:
                    return GetTranslation.PriceListPrice;
                case PricingColumnType.PurchaseDiscountPercent:
                    return GetTranslation.PurchaseDiscountPercent;
                // Captions do not always follow the member name: ConstructionPrice uses Price, KAT
                // uses Multiplier and GrossProfitMoney uses GrossProfit.
                case PricingColumnType.ConstructionPrice: 
                    return GetTranslation.Price;
                case PricingColumnType.KAT: 
                    return GetTranslation.Multiplier;
                case PricingColumnType.GrossProfitPercent: 
                    return GetTranslation.GrossProfitPercent;
                case PricingColumnType.GrossProfitMoney: 
                    return GetTranslation.GrossProfit;
                case PricingColumnType.SuggestedPrice: 
                    return GetTranslation.SuggestedPrice;
                case PricingColumnType.SaleDiscountPercent: 
                    return GetTranslation.SaleDiscountPercent;
                case PricingColumnType.SaleGrossProfitPercent: 
                    return GetTranslation.SaleGrossProfitPercent;
                case PricingColumnType.SaleGrossProfitMoney: 
                    return GetTranslation.SaleGrossProfitMoney;
                case PricingColumnType.SellPrice: 
                    return GetTranslation.SellPrice;
                default:
                    throw new ArgumentOutOfRangeException("Pricing column type");
            }
        }

        /// <summary>
        /// If two columns ever translate to the same text, the first in enum order wins. Unmatched
        /// or null text raises ArgumentException.
        /// </summary>
        public static PricingColumnType FromString(this string type)
        {
            foreach (PricingColumnType value in Enum.GetValues(typeof(PricingColumnType)))
            {
                if (AsString(value) == type)
                {
                    return value;
                }
            }

            throw new ArgumentException($"{type} does not match any PricingColumnType");
        }

        /// <summary>
        /// This has no Distinct, so every entry Enum.GetValues returns yields one caption, and any
        /// alias names would repeat their value's caption.
        /// </summary>
        public static List<string> ToList()
        {
            var list = new List<string>();
            foreach (PricingColumnType value in Enum.GetValues(typeof(PricingColumnType)))
            {
                list.Add(AsString(value));
            }

            return list;
        }
    }
}
