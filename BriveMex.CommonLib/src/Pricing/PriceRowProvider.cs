/*
 * Builds the rows of a pricing table for a project's orders and keeps them in step with the
 * database. On Initialize, GetPricingGroups files each unit under the first pricing group whose
 * conditions it meets, or under the default group, and runs each group's script once per order.
 * GeneratePriceRows then adds missing parent groups, builds the group tree and turns it into
 * PriceRow and PriceRowGroup entries, creating stored PricingRow records for orders that lack
 * them. GenerateRows appends two sum rows, and the total properties read those last two entries. A
 * static event makes every subscribed provider rebuild; Dispose unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Common.DataModel.Interfaces;
using Common.DataModel.Models;
using Common.UI.PriceEditor;
using Common.UI.ViewModels;
using Common.Utils.Misc;
using Common.Utils.Pricing;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.DataModel.Models;
using Script = BriveMex.DataModel.Entities.Script;
using Tomers.WPF.Localization;

namespace BriveMex.CommonLib.Pricing
{
    /// <summary>
    /// Two modes: the factory constructor gets a fresh context on each Initialize and saves edits,
    /// while the context constructor is read-only, never saves and does not subscribe to the
    /// refresh event.
    /// </summary>
    public class PriceRowProvider : PriceRowProviderBase, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one raise reaches every provider registered through the weak event manager in
        /// the first constructor; the weak subscription does not keep a provider alive.
        /// </summary>
        public static event EventHandler RefreshPricingRows;

        /// <summary>
        /// Only used in the VAT row label; the VAT row's multiplier of 1.24 is a separate literal
        /// that matches this value.
        /// </summary>
        public const int VatPercent = 24;

        public event PropertyChangedEventHandler PropertyChanged;

        public  int ProjectId { get; private set; }
        /// <summary>
        /// Copied from the view model on every Initialize; the order check, the PricingRow query
        /// and per-order row creation all use this list.
        /// </summary>
        public List<int> OrderIds { get; private set; }
        public bool IsReadOnly { get; private set; }
        
        /// <summary>
        /// Reads the second-to-last row, because GenerateRows always ends the list with the plain
        /// total row followed by the VAT row; valid only after GenerateRows has assigned Rows.
        /// </summary>
        public double TotalPrice { get { return TotalPriceRow.DisplayTotal.Value.Value; } }
        public string TotalPriceText { get { return $"{TotalPrice:F2}€"; } }
        public IPriceRow TotalPriceRow { get { return Rows.ElementAt(Rows.Count() - 2); } }

        public double TotalPriceWithVat { get { return TotalPriceRowWithVat.DisplayTotal.Value.Value; } }
        /// <summary>
        /// The VAT row is the last row GenerateRows adds.
        /// </summary>
        public IPriceRow TotalPriceRowWithVat { get { return Rows.Last(); } }

        /// <summary>
        /// Rebuilt on each GetPricingGroups call unless NoUnits is set; GetPricingGroup searches it
        /// to find a unit's group.
        /// </summary>
        public Dictionary<PricingGroup, List<Unit>> UnitsByPricingGroup { get; set; } =
            new Dictionary<PricingGroup, List<Unit>>();

        /// <summary>
        /// One instance kept for the provider's life as the key for units that meet no condition;
        /// its Name is re-translated on each run, and when its Id is not positive its rows are the
        /// stored ones with a null PricingGroupId.
        /// </summary>
        public PricingGroup DefaultPricingGroup { get; } =
            new PricingGroup();

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Assigning the same value again raises no PropertyChanged.
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        private bool _disposed;
        /// <summary>
        /// Replaced on every Initialize in saving mode; in read-only mode it stays the caller's
        /// context for the provider's whole life.
        /// </summary>
        private IDataContext _context;

        private List<IColumnDescription> _columnDescriptions;
        private List<IPricingGroupPriceRow> _priceRows;

        private readonly IDataContextFactory _dataContextFactory;
        /// <summary>
        /// Called only when Initialize runs with fullRefresh set to true.
        /// </summary>
        private readonly Action _updatePriceEditor;

        /// <summary>
        /// Held weakly, so the provider does not keep the view model alive; ViewModel returns null
        /// once it has been collected.
        /// </summary>
        private WeakReference _viewModel;

        public IPricingViewModel ViewModel
        {
            get { return (IPricingViewModel) _viewModel.Target; }
            protected set { _viewModel = new WeakReference(value); }
        }

        /// <summary>
        /// Set only by the read-only constructor; it blocks the SaveChanges calls in Save and
        /// CreateNewPricingRow and stops Initialize from replacing the caller's context.
        /// </summary>
        private readonly bool _disableSaving;
        private readonly PricingModeFlags _pricingMode;

        /// <summary>
        /// Subscribes on the UI dispatcher with Invoke, which waits, so the handler is registered
        /// before the constructor goes on. With initialize false the caller must call Initialize;
        /// until then GenerateRows returns an empty array.
        /// </summary>
        public PriceRowProvider(IPricingViewModel vm, IDataContextFactory dataContextFactory, int projectId, bool isReadOnly, Action updatePriceEditor, PricingModeFlags pricingMode = PricingModeFlags.CalculateEverything, bool initialize = true)
        {
            this.ViewModel = vm;

            Application.Current.Dispatcher.Invoke(() =>
            {
                // A null source subscribes to the static event rather than to an instance.
                WeakEventManager<PriceRowProvider, EventArgs>.AddHandler(null, nameof(PriceRowProvider.RefreshPricingRows), this.PriceRowProvider_RefreshPricingRows);
            });
            PrintActiverProviders();

            _dataContextFactory = dataContextFactory;
            _updatePriceEditor = updatePriceEditor;
            IsReadOnly = isReadOnly;
            ProjectId = projectId;
            _pricingMode = pricingMode;
            if (initialize)
            {
                Initialize(false);
            }
        }

        /// <summary>
        /// Works on the caller's context: no factory, no refresh subscription, and IsReadOnly fixed
        /// to true.
        /// </summary>
        public PriceRowProvider(IPricingViewModel vm, IDataContext dataContext, int projectId, bool generateRows = true,
            PricingModeFlags pricingMode = PricingModeFlags.CalculateEverything)
        {
            this.ViewModel = vm;

            _context = dataContext;
            _disableSaving = true;
            IsReadOnly = true;
            ProjectId = projectId;
            _pricingMode = pricingMode;
            // With _disableSaving set, Initialize keeps the given context instead of asking the
            // null factory for one.
            Initialize(false);
            if (generateRows)
            {
                GenerateRows();
            }
        }

        /// <summary>
        /// Acts only if Dispose was not called; the handler is removed through BeginInvoke because
        /// finalizers run off the UI thread, and Application.Current may already be null at
        /// shutdown.
        /// </summary>
        ~PriceRowProvider()
        {
            if (!this._disposed)
            {
                Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WeakEventManager<PriceRowProvider, EventArgs>.RemoveHandler(null, nameof(PriceRowProvider.RefreshPricingRows), this.PriceRowProvider_RefreshPricingRows);
                }));
                PrintActiverProviders();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every raise of the static event leads to a full refresh, which also runs the price
        /// editor callback.
        /// </summary>
        private void PriceRowProvider_RefreshPricingRows(object sender, EventArgs e)
        {
            this.Initialize(true);
        }

        /// <summary>
        /// Order matters: the context is replaced before rows are built so queries see current
        /// data, and OrderIds must be set before GeneratePriceRows uses it for its order check and
        /// row queries.
        /// </summary>
        public void Initialize(bool fullRefresh)
        {
            IsBusy = true;
            if (!_disableSaving)
            {
                _context = _dataContextFactory.GetContext();
            }

            OrderIds = this.ViewModel?.OrderIds;
            GeneratePriceRows(this.ViewModel);
            if (fullRefresh && _updatePriceEditor != null)
            {
                _updatePriceEditor();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Collects cost data per group into PriceData from two sources, unit prices found by
        /// condition matching and script results per order; NoUnits and NoScripts switch each
        /// source off.
        /// </summary>
        private PriceData GetPricingGroups(IPricingViewModel vm)
        {
            var ret = new PriceData();

            var pricingGroups = this._context.GetQuery<PricingGroup>().ToList();

            if (!this._pricingMode.HasFlag(PricingModeFlags.NoUnits))
            {
                DefaultPricingGroup.Name = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Ungrouped", "Text", "Ryhmittelemättömät");
                UnitsByPricingGroup = new Dictionary<PricingGroup, List<Unit>>();
                // Conditions are keyed by catalogue and sorted by ascending Priority, so the loop
                // below tries the lowest Priority first and stops at the first match. Example:
                // priority 1 requires GeneralNumber 5 and priority 2 sets nothing; a unit with
                // GeneralNumber 3 fails the first and lands in the second's group.
                Dictionary<int, List<PricingGroupCondition>> conditions = this._context.GetQuery<PricingGroupCondition>()
                    .ToList().GroupBy(x => x.UniqueCatalogueId).ToDictionary(x => x.Key, x => x.OrderBy(y => y.Priority).ToList());
                foreach (UnitsWithQuantity uwq in vm.UnitsWithQuantity)
                {
                    // With IgnoreQuantity every unit counts once; otherwise each unit is recorded
                    // with the quantity of its UnitsWithQuantity entry.
                    int quantity = this._pricingMode.HasFlag(PricingModeFlags.IgnoreQuantity) ? 1 : uwq.Quantity;
                    foreach (Unit unit in uwq.Units)
                    {
                        bool added = false;
                        int orderId = unit.Design.OrderId;
                        // Units whose catalogue has no conditions go straight to the default
                        // group.
                        if (conditions.ContainsKey(unit.Style.FusionCatalogue.UniqueCatalogueId))
                        {
                            foreach (PricingGroupCondition condition in conditions[unit.Style.FusionCatalogue.UniqueCatalogueId])
                            {
                                // Each check below can only clear match; a criterion that is zero
                                // or null is not tested, so a condition with no criteria matches
                                // every unit of its catalogue.
                                bool match = true;
                                if (condition.GeneralNumber > 0 && unit.UnitType.GeneralNumber != condition.GeneralNumber)
                                {
                                    match = false;
                                }

                                if (condition.ReportCategory > 0 && unit.ReportCategory != condition.ReportCategory)
                                {
                                    match = false;
                                }

                                // DltEntryId takes precedence over DltTypeId: when both are set,
                                // only the entry is checked.
                                if (condition.DltEntryId != null)
                                {
                                    //Discrete variable

                                    var selectedValue = this._context.GetQuery<SelectionValue>()
                                        .FirstOrDefault(x => x.SelectionTypeId == unit.UnitType.PricingTypeId && x.SelectedSelectionValues.Any(y => y.StyleId == unit.StyleId));
                                    if (selectedValue == null || selectedValue.DltEntryId != condition.DltEntryId.Value)
                                    {
                                        match = false;
                                    }
                                }
                                else if (condition.DltTypeId != null)
                                {
                                    //Type variable
                                    var selectedValue = (unit.UnitType.PricingType ?? (unit.UnitType.PricingTypeId == 0 ? null : this._context.GetQuery<SelectionType>().FirstOrDefault(x => x.Id == unit.UnitType.PricingTypeId)));
                                    // Uses the loaded PricingType if present, else queries it; a
                                    // PricingTypeId of 0 means no type and fails the condition.
                                    if (selectedValue == null || selectedValue.DltTypeId != condition.DltTypeId.Value)
                                    {
                                        match = false;
                                    }
                                }

                                // SecondaryTypeFusionId likewise takes precedence over
                                // PrimaryTypeFusionId.
                                if (condition.SecondaryTypeFusionId != null)
                                {
                                    //if secondary type is set, only accept that exact type
                                    var selectedValue = this._context.GetQuery<SecondaryType>().FirstOrDefault(x => x.Id == unit.UnitType.TypeId);
                                    if (selectedValue == null || selectedValue.FusionId != condition.SecondaryTypeFusionId.Value)
                                    {
                                        match = false;
                                    }
                                }
                                else if (condition.PrimaryTypeFusionId != null)
                                {
                                    // The primary type comes from the loaded Type if present,
                                    // otherwise from a query through the SecondaryType with the
                                    // unit's TypeId; a TypeId of 0 gives null and so no match.
                                    var selectedValue = unit.UnitType.Type != null ? unit.UnitType.Type.PrimaryType : (unit.UnitType.TypeId == 0 ? null : this._context.GetQuery<SecondaryType>().Where(x => x.Id == unit.UnitType.TypeId).Select(x => x.PrimaryType).FirstOrDefault());
                                    if (selectedValue == null || selectedValue.FusionId != condition.PrimaryTypeFusionId.Value)
                                    {
                                        match = false;
                                    }
                                }

                                if (!String.IsNullOrEmpty(condition.OrderCodeRegex))
                                {
                                    if (unit.OrderCode != null)
                                    {
                                        // A match anywhere in the order code counts unless the
                                        // pattern itself is anchored.
                                        Regex regex = CodeHelper.GetRegexOrNull(condition.OrderCodeRegex);
                                        if (regex != null)
                                        {
                                            if (!regex.Match(unit.OrderCode).Success)
                                            {
                                                match = false;
                                            }
                                        }
                                        else
                                        {
                                            // Regex isn't valid, so it cannot match
                                            match = false;
                                        }

                                    }
                                    else
                                    {
                                        // If the unit has no order code (and one is required), treat the result as no match
                                        match = false;
                                    }
                                }
                                if (match)
                                {
                                    // The break below ends the search, so in one pass a unit is
                                    // filed under one group only.
                                    added = true;
 
                                    PricingGroup pricingGroup = condition.PricingGroup;
                                    if (!UnitsByPricingGroup.ContainsKey(pricingGroup))
                                    {
                                        UnitsByPricingGroup.Add(pricingGroup, new List<Unit>());
                                    }
                                    UnitsByPricingGroup[pricingGroup].Add(unit);
                                    ret.Add(pricingGroup, orderId, unit, quantity);
                                    break;
                                }
                            }
                        }
                        if (!added)
                        {
                            if (!UnitsByPricingGroup.ContainsKey(DefaultPricingGroup))
                            {
                                UnitsByPricingGroup.Add(DefaultPricingGroup, new List<Unit>());
                            }
                            UnitsByPricingGroup[DefaultPricingGroup].Add(unit);
                            ret.Add(DefaultPricingGroup, orderId, unit, quantity);
                        }
                    }
                }
            }

            // Each group with a script is evaluated once per order, with parameters built from
            // that order's units only.
            if (!this._pricingMode.HasFlag(PricingModeFlags.NoScripts))
            {
                var scriptIds = pricingGroups.Select(x => x.ScriptId).ToList();
                // The Script and VariableValue queries are executed up front; lazy loading is off
                // during this call, so pricingGroup.Script and variable values below cannot be
                // fetched lazily.
                this._context.GetQuery<Script>().Where(x => scriptIds.Contains(x.Id)).Execute();

                var variables = this._context.GetQuery<ScriptVariable>().ToList();
                var variableIds = variables.Select(x => x.Id).ToList();
                this._context.GetQuery<VariableValue>().Where(x => variableIds.Contains(x.VariableId) && x.ProjectId == ProjectId).Execute();

                // Groups entries by the order of their first unit, so an entry is taken to hold
                // units of one order; entries with no units are dropped so that First cannot
                // throw.
                var unitsByOrders = vm.UnitsWithQuantity.Where(x => x.Units.Length > 0).GroupBy(x => x.Units.First().Design.OrderId).ToDictionary(x => x.Key, x => x.ToList());
                // res is reused by ref across runs; a result is recorded only when RunScript
                // returns true.
                double res = 0;
                foreach (int orderId in unitsByOrders.Keys)
                {
                    var parameters = CreateParameters(variables, unitsByOrders[orderId], vm, this._pricingMode.HasFlag(PricingModeFlags.IgnoreQuantity));
                    foreach (PricingGroup pricingGroup in pricingGroups)
                    {
                        if (pricingGroup.ScriptId != null && ScriptEditorViewModel.RunScript<double>(pricingGroup.Script.Code, parameters, true, ref res))
                        {
                            ret.Add(pricingGroup, orderId, (decimal)res, pricingGroup.Script);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Lazy loading is switched off for the whole build and restored in finally, even when an
        /// exception escapes.
        /// </summary>
        private void GeneratePriceRows(IPricingViewModel vm)
        {
            var lazyLoadingEnabled = this._context.LazyLoadingEnabled;
            this._context.LazyLoadingEnabled = false;
            try
            {
                var allPricingGroups = this._context.GetQuery<PricingGroup>().ToList();

                PriceData priceData = GetPricingGroups(vm);

                // !! IMPORTANT !! This makes sure all parent pricing stuff is created
                var addedParents = new List<PricingGroup>();
                // Only groups that received units or script results are listed; AddParentGroup
                // walks each one's ancestor chain so that the tree below has every level.
                List<PricingGroup> relevantPricingGroups = priceData.GroupedCostPrices.Keys.ToList();
                foreach (PricingGroup pricingGroup in relevantPricingGroups)
                {
                    AddParentGroup(addedParents, pricingGroup);
                }
                // A parent that has priced units of its own is already listed.
                relevantPricingGroups.AddRange(addedParents.Except(relevantPricingGroups));


                // Builds the tree from the roots, whose ParentId is null, with each container
                // holding its children recursively.
                var groups = GetGroupsForParent(relevantPricingGroups, null);

                // _priceRows is recreated inside the block, so each run of it starts from an empty
                // list.
                CodeHelper.RepeatOnFailure(new Action(() =>
                {
                    // Compares the orders that still exist with OrderIds in both directions; any
                    // difference means the set of orders changed.
                    var currentOrderIds = this._context.GetQuery<Order>().Where(x => OrderIds.Contains(x.Id)).Select(x => x.Id).ToList();
                    if (!currentOrderIds.All(OrderIds.Contains) || !OrderIds.All(currentOrderIds.Contains))
                    {
                        //One of the orders has been removed, so force refreshing of the page
                        Dispose();
                        return;
                    }

                    // Stored rows for all orders are loaded once and filtered per group in memory.
                    var currentRows = this._context.GetQuery<PricingRow>().Where(x => this.OrderIds.Contains(x.OrderId)).ToList();
                    this._priceRows = new List<IPricingGroupPriceRow>();
                    foreach (var group in groups)
                    {
                        GeneratePricingRowsForGroup(group, currentRows, priceData);
                    }
                }), 10, 100);

                // Disposed above because an order is gone: there are no rows to order.
                if (this._disposed)
                {
                    return;
                }

                // OrderBy is stable, so rows with equal PricingGroup.Order keep their tree order.
                this._priceRows = this._priceRows.OrderBy(x => x.PricingGroup.Order).ToList();
                SetRefreshOrder();
            }
            catch
            {
                throw;
            }
            finally
            {
                this._context.LazyLoadingEnabled = lazyLoadingEnabled;
            }
        }

        /// <summary>
        /// Recursive; the Contains check stops a shared ancestor from being added or walked twice.
        /// Example: with C under B under A, C adds B and then A; for a sibling of C, B is already
        /// present and the walk stops.
        /// </summary>
        private static void AddParentGroup(List<PricingGroup> addedParents, PricingGroup pricingGroup)
        {
            if (pricingGroup.ParentId > 0 && !addedParents.Contains(pricingGroup.Parent))
            {
                addedParents.Add(pricingGroup.Parent);
                AddParentGroup(addedParents, pricingGroup.Parent);
            }
        }

        /// <summary>
        /// Gives each row a refresh rank: PriceRow entries first in list order, then PriceRowGroup
        /// entries bottom-up, a group being ranked only once no remaining group is its child.
        /// Example: leaves A and B get 0 and 1; with G2 under G1, the first pass skips G1 and ranks
        /// G2 as 2, and the next pass ranks G1 as 3.
        /// </summary>
        private void SetRefreshOrder()
        {
            List<IPricingGroupPriceRow> restOfTheRows = this._priceRows.ToList();
            int order = 0;
            foreach (PriceRow priceRow in this._priceRows.Where(x => x is PriceRow))
            {
                priceRow.RefreshOrder = order++;
                restOfTheRows.Remove(priceRow);
            }

            do
            {
                // The loop casts every remaining row to PriceRowGroup, so after the first loop
                // only group rows may be left; a snapshot is iterated because the list changes
                // inside.
                foreach (PriceRowGroup priceRow in restOfTheRows.ToList())
                {
                    // If element has children then do not assign refresh id, but just proceed to the children
                    if (!restOfTheRows.Any(x => x.PricingGroup.ParentId == priceRow.PricingGroup.Id))
                    {
                        priceRow.RefreshOrder = order++;
                        restOfTheRows.Remove(priceRow);
                    }
                }
            } while (restOfTheRows.Count > 0);
        }

        /// <summary>
        /// A category-only group becomes a PriceRowGroup and is passed down as the parent of its
        /// subtree; any other group becomes a PriceRow attached to the nearest category ancestor,
        /// since parentGroup is then passed on unchanged.
        /// </summary>
        private void GeneratePricingRowsForGroup(ItemContainer<PricingGroup> group, List<PricingRow> currentRows, PriceData priceData, PriceRowGroup parentGroup = null)
        {
            PricingGroup pricingGroup = group.Parent;
            if (pricingGroup.IsCategoryOnly)
            {
                parentGroup = new PriceRowGroup(this, pricingGroup)
                {
                    ShowCostPrice = true,
                    ShowInitialPrice = true,
                    ShowPriceWithProfit = false,
                    IsReadOnly = this.IsReadOnly,
                    Tag = "final_price"
                };
                _priceRows.Add(parentGroup);
            }
            else
            {
                // Cost prices are keyed by order id; the group row below flattens all orders
                // together.
                var costPrices = priceData.GroupedCostPrices[pricingGroup];
                List<PricingRow> pricingRows = null;
                // Groups without a positive Id, such as the default group, match stored rows that
                // have no PricingGroupId.
                if (pricingGroup.Id > 0)
                {
                    pricingRows = currentRows.Where(x => x.PricingGroupId == pricingGroup.Id).ToList();
                }
                else
                {
                    pricingRows = currentRows.Where(x => x.PricingGroupId == null).ToList();
                }
                // Every order gets a PricingRow for this group; missing ones are created and, in
                // saving mode, stored right away.
                foreach (int orderId in OrderIds) if (pricingRows.FirstOrDefault(x => x.OrderId == orderId) == null) pricingRows.Add(CreateNewPricingRow(pricingGroup, orderId));

                // Empty only when OrderIds is empty.
                if (pricingRows.Count > 0)
                {
                    // The group row takes every order's cost prices together, plus the first
                    // order's PricingRow for its percentages.
                    var groupRow = new PriceRow(this, pricingGroup, costPrices.SelectMany(x => x.Value).ToList(),
                        pricingRows[0], parentGroup);
                    // With several orders, per-order PriceRows are built only to sum their totals
                    // and are not added to the list. Example: two orders totalling 100 and 250
                    // give the group row 350; an order with no cost prices adds nothing.
                    if (pricingRows.Count > 1)
                    {
                        // Total row when it contains multiple orders
                        double total = 0;
                        foreach (PricingRow pricingRow in pricingRows)
                        {
                            if (costPrices.ContainsKey(pricingRow.OrderId))
                            {
                                var pr = new PriceRow(this, pricingGroup, costPrices[pricingRow.OrderId], pricingRow, parentGroup);
                                total += pr.Total.Value.Value;
                            }
                        }
                        groupRow.Total.Value = total;
                    }

                    _priceRows.Add(groupRow);
                }
            }

            // Children are visited after their group, so the list is in tree order before it is
            // sorted.
            foreach (var childGroup in group.Children)
            {
                GeneratePricingRowsForGroup(childGroup, currentRows, priceData, parentGroup);
            }
        }

        /// <summary>
        /// Recursive: each call takes the groups whose ParentId equals parentId and builds their
        /// subtrees, so a group whose parent is absent from the list is never reached.
        /// </summary>
        private List<ItemContainer<PricingGroup>> GetGroupsForParent(List<PricingGroup> allPricingGroups, int? parentId)
        {
            return allPricingGroups.Where(x => x.ParentId == parentId).Select(x => new ItemContainer<PricingGroup>(x, GetGroupsForParent(allPricingGroups, x.Id))).ToList();
        }

        /// <summary>
        /// New rows copy the group's purchase discount and gross profit; rows for a group without a
        /// positive Id get no group link and a gross profit of 23.
        /// </summary>
        private PricingRow CreateNewPricingRow(PricingGroup pricingGroup, int orderId)
        {
            var pricingRow = new PricingRow { OrderId = orderId };
            if (pricingGroup.Id > 0)
            {
                pricingRow.PricingGroupId = pricingGroup.Id;
                pricingRow.PricingGroup = pricingGroup;
                pricingRow.PurchaseDiscountPercent = pricingGroup.PurchaseDiscountPercent;
                pricingRow.GrossProfitPercent = pricingGroup.GrossProfitPercent;
            }
            else
            {
                pricingRow.GrossProfitPercent = 23;
            }

            // The read-only provider works on its caller's context and adds nothing to it.
            if (!_disableSaving)
            {
                _context.Add(pricingRow);
                // Saved at once, so the next rebuild finds the row in the database instead of
                // creating another one.
                _context.SaveChanges(true, true, false);
            }

            return pricingRow;
        }

        /// <summary>
        /// Valid only after a run with units enabled; First throws InvalidOperationException when
        /// the unit is in no group.
        /// </summary>
        public PricingGroup GetPricingGroup(Unit unit)
        {
            return UnitsByPricingGroup.First(x => x.Value.Contains(unit)).Key;
        }

        public PriceRow GetPricingRow(PricingGroup pricingGroup)
        {
            // Returns null when no PriceRow carries the group.
            return this.Rows.FirstOrDefault(x =>
            {
                PriceRow priceRow = x as PriceRow;
                return priceRow != null && priceRow.PricingGroup == pricingGroup;
            }) as PriceRow;
        }

        /// <summary>
        /// Takes the first row whose header equals name; if that row is not a PriceRow, such as a
        /// sum row, the result is null.
        /// </summary>
        public PriceRow GetPricingRow(string name)
        {
            return this.Rows.FirstOrDefault(x =>
            {
                return x.Header.Value == name;
            }) as PriceRow;
        }

        /// <summary>
        /// name must resolve to a PriceRow, since the result is dereferenced without a check.
        /// </summary>
        public double GetPricingRowTotalPrice(string name)
        {
            return GetPricingRow(name).DisplayTotal.Value.Value;
        }

        /// <summary>
        /// Refreshes rows in list order, skipping ignoreRow, then saves unless the provider is
        /// read-only.
        /// </summary>
        public void Refresh(PriceRow ignoreRow)
        {
            if (Rows != null)
            {
                foreach (IPriceRow row in Rows)
                {
                    if (row == ignoreRow)
                    {
                        continue;
                    }
                    row.Refresh();
                }
                
            }
            // Save still checks _disableSaving on its own.
            if (!IsReadOnly) Save();
        }

        public bool Contains(PriceRow priceRow)
        {
            return this._priceRows.Contains(priceRow);
        }

        /// <summary>
        /// Returns an empty array and leaves Rows unchanged until price rows exist. The two sum
        /// rows get the top refresh ranks, int.MaxValue - 1 and int.MaxValue, so they follow every
        /// rank given by SetRefreshOrder, with the plain total first.
        /// </summary>
        public override IEnumerable<IPriceRow> GenerateRows()
        {
            if (this._priceRows == null)
            {
                return new IPriceRow[0];
            }
            List<IPriceRow> rows = new List<IPriceRow>();
            rows.AddRange(this._priceRows);
            string totalString = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.TextTotal", "Text", "Yhteensä");
            var totalRow = new PriceRowSum(this, totalString, 0)
            {
                IsReadOnly = IsReadOnly,
                TotalForGroup = null,
                TotalGroupScope = "X",
                Tag = "final_price",
                RefreshOrder = 2147483646,
                SelectAllSubrowsByDefault = true
            };
            totalRow.Header.FontSize = 16;
            totalRow.DisplayTotal.FontSize = 16;
            rows.Add(totalRow);

            // The label is the total text followed by the translated VAT word and VatPercent, so
            // it reads 24% while the multiplier below is 1.24.
            string totalWithVATString = $"{totalString} ({LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.TextVAT", "Text", "ALV")} {VatPercent}%)";
            var totalRowWithVat = new PriceRowSum(this, totalWithVATString, 0)
            {
                IsReadOnly = IsReadOnly,
                TotalForGroup = null,
                TotalGroupScope = "X",
                Tag = "final_price_vat",
                TotalMultiplier = 1.24,
                RefreshOrder = int.MaxValue,
                SelectAllSubrowsByDefault = true
            };
            totalRowWithVat.Header.FontSize = 16;
            totalRowWithVat.DisplayTotal.FontSize = 16;
            rows.Add(totalRowWithVat);

            // Must be assigned here because TotalPriceRow, TotalPriceRowWithVat and Refresh read
            // Rows.
            Rows = rows;
            return rows;
        }

        /// <summary>
        /// Built on first call and cached; IsReadOnly is set only in constructors, so the cached
        /// choice of checkbox column stays valid.
        /// </summary>
        public override IEnumerable<IColumnDescription> GetColumns()
        {
            return this._columnDescriptions ?? (this._columnDescriptions = SGetColumns().ToList());
        }

        /// <summary>
        /// Yielded lazily, and each header costs a query through GetHeaderForColumn; GetColumns
        /// caches the result so this runs once.
        /// </summary>
        public IEnumerable<IColumnDescription> SGetColumns()
        {
            if (!IsReadOnly)
            {
                // The selection checkbox column appears only in editable mode.
                yield return new ColumnDescription { Header = "", PropertyPath = "IsSelected", ShowAsCheckbox = true, Hidable = false };
            }
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.UnitCostPrice), "InitialPrice", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.PurchaseDiscountPercent), "PurchaseDiscountPercent", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.TotalPriceWithoutDiscount), "CostPrice", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.CoefficientWithoutDiscount), "Multiplier1", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.Profit), "ProfitPercent", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.ProfitInMoney), "ProfitMoney", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.TotalPriceWithProfit), "SuggestedPrice", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.SalesDiscount), "SaleDiscountPercent", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.BriveMexfit), "SaleProfitPercent", true);
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.BriveMexfitInMoney), "SaleProfitMoney", true);           
            yield return new ColumnDescription(this.GetHeaderForColumn(PricingColumnType.TotalPrice), "DisplayTotal", false);
        }

        /// <summary>
        /// Guarded only by _disableSaving; IsReadOnly is checked by callers such as Refresh.
        /// </summary>
        public override void Save()
        {
            if (!_disableSaving)
            {
                _context.SaveChanges(true, true, false);
            }
        }

        /// <summary>
        /// Every provider subscribed through the first constructor and not yet unsubscribed
        /// rebuilds with Initialize(true); the null sender matches the null source used when
        /// subscribing.
        /// </summary>
        public static void RefreshPricing()
        {
            RefreshPricingRows?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// With no units and no view model, every system variable is 0.
        /// </summary>
        public static Dictionary<string, object> CreateParameters(List<ScriptVariable> variables)
        {
            return CreateParameters(variables, null, null, false);
        }

        /// <summary>
        /// User variables come first, and for a duplicate name the later variable wins. System
        /// variables are then added with Add, so a user variable named like a ScriptSystemVariable
        /// member makes Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, object> CreateParameters(List<ScriptVariable> variables, List<UnitsWithQuantity> units, IPricingViewModel selectedViewModel, bool ignoreQuantity)
        {
            var ret = new Dictionary<string, object>();

            foreach (ScriptVariable variable in variables)
            {
                if (variable.IsValid())
                {
                    // A variable's first stored value takes precedence over its default Value.
                    var value = variable.Values == null || variable.Values.Count == 0
                        ? variable.Value
                        : variable.Values.First().Value;
                    // Converts the value to the variable's declared type through its
                    // TypeConverter, which throws when it cannot convert the value.
                    var converted = TypeDescriptor.GetConverter(variable.Type).ConvertFrom(value);
                    if (ret.ContainsKey(variable.VariableName))
                    {
                        ret[variable.VariableName] = converted;        
                    }
                    else
                    {
                        ret.Add(variable.VariableName, converted);        
                    }

                }
            }

            var systemVariables = GetSystemVariables(units, selectedViewModel, ignoreQuantity);
            foreach (var systemVariable in systemVariables.Keys)
            {
                ret.Add(systemVariable.ToString(), systemVariables[systemVariable]);
            }

            return ret;
        }

        /// <summary>
        /// Seeds every enum member with 0, so the += updates in the overload below never hit a
        /// missing key.
        /// </summary>
        public static Dictionary<ScriptSystemVariable, double> GetSystemVariables()
        {
            var ret = new Dictionary<ScriptSystemVariable, double>();
            foreach (ScriptSystemVariable variable in Enum.GetValues(typeof(ScriptSystemVariable)))
            {
                ret.Add(variable, 0);
            }

            return ret;
        }

        /// <summary>
        /// Null units count as none. Example: an entry with quantity 3 and two units with
        /// CargoUnits 1.5 and 2 adds (1.5 + 2) * 3 = 10.5 to CargoUnits; with ignoreQuantity it
        /// adds 3.5.
        /// </summary>
        public static Dictionary<ScriptSystemVariable, double> GetSystemVariables(List<UnitsWithQuantity> units, IPricingViewModel selectedViewModel, bool ignoreQuantity)
        {
            if (units == null)
            {
                units = new List<UnitsWithQuantity>();
            }
            var ret = GetSystemVariables();

            foreach (UnitsWithQuantity unitWithQuantity in units)
            {
                var q = !ignoreQuantity ? unitWithQuantity.Quantity : 1;
                double cargoUnits = unitWithQuantity.Units.Select(x => x.UnitType.CargoUnits).Sum() * q;
                ret[ScriptSystemVariable.CargoUnits] += cargoUnits;

                double installUnits = unitWithQuantity.Units.Select(x => x.UnitType.InstallUnits).Sum() * q;
                ret[ScriptSystemVariable.InstallUnits] += installUnits;

                double manufacturingUnits = unitWithQuantity.Units.Select(x => x.UnitType.ManufacturingUnits).Sum() * q;
                ret[ScriptSystemVariable.ManufacturingUnits] += manufacturingUnits;

            }

            if (selectedViewModel != null)
            {
                // ApartmentCount comes from the view model, or is 1 when quantities are ignored;
                // without a view model it stays 0.
                var q = !ignoreQuantity ? selectedViewModel.ApartmentCount : 1;
                ret[ScriptSystemVariable.ApartmentCount] += q;
            }

            return ret;
        }

        /// <summary>
        /// Adds value under key, or adds it to the existing sum.
        /// </summary>
        private static void AddToDictionary(ScriptSystemVariable key, Dictionary<ScriptSystemVariable, int> parameters,
            int value)
        {
            if (!parameters.ContainsKey(key))
            {
                parameters.Add(key, value);
            }
            else
            {
                parameters[key] += value;
            }
        }

        private static void PrintActiverProviders()
        {
        }

        /// <summary>
        /// Unsubscribes asynchronously on the dispatcher but marks the provider disposed at once,
        /// which GeneratePriceRows checks after its rebuild block; the flag also stops the
        /// finalizer from unsubscribing a second time.
        /// </summary>
        public void Dispose()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                WeakEventManager<PriceRowProvider, EventArgs>.RemoveHandler(null, nameof(PriceRowProvider.RefreshPricingRows), this.PriceRowProvider_RefreshPricingRows);
            }));
            this._disposed = true;
            PrintActiverProviders();
        }

        private string GetHeaderForColumn(PricingColumnType type)
        {
            // A short-lived context is used per header. Without a stored text, the enum's string
            // is used. The read-only provider has no factory and reads its caller's context.
            if (_dataContextFactory == null)
            {
                return GetHeaderForColumn(_context, type);
            }
            using (var context = _dataContextFactory.GetContext())
            {
                return GetHeaderForColumn(context, type);
            }
        }

        /// <summary>
        /// FirstOrDefault takes whichever column of that type the query yields first.
        /// </summary>
        private static string GetHeaderForColumn(IDataContext context, PricingColumnType type)
        {
            PricingColumn column = context.GetQuery<PricingColumn>().FirstOrDefault(x => x.Type == type);
            return column?.Text ?? type.AsString();
        }
    }


}
