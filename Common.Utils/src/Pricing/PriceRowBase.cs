using System;
using System.Collections.Generic;
using System.Linq;
using ZALRIRO.Common.Utils;

namespace Common.Utils.Pricing
{
    /// <summary>
    /// The common part of all price rows: the cells, the flags the grid reads, and the grouping
    /// that totals use. Derived rows create the cells they need; a cell left null shows empty.
    /// </summary>
    public abstract class PriceRowBase : Observable, IPriceRow
    {
        private bool _isBold;
        private bool _isSelected;
        private bool _isAdjustable;
        private bool _isEditable = true;
        private bool _isReadOnly;
        private string _backgroundColor;

        /// <summary>
        /// The total of rows whose Total cell keeps its value here.
        /// </summary>
        protected double? _total;

        protected PriceRowBase(IPriceRowProvider priceRowProvider)
        {
            PriceRowProvider = priceRowProvider;
            Header = new PriceCellValue<string>(string.Empty) { IsReadOnly = true };
            // The shown total follows Total, whichever cell a derived row puts there.
            DisplayTotal = new GenericPriceCellValue<double?>(
                () => Total?.Value,
                value =>
                {
                    if (Total != null)
                    {
                        Total.Value = value;
                    }
                },
                () => Total == null || Total.IsReadOnly);
        }

        public IPriceRowProvider PriceRowProvider { get; }

        public IPriceRow Parent { get; protected set; }

        public IPriceCellValue<string> Header { get; protected set; }

        public IPriceCellValue<double?> InitialPrice { get; protected set; }

        public IPriceCellValue<double?> FactoryDiscount { get; protected set; }

        public IPriceCellValue<double?> FactoryMoney { get; protected set; }

        public IPriceCellValue<double?> CostPrice { get; protected set; }

        public IPriceCellValue<double?> Multiplier1 { get; protected set; }

        public IPriceCellValue<double?> Multiplier2 { get; protected set; }

        public IPriceCellValue<double?> ProfitPercent { get; protected set; }

        public IPriceCellValue<double?> ProfitMoney { get; protected set; }

        public IPriceCellValue<double?> PriceWithProfit { get; protected set; }

        public IPriceCellValue<double?> DiscountedPrice { get; protected set; }

        public IPriceCellValue<double?> Subtotal { get; protected set; }

        public IPriceCellValue<double?> Total { get; protected set; }

        public IPriceCellValue<double?> DisplayTotal { get; protected set; }

        /// <summary>
        /// The number cells this row has, in column order.
        /// </summary>
        public IPriceCellValue<double?>[] AllCells =>
            new[] { InitialPrice, FactoryDiscount, FactoryMoney, CostPrice, Multiplier1, Multiplier2, ProfitPercent, ProfitMoney, PriceWithProfit, DiscountedPrice, Subtotal, Total }
                .Where(x => x != null).ToArray();

        public bool IsBold
        {
            get => _isBold;
            set
            {
                _isBold = value;
                OnPropertyChanged(nameof(IsBold));
            }
        }

        /// <summary>
        /// Marks the row as one that takes up a change made to the total of its group.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsAdjustable
        {
            get => _isAdjustable;
            set
            {
                _isAdjustable = value;
                OnPropertyChanged(nameof(IsAdjustable));
            }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                OnPropertyChanged(nameof(IsEditable));
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                _isReadOnly = value;
                OnPropertyChanged(nameof(IsReadOnly));
            }
        }

        /// <summary>
        /// A colour in text form, e.g. "#FFB6D372".
        /// </summary>
        public string BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                _backgroundColor = value;
                OnPropertyChanged(nameof(BackgroundColor));
            }
        }

        public string Tag { get; set; }

        public int RefreshOrder { get; set; }

        /// <summary>
        /// The group this row totals; a total row sums the rows whose TotalGroupScope equals it.
        /// </summary>
        public string TotalForGroup { get; set; }

        /// <summary>
        /// The group this row belongs to for totals.
        /// </summary>
        public string TotalGroupScope { get; set; }

        /// <summary>
        /// With no child selected, a change to this row's total is spread over all children.
        /// </summary>
        public bool SelectAllSubrowsByDefault { get; set; }

        /// <summary>
        /// Tells bindings to read every cell again.
        /// </summary>
        public virtual void Refresh()
        {
            Header?.TriggerNotifyValueChanged();
            foreach (var cell in AllCells)
            {
                cell.TriggerNotifyValueChanged();
                cell.TriggerNotifyIsReadOnlyChanged();
            }
            DisplayTotal?.TriggerNotifyValueChanged();
        }

        /// <summary>
        /// A property can be edited on an editable, writable row when it is a cell that is not
        /// read-only, or a plain property with a public setter.
        /// </summary>
        public virtual bool IsPropertyEditable(string property)
        {
            if (!IsEditable || IsReadOnly || string.IsNullOrEmpty(property))
            {
                return false;
            }

            var propertyInfo = GetType().GetProperty(property);
            if (propertyInfo == null)
            {
                return false;
            }

            if (typeof(IPriceCellValue).IsAssignableFrom(propertyInfo.PropertyType))
            {
                return propertyInfo.GetValue(this) is IPriceCellValue cell && !cell.IsReadOnly;
            }

            return propertyInfo.CanWrite && propertyInfo.GetSetMethod() != null;
        }

        /// <summary>
        /// The provider's rows that this row totals: those whose TotalGroupScope equals this row's
        /// TotalForGroup, this row left out.
        /// </summary>
        public IEnumerable<IPriceRow> GetGroupChildren()
        {
            var rows = PriceRowProvider?.Rows;
            if (rows == null)
            {
                return Enumerable.Empty<IPriceRow>();
            }
            return rows.Where(x => !ReferenceEquals(x, this) && x.TotalGroupScope == TotalForGroup).ToList();
        }

        /// <summary>
        /// Sets a summed value by changing the children's cells: the selected children (all of
        /// them when none is selected and SelectAllSubrowsByDefault is set) are scaled so that
        /// the sum of all children's cells, times the row's multiplier, becomes value. Children
        /// whose cells are all zero share the change equally.
        /// </summary>
        protected void SetCurrency(double? value, Func<IPriceRow, IPriceCellValue<double?>> getCell)
        {
            var children = GetGroupChildren().Where(x => getCell(x) != null).ToList();
            var adjusted = children.Where(x => x.IsSelected).ToList();
            if (adjusted.Count == 0 && SelectAllSubrowsByDefault)
            {
                adjusted = children;
            }
            if (adjusted.Count == 0)
            {
                return;
            }

            var multiplier = GetSumMultiplier();
            var target = multiplier == 0 ? 0 : value.GetActualNumberOrZero() / multiplier;
            var fixedSum = children.Except(adjusted).Sum(x => getCell(x).Value.GetActualNumberOrZero());
            var adjustedSum = adjusted.Sum(x => getCell(x).Value.GetActualNumberOrZero());
            var needed = target - fixedSum;

            foreach (var child in adjusted)
            {
                var cell = getCell(child);
                cell.Value = adjustedSum != 0
                    ? cell.Value.GetActualNumberOrZero() * needed / adjustedSum
                    : needed / adjusted.Count;
            }
        }

        /// <summary>
        /// The factor between the children's sum and this row's value; 1 unless a total row says
        /// otherwise.
        /// </summary>
        protected virtual double GetSumMultiplier()
        {
            return 1;
        }
    }
}
