/*
 * Models one row of a pricing table as eleven linked PriceRowCell values. They run from the summed
 * source price through purchase discount, cost, multiplier, gross profit and suggested price, down
 * to sale discount, sale profit and the final selling total. The constructor builds each cell with
 * a getter and setter, and all but InitialPrice with a formula. It then wires their inputs with
 * SetRequiredCells, seeds values from the price sources and the PricingRow, and, for a row with no
 * single PriceSource, adds one sub-row per source. Cell setters store into private fields or the
 * shared PricingRow, call Refresh on the row and the provider while _refreshEnabled allows, and
 * push the same value into every sub-row. The Calculate methods pick a formula by which sibling
 * cell is flagged IsCalculated, and the static helpers hold the arithmetic, where profit
 * percentages are margins taken on the resulting price.
 */
using Common.UI.Extensions;
using Common.Utils.Pricing;
using ZALRIRO.Common.DataModel;
using ZALRIRO.Common.Utils;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BriveMex.CommonLib.Pricing
{
    /// <summary>
    /// Вспомогательный класс для расчета полей PriceRow. По сути переменные не несут смысла и создаются временно в момент геттера или сеттера
    /// Каждый класс-наследник должен содержать в себе: Гетер, Сетер, Вызов Set в Конструкторе.
    /// </summary>
    public class PriceRow : PriceRowStandard, IPricingGroupPriceRow, IPriceRowSp
    {
        /// <summary>
        /// False until the constructor finishes and while Refresh runs, so setters reached in those
        /// windows skip Refresh; sub-rows also check their parent's flag and skip refreshing while
        /// it is false.
        /// </summary>
        private bool _refreshEnabled;
        /// <summary>
        /// Sole storage of the InitialPrice cell, written by its setter with no comparison against
        /// the old value.
        /// </summary>
        private double? _initialPrice;
        /// <summary>
        /// For purchase discount, and likewise _profitPercent and _saleDiscountPercent, a non-null
        /// cache overrides the value held in PricingRow: it keeps a value set while the row was
        /// outside the provider, or a non-finite number while PricingRow holds 0.
        /// </summary>
        private double? _purchaseDiscountPercent;
        /// <summary>
        /// This field and the others here, except _profitPercent and _saleDiscountPercent, are the
        /// only storage of their cells and are never written to PricingRow.
        /// </summary>
        private double? _costPrice;
        private double? _multiplier;
        private double? _profitPercent;
        private double? _profitMoney;
        private double? _suggestedPrice;
        private double? _saleDiscountPercent;
        private double? _saleProfitPercent;
        /// <summary>
        /// Backs the Total cell.
        /// </summary>
        private double? _sellingPrice;
        private double? _saleProfitMoney;

        /// <summary>
        /// Процент закупки (скидки)
        /// </summary>
        public PriceRowCell PurchaseDiscountPercent { get; }

        /// <summary>
        /// Скидка продажи
        /// </summary>
        public PriceRowCell SaleDiscountPercent { get; }

        /// <summary>
        /// ПРибыль продажи в процентах
        /// </summary>
        public PriceRowCell SaleProfitPercent { get; }

        /// <summary>
        /// ПРибыль продажи в валюте
        /// </summary>
        public PriceRowCell SaleProfitMoney { get; }

        /// <summary>
        /// Предложенная цена
        /// </summary>
        public PriceRowCell SuggestedPrice { get; }

        /// <summary>
        /// Группа расценок
        /// </summary>
        public PricingGroup PricingGroup { get; }

        /// <summary>
        /// Данные расценки
        /// </summary>
        public PricingRow PricingRow { get; }

        /// <summary>
        /// Подстроки
        /// </summary>
        public PriceRow[] SubRows { get; }

        /// <summary>
        /// Источник расценок
        /// </summary>
        public PriceSource PriceSource { get; }

        /// <summary>
        /// Родительская строка
        /// </summary>
        public new IPriceRow Parent { get; }

        /// <summary>
        /// Родительская строка с ценами
        /// </summary>
        public PriceRow ParentPriceRow => Parent as PriceRow;
        /// <summary>
        /// Hides the base member and is filled once, at the end of the constructor, with the eleven
        /// cells of this row.
        /// </summary>
        public new PriceRowCell[] AllCells { get; }

        /// <summary>
        /// Конструктор корневой строки цен
        /// </summary>
        /// <param name="priceRowProvider"></param>
        /// <param name="pricingGroup"></param>
        /// <param name="priceSource"></param>
        /// <param name="pricingRow"></param>
        /// <param name="parent"></param>
        public PriceRow(PriceRowProvider priceRowProvider, PricingGroup pricingGroup, PriceSource priceSource, PricingRow pricingRow, PriceRow parent)
            : this(priceRowProvider, pricingGroup, new List<PriceSource> { priceSource }, pricingRow, parent, priceSource)
        {
        }

        /// <summary>
        /// Конструктор строки
        /// </summary>
        /// <param name="priceRowProvider"></param>
        /// <param name="pricingGroup"></param>
        /// <param name="priceSources"></param>
        /// <param name="pricingRow"></param>
        /// <param name="parent"></param>
        /// <param name="priceSource"></param>
        public PriceRow(PriceRowProvider priceRowProvider, PricingGroup pricingGroup, IEnumerable<PriceSource> priceSources, PricingRow pricingRow, IPriceRow parent, PriceSource priceSource = null) : base(priceRowProvider)
        {
            // Starts empty rather than null because the Value assignments later in the constructor
            // run setters that loop over SubRows before any sub-rows exist; rows without sources
            // of their own keep this empty array.
            SubRows = new PriceRow[] { };
            PricingGroup = pricingGroup;
            PricingRow = pricingRow;
            // Hides the base Parent; ParentPriceRow is null when the parent is null or not a
            // PriceRow, and the refresh checks then treat the parent as enabled.
            Parent = parent;
            // Null only when the general constructor is called without a single source, which
            // makes this a group row that gets one sub-row per source at the end of the
            // constructor.
            PriceSource = priceSource;

            // Cells are created first and linked afterwards, because every calculateValue lambda
            // refers to other cells that must exist before any recalculation runs.
            InitialPrice = new PriceRowCell(this, "InitialPrice", null,
                getter: () =>
                {
                    return _initialPrice;
                },
                setter: (value) =>
                {
                    // InitialPrice has no formula, is always read-only and flagged
                    // alwaysCalculated; its value comes only from the summed sources assigned
                    // below.
                    PropertySetter(out _initialPrice, value, x => (PriceRowCell)x.InitialPrice);
                },
                isReadOnlyFunc: () => true,
                alwaysCalculated: true);

            // Derived from InitialPrice and CostPrice; the value is read from PricingRow unless
            // the override cache is set, and writes go through the first PropertySetter overload
            // into PricingRow.PurchaseDiscountPercent as a decimal.
            PurchaseDiscountPercent = new PriceRowCell(this, nameof(PurchaseDiscountPercent),
                    calculateValue: () => CalculateDiscountPercentFromResultPrice(InitialPrice.Value, CostPrice.Value),
                    getter: () => PropertyGetter(x => (double)x.PurchaseDiscountPercent, _purchaseDiscountPercent),
                    setter: (value) =>
                    {
                        // value.Value requires a non-null value, so this cell cannot be set to
                        // null.
                        PropertySetter(value.Value, x => x.PurchaseDiscountPercent, (x, y) => x.PurchaseDiscountPercent = (decimal)y, ref _purchaseDiscountPercent);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Cost is the initial price less the purchase discount, so this cell and
            // PurchaseDiscountPercent each compute from the other together with InitialPrice.
            CostPrice = new PriceRowCell(this, nameof(CostPrice),
                    calculateValue: () => CalculateCostPriceFromDiscountPercent(InitialPrice.Value, PurchaseDiscountPercent.Value),
                    getter: () => _costPrice,
                    setter: (value) =>
                    {
                        PropertySetter(out _costPrice, value, x => (PriceRowCell)x.CostPrice);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Computed by CalculateMultiplier from whichever profit-side cell is flagged
            // calculated; like the other editable cells, its read-only state follows the provider.
            Multiplier1 = new PriceRowCell(this, nameof(Multiplier1),
                    calculateValue: () => CalculateMultiplier(),
                    getter: () => _multiplier,
                    setter: (value) =>
                    {
                        PropertySetter(out _multiplier, value, x => (PriceRowCell)x.Multiplier1);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Reads and writes PricingRow.GrossProfitPercent, with the same override cache as the
            // purchase discount.
            ProfitPercent = new PriceRowCell(this, nameof(ProfitPercent),
                    calculateValue: () => CalculateGrossProfitPercent(),
                    getter: () => PropertyGetter(x => (double)x.GrossProfitPercent, _profitPercent),
                    setter: (value) =>
                    {
                        PropertySetter(value.Value, x => (PriceRowCell)x.ProfitPercent, (x, y) => x.GrossProfitPercent = (decimal)y, ref _profitPercent);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Profit in money is SuggestedPrice minus CostPrice, e.g. 100 - 80 = 20.
            ProfitMoney = new PriceRowCell(this, nameof(ProfitMoney),
                    calculateValue: () => CalculateGrossProfitFromResultPrice(CostPrice.Value, SuggestedPrice.Value),
                    getter: () => _profitMoney,
                    setter: (value) =>
                    {
                        PropertySetter(out _profitMoney, value, x => (PriceRowCell)x.ProfitMoney);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Stored only in _suggestedPrice; CalculateSuggestedPrice builds it from CostPrice and
            // one of the profit cells.
            SuggestedPrice = new PriceRowCell(this, nameof(SuggestedPrice),
                    calculateValue: () => CalculateSuggestedPrice(),
                    getter: () => _suggestedPrice,
                    setter: (value) =>
                    {
                        PropertySetter(out _suggestedPrice, value, x => x.SuggestedPrice);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Compares the final Total with SuggestedPrice, e.g. SuggestedPrice 100 and Total 90
            // give a 10 percent discount.
            SaleDiscountPercent = new PriceRowCell(this, nameof(SaleDiscountPercent),
                    calculateValue: () => CalculateDiscountPercentFromResultPrice(SuggestedPrice.Value, Total.Value),
                    getter: () => PropertyGetter(x => (double)x.SaleDiscountPercent, _saleDiscountPercent),
                    setter: (value) =>
                    {
                        PropertySetter(value.Value, x => x.SaleDiscountPercent, (x, y) => x.SaleDiscountPercent = (decimal)y, ref _saleDiscountPercent);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // This cell and SaleProfitMoney report read-only regardless of the provider, yet
            // CalculateSellingPrice still gives them priority when they are flagged calculated.
            SaleProfitPercent = new PriceRowCell(this, nameof(SaleProfitPercent),
                    calculateValue: () => CalculateSaleGrossProfitPercent(),
                    getter: () => _saleProfitPercent,
                    setter: (value) =>
                    {
                        PropertySetter(out _saleProfitPercent, value, x => x.SaleProfitPercent);
                    },
                    isReadOnlyFunc: () => true);

            // Sale profit in money is Total minus CostPrice, e.g. 90 - 80 = 10.
            SaleProfitMoney = new PriceRowCell(this, nameof(SaleProfitMoney),
                    calculateValue: () => CalculateGrossProfitFromResultPrice(CostPrice.Value, Total.Value),
                    getter: () => _saleProfitMoney,
                    setter: (value) =>
                    {
                        PropertySetter(out _saleProfitMoney, value, x => x.SaleProfitMoney);
                    },
                    isReadOnlyFunc: () => true);

            // The selling price, computed by CalculateSellingPrice and stored in _sellingPrice.
            Total = new PriceRowCell(this, nameof(Total),
                    calculateValue: () => CalculateSellingPrice(),
                    getter: () => _sellingPrice,
                    setter: (value) =>
                    {
                        PropertySetter(out _sellingPrice, value, x => (PriceRowCell)x.Total);
                    },
                    isReadOnlyFunc: () => priceRowProvider.IsReadOnly);

            // Each SetRequiredCells call names the inputs of one cell's formula; here InitialPrice
            // and CostPrice match the two arguments passed to
            // CalculateDiscountPercentFromResultPrice.
            PurchaseDiscountPercent.SetRequiredCells(
                new RequiredCell((PriceRowCell)InitialPrice, true, true),
                new RequiredCell((PriceRowCell)CostPrice, true, true)
            );

            ((PriceRowCell)CostPrice).SetRequiredCells(
                new RequiredCell((PriceRowCell)InitialPrice, true, true),
                new RequiredCell(PurchaseDiscountPercent, true, true)
            );
            ((PriceRowCell)Multiplier1).SetRequiredCells(
                new RequiredCell((PriceRowCell)CostPrice, causesRecalculation: false),
                new RequiredCell(new[] { SuggestedPrice, (PriceRowCell)ProfitMoney, (PriceRowCell)ProfitPercent }, strongRef: false)
            );

            ((PriceRowCell)ProfitPercent).SetRequiredCells(
                new RequiredCell((PriceRowCell)CostPrice, causesRecalculation: false),
                new RequiredCell(new[] { SuggestedPrice, (PriceRowCell)ProfitMoney, (PriceRowCell)Multiplier1 }, strongRef: false)
            );
            ((PriceRowCell)ProfitMoney).SetRequiredCells(
                new RequiredCell((PriceRowCell)CostPrice, true, true),
                new RequiredCell(SuggestedPrice, true, true)
            );
            // An array entry groups the alternatives a formula chooses among, here the
            // ProfitPercent, ProfitMoney and Multiplier1 cells checked in CalculateSuggestedPrice,
            // and is passed with strongRef false; CostPrice is marked causesRecalculation false
            // for Multiplier1 and ProfitPercent above.
            SuggestedPrice.SetRequiredCells(
                new RequiredCell((PriceRowCell)CostPrice, true, true),
                new RequiredCell(new[] { (PriceRowCell)ProfitPercent, (PriceRowCell)ProfitMoney, (PriceRowCell)Multiplier1 }, strongRef: false)
            );
            // SuggestedPrice is marked causesRecalculation false here, while Total is the grouped
            // input.
            SaleDiscountPercent.SetRequiredCells(
                new RequiredCell(SuggestedPrice, causesRecalculation: false),
                new RequiredCell(new[] { (PriceRowCell)Total }, strongRef: false)
            );
            // CostPrice and Total cover both branches of CalculateSaleGrossProfitPercent.
            SaleProfitPercent.SetRequiredCells(
                new RequiredCell((PriceRowCell)CostPrice, true, true),
                new RequiredCell((PriceRowCell)Total, true, true)
            );
            SaleProfitMoney.SetRequiredCells(
                new RequiredCell((PriceRowCell)CostPrice, true, true),
                new RequiredCell((PriceRowCell)Total, true, true)
            );
            ((PriceRowCell)Total).SetRequiredCells(
                new RequiredCell(SuggestedPrice, true, true),
                new RequiredCell(new[] { SaleDiscountPercent, SaleProfitPercent, SaleProfitMoney }, strongRef: false)
            );
            // Lists each of the eleven cells once, with InitialPrice first and Total last.
            AllCells = new[] { (PriceRowCell)InitialPrice, PurchaseDiscountPercent, (PriceRowCell)Multiplier1, (PriceRowCell)CostPrice, (PriceRowCell)ProfitPercent, (PriceRowCell)ProfitMoney, SuggestedPrice, SaleDiscountPercent, SaleProfitPercent, SaleProfitMoney, (PriceRowCell)Total };
            // Header text and background colour come from the group's name and level.
            SetNameAndAppearance(pricingGroup, this);
            // The group's parent id as text, or null for a group without a parent id.
            TotalGroupScope = pricingGroup.ParentId?.ToString();
            IsEditable = true;
            // Sums TotalValue over all sources, e.g. sources of 40 and 60 give 100; a row built
            // from one source gets just that source's value.
            var initialPriceActualValue = priceSources.Select(x => x.TotalValue).Sum();
            InitialPrice.Value = (double)initialPriceActualValue;
            // CostPrice starts equal to InitialPrice, with no purchase discount applied.
            CostPrice.Value = (double)initialPriceActualValue;
            // The three percentages come from PricingRow as decimals cast to double; these
            // assignments run the setters, but since _refreshEnabled is still false no Refresh
            // happens.
            PurchaseDiscountPercent.Value = (double)pricingRow.PurchaseDiscountPercent;
            ProfitPercent.Value = (double)pricingRow.GrossProfitPercent;
            SaleDiscountPercent.Value = (double)pricingRow.SaleDiscountPercent;
            // Adjustable only when the summed price is positive; a zero sum gives false.
            IsAdjustable = InitialPrice.Value > 0;
            // These explicit ValueChanged calls stand in for the Refresh the setters skipped
            // above, and they must come before _refreshEnabled is turned on.
            PurchaseDiscountPercent.ValueChanged();
            ((PriceRowCell)ProfitPercent).ValueChanged();
            SaleDiscountPercent.ValueChanged();
            // From here on this row's setters refresh, and the sub-rows built next see this
            // parent's flag as true.
            _refreshEnabled = true;
            // Only a row without its own PriceSource gets sub-rows; each is built by the
            // single-source constructor, which sets its PriceSource, so sub-rows never get
            // sub-rows and the tree is at most two levels deep.
            if (PriceSource == null)
            {
                var subRows = new List<PriceRow>();
                foreach (var entitiesUnit in priceSources)
                {
                    // Sub-rows share this row's pricingGroup and pricingRow, so percentage writes
                    // from any of them land in the same PricingRow.
                    subRows.Add(new PriceRow(priceRowProvider, pricingGroup, entitiesUnit, pricingRow, this));
                }

                SubRows = subRows.ToArray();
            }
        }

        /// <summary>
        /// Returns the cache when it holds a value, otherwise the PricingRow value through
        /// getValueFunc; e.g. a cached NaN profit percent is returned while
        /// PricingRow.GrossProfitPercent holds 0.
        /// </summary>
        private double? PropertyGetter(Func<PricingRow, double> getValueFunc, double? initialValue)
        {
            if (initialValue != null)
            {
                return initialValue;
            }

            return getValueFunc(PricingRow);
        }

        /// <summary>
        /// Получить соответствующую линию цен, исходуя из единицы измерения
        /// </summary>
        /// <param name="unit"></param>
        /// <returns></returns>
        public PriceRow GetCorrectSubRow(Unit unit)
        {
            // Returns the first sub-row whose source is a Unit equal to unit by ==, or null when
            // none matches, which is always the case for a row without sub-rows.
            return SubRows.FirstOrDefault(x => x.PriceSource.Source is Unit priceUnit && priceUnit == unit);
        }

        /// <summary>
        /// Setter for cells held in PricingRow: on a changed value it writes through setValueAction
        /// if the provider contains this row, or keeps the value in the cache otherwise; in every
        /// case it then notifies, refreshes when allowed and copies the value to each sub-row.
        /// </summary>
        private void PropertySetter(double value,
            Func<PriceRow, PriceRowCell> getProperty,
            Action<PricingRow, double> setValueAction,
            ref double? initialValue
            )
        {
            var targetCell = getProperty(this);
            // Cast to the concrete provider to reach Contains and Refresh.
            var priceRow = (PriceRowProvider)PriceRowProvider;
            // An unchanged value skips the write and cache update but still notifies, refreshes
            // and propagates below.
            if (value != targetCell.Value)
            {
                if (priceRow.Contains(this))//если строка по которой щелкнул пользователь подключена к таблице
                {
                    //если число корректно (не бесконечность и не NaN)
                    if (value.IsActualNumber())
                    {
                        setValueAction(PricingRow, value);
                        // Clearing the cache makes PropertyGetter read the value just written to
                        // PricingRow.
                        initialValue = null;
                    }
                    else
                    {
                        // A non-finite value is stored in PricingRow as 0 and kept in the cache,
                        // so the getter keeps returning it.
                        setValueAction(PricingRow, 0);
                        initialValue = value;
                    }
                }
                else
                {
                    initialValue = value;//тогда просто отразим изменения в кеше, чтобы в дальнейшем взять из него при подключении строки к таблице
                }
            }
            targetCell.TriggerNotifyValueChanged();
            if (_refreshEnabled)
            {
                // Refreshes only when this row and its parent PriceRow, if any, both allow it, so
                // a sub-row set while its parent is refreshing does not start a refresh of its
                // own.
                if (ParentPriceRow?._refreshEnabled ?? true)
                {
                    Refresh(targetCell);
                    ((PriceRowProvider)PriceRowProvider).Refresh(this);
                }
            }
            // Each sub-row receives the same value through its cell's Value setter, so an edit on
            // a group row applies to every source row; this runs even when refresh was skipped.
            foreach (var priceRow1 in SubRows)
            {
                getProperty(priceRow1).Value = value;
            }
        }

        /// <summary>
        /// Setter for cells held only in a private field: it assigns unconditionally, with no
        /// change check or PricingRow write, then follows the same notify, refresh and sub-row
        /// steps as the other overload.
        /// </summary>
        private void PropertySetter(out double? targetField,
            double? value,
            Func<PriceRow, PriceRowCell> getProperty)
        {
            var targetCell = getProperty(this);

            // A null value is stored as it is and passed down to the sub-rows as null.
            targetField = value;
            targetCell.TriggerNotifyValueChanged();
            if (_refreshEnabled)
            {
                if (ParentPriceRow?._refreshEnabled ?? true)
                {
                    Refresh(targetCell);
                    ((PriceRowProvider)PriceRowProvider).Refresh(this);
                }
            }
            foreach (var priceRow1 in SubRows)
            {
                getProperty(priceRow1).Value = value;
            }
        }

        private void Refresh(PriceRowCell propertyChanged)
        {
            // Both setters call this only while _refreshEnabled is true; for any other caller it
            // returns when this row's flag is off, unless a parent PriceRow has its flag off too.
            if (!_refreshEnabled)
            {
                if (ParentPriceRow?._refreshEnabled ?? true)
                {
                    return;
                }
            }

            // Turning the flag off makes setters of this row that are reached during ValueChanged
            // skip Refresh, so recalculation does not recurse; it is turned back on afterwards.
            _refreshEnabled = false;
            propertyChanged.ValueChanged();
            // DisplayTotal is notified after every refresh, whichever cell changed.
            DisplayTotal.TriggerNotifyValueChanged();
            _refreshEnabled = true;
        }

        /// <summary>
        /// Получить представление количественной расценки для отображения в таблице. В зависимости от состояния и типа группы
        /// </summary>
        /// <param name="pricingGroup"></param>
        /// <param name="baseRow"></param>
        public static void SetNameAndAppearance(PricingGroup pricingGroup, IPriceRow baseRow)
        {
            // The level comes from the group's GetLevel.
            SetNameAndAppearance(pricingGroup.Name, pricingGroup.GetLevel(), baseRow);
        }

        /// <summary>
        /// Получить представление количественной расценки для отображения в таблице. В зависимости от состояния и типа группы
        /// </summary>
        /// <param name="text"></param>
        /// <param name="level"></param>
        /// <param name="baseRow"></param>
        public static void SetNameAndAppearance(string text, int level, IPriceRow baseRow)
        {
            // Indents by three spaces per level, e.g. level 2 puts six spaces before the name;
            // level 0 or below adds none.
            var name = new StringBuilder();
            for (var i = 0; i < level; i++)
            {
                name.Append("   ");
            }

            name.Append(text);
            baseRow.Header.Value = name.ToString();

            // Base colour for level 0; each level lightens it by 0.5 through ControlPaint.Light,
            // so deeper groups get paler.
            var color = System.Drawing.Color.FromArgb(255, 182, 211, 114);

            for (var i = 0; i < level; i++)
            {
                color = ControlPaint.Light(color, 0.5f);
            }

            // The colour is converted with ToMediaColor and stored as its string form.
            baseRow.BackgroundColor = color.ToMediaColor().ToString();
        }

        /// <summary>
        /// Коэффициент
        /// </summary>
        /// <returns></returns>
        public double? CalculateMultiplier()
        {
            // Takes the first of ProfitMoney, ProfitPercent and SuggestedPrice flagged
            // IsCalculated and returns null if none is; with CostPrice 80, ProfitMoney 20 gives 1
            // + 20/80 = 1.25, ProfitPercent 20 gives 1/(1-0.2) = 1.25, and SuggestedPrice 100
            // gives 100/80 = 1.25.
            double? result = null;
            if (((PriceRowCell)ProfitMoney).IsCalculated)
            {
                result = CalculateMultiplierFromGrossProfit(CostPrice.Value, ProfitMoney.Value);
            }
            else if (((PriceRowCell)ProfitPercent).IsCalculated)
            {
                result = CalculateMultiplierFromGrossProfitPercent(ProfitPercent.Value);
            }
            else if (SuggestedPrice.IsCalculated)
            {
                result = CalculateMultiplierFromResultPrice(CostPrice.Value, SuggestedPrice.Value);
            }

            return result;
        }

        /// <summary>
        /// Валовая прибыль в процентах
        /// </summary>
        /// <returns></returns>
        public double? CalculateGrossProfitPercent()
        {
            // Checks ProfitMoney, SuggestedPrice, then Multiplier1, returning null if none is
            // flagged; with CostPrice 80, ProfitMoney 20 gives 100*20/(80+20) = 20, SuggestedPrice
            // 100 gives 100*(1-80/100) = 20, and Multiplier1 1.25 gives 100*(1-1/1.25) = 20.
            double? result = null;

            if (((PriceRowCell)ProfitMoney).IsCalculated)
            {
                result = CalculateGrossProfitPercentFromGrossProfit(CostPrice.Value, ProfitMoney.Value);
            }
            else if (SuggestedPrice.IsCalculated)
            {
                result = CalculateGrossProfitPercentFromResultPrice(CostPrice.Value, SuggestedPrice.Value);
            }
            else if (((PriceRowCell)Multiplier1).IsCalculated)
            {
                result = CalculateGrossProfitPercentFromMultiplier(Multiplier1.Value);
            }

            return result;
        }

        /// <summary>
        /// Предложенная цена
        /// </summary>
        /// <returns></returns>
        public double? CalculateSuggestedPrice()
        {
            // Checks ProfitMoney, ProfitPercent, then Multiplier1, returning null if none is
            // flagged; with CostPrice 80, ProfitMoney 20 gives 80+20 = 100, ProfitPercent 20 gives
            // 80/0.8 = 100, and Multiplier1 1.25 gives 80*1.25 = 100.
            double? result = null;

            if (((PriceRowCell)ProfitMoney).IsCalculated)
            {
                result = CalculatePriceFromGrossProfit(CostPrice.Value, ProfitMoney.Value);
            }
            else if (((PriceRowCell)ProfitPercent).IsCalculated)
            {
                result = CalculatePriceFromGrossProfitPercent(CostPrice.Value, ProfitPercent.Value);
            }
            else if (((PriceRowCell)Multiplier1).IsCalculated)
            {
                result = CalculatePriceFromMultiplier(CostPrice.Value, Multiplier1.Value);
            }

            return result;
        }


        /// <summary>
        /// Sale-side profit percent: SaleProfitMoney first, then Total, otherwise null; with
        /// CostPrice 80, Total 90 gives 100*(1-80/90), about 11.1.
        /// </summary>
        private double? CalculateSaleGrossProfitPercent()
        {
            double? result = null;

            if (SaleProfitMoney.IsCalculated)
            {
                result = CalculateGrossProfitPercentFromGrossProfit(CostPrice.Value, SaleProfitMoney.Value);
            }
            else if (((PriceRowCell)Total).IsCalculated)
            {
                result = CalculateGrossProfitPercentFromResultPrice(CostPrice.Value, Total.Value);
            }

            return result;
        }

        private double? CalculateSellingPrice()
        {
            // Priority: SaleProfitMoney, then SaleProfitPercent (both applied to CostPrice), then
            // SaleDiscountPercent, applied to SuggestedPrice.
            double? result = null;

            // With CostPrice 80, SaleProfitMoney 10 gives 90; with SuggestedPrice 100 and
            // SaleDiscountPercent 10, the last branch gives 100*(1-0.1) = 90.
            if (SaleProfitMoney.IsCalculated)
            {
                result = CalculatePriceFromGrossProfit(CostPrice.Value, SaleProfitMoney.Value);
            }
            else if (SaleProfitPercent.IsCalculated)
            {
                result = CalculatePriceFromGrossProfitPercent(CostPrice.Value, SaleProfitPercent.Value);
            }
            else if (SaleDiscountPercent.IsCalculated)
            {
                result = CalculatePriceFromDiscountPercent(SuggestedPrice.Value, SaleDiscountPercent.Value);
            }

            // Null when none of the three sale cells is flagged calculated.
            return result;
        }

        /// <summary>
        /// Скидка (%)
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="resultPrice"></param>
        /// <returns></returns>
        public static double CalculateDiscountPercentFromResultPrice(double? initialPrice, double? resultPrice)
        {
            // Both arguments are read with .Value, so neither may be null; e.g. 100 and 90 give
            // (1-0.9)*100 = 10, while an initial price of zero makes the double division give
            // infinity or NaN instead of throwing.
            return (1 - resultPrice.Value.GetActualNumberOrZero() / initialPrice.Value.GetActualNumberOrZero()) * 100;
        }

        /// <summary>
        /// Себестоимость
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="discountPercent"></param>
        /// <returns></returns>
        public static double? CalculateCostPriceFromDiscountPercent(double? initialPrice, double? discountPercent)
        {
            var price = initialPrice.GetActualNumberOrZero();
            // A null discount makes the lifted arithmetic return null; e.g. 100 with 20 gives
            // 100*(1-0.2) = 80.
            return price * (1 - (discountPercent / 100));
        }

        /// <summary>
        /// Коэффициент
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="grossProfit"></param>
        /// <returns></returns>
        public static double? CalculateMultiplierFromGrossProfit(double? initialPrice, double? grossProfit)
        {
            // Cost 80 and profit 20 give 1 + 20/80 = 1.25.
            return 1 + grossProfit.GetActualNumberOrZero() / initialPrice.GetActualNumberOrZero();
        }

        /// <summary>
        /// Коэффициент за % валовой прибыли
        /// 1/(1-Валовая прибыль/100)
        /// </summary>
        /// <param name="grossProfitPercent"></param>
        /// <returns></returns>
        public static double? CalculateMultiplierFromGrossProfitPercent(double? grossProfitPercent)
        {
            // Null gives null; 20 gives 1/0.8 = 1.25, and 100 divides by zero, giving infinity.
            return 1 / (1 - grossProfitPercent / 100);
        }

        /// <summary>
        /// Коэффициент
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="resultPrice"></param>
        /// <returns></returns>
        public static double? CalculateMultiplierFromResultPrice(double? initialPrice, double? resultPrice)
        {
            // A result price of 100 over a cost of 80 gives 1.25.
            return resultPrice.GetActualNumberOrZero() / initialPrice.GetActualNumberOrZero();
        }

        /// <summary>
        /// Валовая прибыль
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="resultPrice"></param>
        /// <returns></returns>
        public static double CalculateGrossProfitFromResultPrice(double? initialPrice, double? resultPrice)
        {
            // Profit is the price minus the cost, e.g. 100 - 80 = 20.
            return resultPrice.GetActualNumberOrZero() - initialPrice.GetActualNumberOrZero();
        }

        /// <summary>
        /// Валовая прибыль (%)
        /// 100*(Валовая прибыль/(Себестоимость товара + Валовая прибыль))
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="grossProfit"></param>
        /// <returns></returns>
        public static double? CalculateGrossProfitPercentFromGrossProfit(double? initialPrice, double? grossProfit)
        {
            // Margin on the price: profit 20 on cost 80 gives 100*20/100 = 20; a cost plus profit
            // of zero makes the result NaN or infinite.
            return 100 * (grossProfit.GetActualNumberOrZero() / (initialPrice.GetActualNumberOrZero() + grossProfit.GetActualNumberOrZero()));
        }

        /// <summary>
        /// Валовая прибыль (%)=ВАЛОВАЯ ПРИБЫЛЬ/ПРЕДЛОЖЕННАЯ ЦЕНА*100
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="resultPrice"></param>
        /// <returns></returns>
        public static double? CalculateGrossProfitPercentFromResultPrice(double? initialPrice, double? resultPrice)
        {
            // Cost 80 and price 100 give 100*(1-0.8) = 20; a zero price makes the ratio
            // non-finite.
            return 100 * (1 - initialPrice.GetActualNumberOrZero() / resultPrice.GetActualNumberOrZero());
        }

        /// <summary>
        /// Валовая прибыль (%) от коэффициента
        /// 100*(1-(1/Коэффициент)
        /// </summary>
        /// <param name="multiplier"></param>
        /// <returns></returns>
        public static double? CalculateGrossProfitPercentFromMultiplier(double? multiplier)
        {
            const double hundredPercent = 100;//const - это константа, static readonly - бизнесовые константы
            // Null gives null; 1.25 gives 100*(1-0.8) = 20, and 1 gives 0.
            return hundredPercent * (1 - (1 / multiplier));
        }

        /// <summary>
        /// Предложенная цена
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="grossProfit"></param>
        /// <returns></returns>
        public static double CalculatePriceFromGrossProfit(double? initialPrice, double? grossProfit)
        {
            return initialPrice.GetActualNumberOrZero() + grossProfit.GetActualNumberOrZero();
        }

        /// <summary>
        /// Предложенная цена
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="grossProfitPercent"></param>
        /// <returns></returns>
        public static double? CalculatePriceFromGrossProfitPercent(double? initialPrice, double? grossProfitPercent)
        {
            var cost = initialPrice.GetActualNumberOrZero();
            // Inverse of the margin formula: cost 80 at 20 percent gives 80/0.8 = 100; a null
            // percent gives null, and 100 percent divides by zero.
            return cost / (1 - (grossProfitPercent / 100));
        }

        /// <summary>
        /// Предложенная цена
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="multiplier"></param>
        /// <returns></returns>
        public static double? CalculatePriceFromMultiplier(double? initialPrice, double? multiplier)
        {
            // Cost 80 times 1.25 gives 100.
            return initialPrice.GetActualNumberOrZero() * multiplier.GetActualNumberOrZero();
        }

        /// <summary>
        /// Цена со скидкой
        /// </summary>
        /// <param name="initialPrice"></param>
        /// <param name="discountPercent"></param>
        /// <returns></returns>
        public static double? CalculatePriceFromDiscountPercent(double? initialPrice, double? discountPercent)
        {
            // 100 with a 10 percent discount gives 100*(1-0.1) = 90.
            return initialPrice.GetActualNumberOrZero() * (1 - discountPercent.GetActualNumberOrZero() / 100);
        }
    }
}
