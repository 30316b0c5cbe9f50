using System;
using System.Linq;
using ZALRIRO.Common.Utils;

namespace Common.Utils.Pricing
{
    /// <summary>
    /// A bold row summing its group's rows (see GetGroupChildren). Subtotal is the plain sum of
    /// the children's totals; Total is that sum times TotalMultiplier, and setting it spreads the
    /// change over the children. The price columns show the children's sums.
    /// </summary>
    public class PriceRowSubtotal : PriceRowBase
    {
        private double _totalMultiplier = 1;
        private bool _profitMoneyIsReadOnly = true;

        public PriceRowSubtotal(IPriceRowProvider priceRowProvider, string header)
            : base(priceRowProvider)
        {
            IsBold = true;
            Header.Value = header ?? string.Empty;

            InitialPrice = SumCell(x => x.InitialPrice, () => true);
            CostPrice = SumCell(x => x.CostPrice, () => IsReadOnly);
            FactoryMoney = SumCell(x => x.FactoryMoney, () => true);
            ProfitMoney = SumCell(x => x.ProfitMoney, () => IsReadOnly || ProfitMoneyIsReadOnly);
            PriceWithProfit = SumCell(x => x.PriceWithProfit, () => true);
            DiscountedPrice = SumCell(x => x.DiscountedPrice, () => true);
            Subtotal = new GenericPriceCellValue<double?>(
                () => GetGroupChildren().Sum(x => x.Total?.Value.GetActualNumberOrZero() ?? 0),
                _ => throw new InvalidOperationException("The subtotal is computed."),
                () => true);
            Total = SumCell(x => x.Total, () => IsReadOnly);
        }

        /// <summary>
        /// The factor applied to the children's sums, e.g. 1.24 for a total with 24 % VAT.
        /// </summary>
        public double TotalMultiplier
        {
            get => _totalMultiplier;
            set
            {
                _totalMultiplier = value;
                OnPropertyChanged(nameof(TotalMultiplier));
            }
        }

        public bool ProfitMoneyIsReadOnly
        {
            get => _profitMoneyIsReadOnly;
            set
            {
                _profitMoneyIsReadOnly = value;
                ProfitMoney?.TriggerNotifyIsReadOnlyChanged();
            }
        }

        protected override double GetSumMultiplier()
        {
            return TotalMultiplier;
        }

        /// <summary>
        /// A cell showing the children's sum of one column times TotalMultiplier; setting it
        /// spreads the new value over the children.
        /// </summary>
        protected GenericPriceCellValue<double?> SumCell(Func<IPriceRow, IPriceCellValue<double?>> getCell, Func<bool> isReadOnly)
        {
            return new GenericPriceCellValue<double?>(
                () => GetGroupChildren().Sum(x => getCell(x)?.Value.GetActualNumberOrZero() ?? 0) * TotalMultiplier,
                value => SetCurrency(value, getCell),
                isReadOnly);
        }
    }
}
