/*
 * Builds a row that applies a percentage to the combined totals of its group's children. The
 * header text comes from DisplayString formatted with that percentage, and every numeric cell
 * except Total is read-only. Total is computed on each read from GetGroupChildren and
 * TotalMultiplier. Editing Total does not store the amount. It solves a new TotalMultiplier from
 * the children's sum, so the row keeps tracking later changes in the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRIRO.Common.Utils.Extensions;
using ZALRIRO.Common.Utils;

namespace Common.Utils.Pricing
{
    public class PriceRowAdditionalPercent : PriceRowSubtotal
    {
        public PriceRowAdditionalPercent(IPriceRowProvider priceRowProvider)
            : base(priceRowProvider, null)
        {
            IsBold = false;

            // The header is derived and cannot be set: assigning it throws, and callers change
            // DisplayString instead.
            Header = new GenericPriceCellValue<string>(() => DisplayString.FormatEx(TotalMultiplier * 100), _ =>
            {
                throw new InvalidOperationException("Use DisplayString.");
            });

            CostPrice = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            Multiplier1 = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            Multiplier2 = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            FactoryDiscount = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            FactoryMoney = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            DiscountedPrice = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            InitialPrice = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            CostPrice = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            ProfitMoney = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            ProfitPercent = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            Subtotal = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            PriceWithProfit = new PriceCellDoubleValue
            {
                IsReadOnly = true
            };

            Total = new GenericPriceCellValue<double?>(
                getter: () =>
                {
                    IEnumerable<IPriceRow> children = GetGroupChildren();

                    // Children with totals 100 and 50 and a multiplier of 0.2 give (100 + 50) ×
                    // 0.2 = 30.
                    return children.Sum(r => r.Total.Value.GetActualNumberOrZero()) * TotalMultiplier;
                },
                setter: value =>
                {
                     // The children's sum before the edit, read directly so a zero multiplier still yields it.
                     var valueInPreviouscurrency = (double?)GetGroupChildren().Sum(r => r.Total.Value.GetActualNumberOrZero());

                    var newValue = value.GetActualNumberOrZero();
                    var denominator = valueInPreviouscurrency.GetActualNumberOrNull();
                    // Setting 45 over a children's sum of 150 gives a multiplier of 0.3; if the
                    // denominator or the quotient is null, the multiplier falls back to 1.
                    TotalMultiplier = (denominator == null ? null : newValue / denominator) ?? 1;
                },
                isReadOnlyFunc: () => false
            );
        }

        public override bool IsPropertyEditable(string property)
        {
            // Only Total is editable on this row; every other property is refused without
            // consulting the base rule.
            if (property == nameof(Total) || property == nameof(DisplayTotal))
                return true;

            return false;
        }

        public string DisplayString
        {
            get => _displayString;
            set
            {
                _displayString = value;
                // The header getter reads DisplayString, so a change here is announced as a Header
                // change.
                OnPropertyChanged("Header");
            }
        }

        private string _displayString;
    }
}
