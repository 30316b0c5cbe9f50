/*
 * Summary price row that extends PriceRowTotal with purchase discount, suggested price, sale
 * discount, sale profit percent and sale profit money cells. Each cell is built from a getter, a
 * setter and a read-only predicate, so values are computed on demand from CostPrice, InitialPrice,
 * SuggestedPrice and Total rather than stored. SuggestedPrice and SaleProfitMoney add up the group
 * children that implement IPriceRowSp. Refresh re-raises change notifications for the added cells
 * after the base row's.
 */
using System.Linq;
using Common.Utils.Pricing;
using ZALRIRO.Common.Utils;

namespace BriveMex.CommonLib.Pricing
{
    public class PriceRowSum: PriceRowTotal, IPriceRowSp
    {
        public PriceRowCell PurchaseDiscountPercent { get; }


        public PriceRowCell SuggestedPrice { get; }

        public PriceRowCell SaleDiscountPercent { get; }


        public PriceRowCell SaleProfitPercent { get; }

        public PriceRowCell SaleProfitMoney { get; }

        public PriceRowSum(IPriceRowProvider priceRowProvider, string header, int level) : base(priceRowProvider, header)
        {
            ShowCostPrice = true;
            ShowInitialPrice = true;
            ShowPriceWithProfit = false;

            // The percent is derived from initial and cost price; writing it sets a new CostPrice
            // instead of storing the percent.
            PurchaseDiscountPercent = new PriceRowCell(
                null,
                nameof(PurchaseDiscountPercent),
                null,
                () => PriceRow.CalculateDiscountPercentFromResultPrice(InitialPrice.Value, CostPrice.Value),
                value =>
                {
                    CostPrice.Value = PriceRow.CalculateCostPriceFromDiscountPercent(InitialPrice.Value, value);
                },
                () => IsReadOnly);

            // Both lambdas read SuggestedPrice only when called, so they work even though it is
            // assigned further down; writing the multiplier or profit percent changes
            // SuggestedPrice.
            Multiplier1 = new GenericPriceCellValue<double?>(
                () => PriceRow.CalculateMultiplierFromResultPrice(CostPrice.Value, SuggestedPrice.Value),
                value => { SuggestedPrice.Value = PriceRow.CalculatePriceFromMultiplier(CostPrice.Value, value); },
                () => IsReadOnly);

            ProfitPercent = new GenericPriceCellValue<double?>(
                () => PriceRow.CalculateGrossProfitPercentFromResultPrice(CostPrice.Value, SuggestedPrice.Value),
                value => { SuggestedPrice.Value = PriceRow.CalculatePriceFromGrossProfitPercent(CostPrice.Value, value); },
                () => IsReadOnly);

            // Children without a value count as zero; for example, children at 100 and 50 with
            // TotalMultiplier 2 give 300.
            SuggestedPrice = new PriceRowCell(
                null,
                nameof(SuggestedPrice),
                null,
                () => GetGroupChildren().OfType<IPriceRowSp>().Sum(r => r.SuggestedPrice.Value.GetActualNumberOrZero()) * TotalMultiplier,
                SetSuggestedPrice,
                () => IsReadOnly);

            // Compares SuggestedPrice with Total; writing a discount recomputes Total from
            // SuggestedPrice.
            SaleDiscountPercent = new PriceRowCell(
                null,
                nameof(SaleDiscountPercent),
                null,
                () => PriceRow.CalculateDiscountPercentFromResultPrice(SuggestedPrice.Value, Total.Value),
                value =>
                {
                    Total.Value = PriceRow.CalculatePriceFromDiscountPercent(SuggestedPrice.Value, value);
                },
                () => IsReadOnly);

            // Always read-only and the setter discards input, so this percent can only follow
            // CostPrice and Total.
            SaleProfitPercent = new PriceRowCell(
                null,
                nameof(SaleProfitPercent),
                null,
                () => PriceRow.CalculateGrossProfitPercentFromResultPrice(CostPrice.Value, Total.Value),
                value => { },
                () => true);

            // Summed from the children like SuggestedPrice, but its read-only predicate always
            // returns true.
            SaleProfitMoney = new PriceRowCell(
                null,
                nameof(SaleProfitMoney),
                null,
                () => GetGroupChildren().OfType<IPriceRowSp>().Sum(r => r.SaleProfitMoney.Value.GetActualNumberOrZero()) * TotalMultiplier,
                SetSaleProfitMoney,
                () => true);


            PriceRow.SetNameAndAppearance(header, level, this);
        }

        public override void Refresh()
        {
            base.Refresh();
            PurchaseDiscountPercent.TriggerNotifyValueChanged();
            ProfitPercent.TriggerNotifyValueChanged();
            SuggestedPrice.TriggerNotifyValueChanged();
            SaleDiscountPercent.TriggerNotifyValueChanged();
            SaleProfitPercent.TriggerNotifyValueChanged();
            SaleProfitMoney.TriggerNotifyValueChanged();
        }

        /// <summary>
        /// Passes the value to the base SetCurrency with a selector that casts each row to
        /// IPriceRowSp and picks its SuggestedPrice cell.
        /// </summary>
        private void SetSuggestedPrice(double? value)
        {
            SetCurrency(value, r => ((IPriceRowSp) r).SuggestedPrice);
        }

        private void SetSaleProfitMoney(double? value)
        {
            SetCurrency(value, r => ((IPriceRowSp)r).SaleProfitMoney);
        }
    }
}
