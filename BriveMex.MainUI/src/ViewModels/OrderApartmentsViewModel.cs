/*
 * Lists the apartments in the houses of an order's project as editor view models, and lets the
 * user choose which of the order's designs the selected apartments use and how many times.
 * OnRefresh builds the list through LoadApartments. A change of selection clears the parent's
 * unit, design and property views, then the selected row reloads its designs and pricing off the
 * UI thread. The design command marks each order design as checked, unchecked or indeterminate
 * across the selection. After the dialog it writes the ApartmentDesign links and rebuilds each
 * row's designs, units and totals, all within one data context.
 */
using Common.DataModel.Helpers;
using Common.UI.Collections;
using Common.UITelerik.Dialogs;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Common.DataModel.Interfaces;
using ZALRIRO.Common.Utils;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderApartmentsViewModel : ObjectManagerViewModel<OrderApartmentsEditorViewModel, OrderMainViewModel>
    {
        /// <summary>
        /// Holds -1 only until the constructor stores the order id; the order lookup and every
        /// design query in this class filter by it.
        /// </summary>
        private int _orderId = -1;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="commonServices"></param>
        /// <param name="orderId"></param>
        public OrderApartmentsViewModel(OrderMainViewModel parent, CommonUiServices commonServices, int orderId) :
            base(parent, commonServices, true)
        {
            SetParentAsBusy = true;
            _orderId = orderId;
            Items = new ObservableCollectionEx<OrderApartmentsEditorViewModel>();

            MassViewModel = new OrderApartmentsMassViewModel(this, commonServices);
            // The selected rows are handed to the mass view model once, here at construction.
            MassViewModel.ApartmentRows = SelectedItems;

            ManageApartmentDesignsCommand = new DelegateCommand(ManageApartmentDesigns_Execute, ManageApartmentDesigns_CanExecute);

            // The ribbon gets one tab with one group holding a single action, which runs
            // ManageApartmentDesignsCommand.
            UserAction apartmentDesignAction = new UserAction(GetTranslation.Select, Icons.Edit, ManageApartmentDesignsCommand);
            UserActionTab = new UserActionTab(GetTranslation.Apartments,
                new UserActionGroup(GetTranslation.Designs, apartmentDesignAction)
            );

            SetCommands(ManageApartmentDesignsCommand);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Command to manage apartment designs
        /// </summary>
        public DelegateCommand ManageApartmentDesignsCommand { get; private set; }

        /// <summary>
        /// Apartments cannot be deleted here
        /// </summary>
        public override DelegateCommand DeleteItemsCommand { get => null; }

        /// <summary>
        /// The selected unit
        /// </summary>
        public List<Unit> SelectedUnits
        {
            get
            {
                // Flattens the units of every selected row into one list, so two rows with 3 and 2
                // units give 5 entries.
                return this.SelectedItems
                    .SelectMany(x => x.Units)
                    .ToList();
            }
            set
            {
                // The assigned value is ignored: any assignment, including null, only clears the
                // parent's SelectedUnits.
                ParentViewModel.SelectedUnits = null;
            }
        }

        public bool IsMultipleApartmentsSelected
        {
            get
            {
                // A null selection counts as no multiple selection rather than throwing.
                if (this.SelectedItems == null)
                    return false;

                return this.SelectedItems.Count > 1;
            }
        }

        #endregion

        #region Private Properties

        private OrderApartmentsMassViewModel _massViewModel;
        internal OrderApartmentsMassViewModel MassViewModel
        {
            get { return _massViewModel; }
            set
            {
                _massViewModel = value;
                OnPropertyChanged("MassViewModel");
            }
        }

        private RadRibbonTab _apartmentsRibbonTab;

        public RadRibbonTab ApartmentsRibbonTab
        {
            get
            {
                // The ribbon tab is built from UserActionTab on first access, and the same
                // instance is returned afterwards.
                if (_apartmentsRibbonTab == null)
                {
                    _apartmentsRibbonTab = base.UserActionTab.GetRibbonTab(this);
                }

                return _apartmentsRibbonTab;
            }
        }

        /// <summary>
        /// Read through the parent on each access, so it follows the parent's current project.
        /// </summary>
        public int ProjectId => this.ParentViewModel.ProjectId;

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads the list of apartments
        /// </summary>
        /// <param name="minorRefresh">If true and it is possible not to a do a full refresh</param>
        /// <returns></returns>
        protected override Task OnRefresh(bool minorRefresh)
        {
            // The old collection is emptied before loading; if LoadApartments throws, Items stays
            // that empty collection and the error is logged and shown instead of propagating.
            Items.Clear();

            try
            {
                Items = LoadApartments();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                _dialogService.ShowErrorDialog(ex);
            }

            // All work above runs synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }

        private ObservableCollectionEx<OrderApartmentsEditorViewModel> LoadApartments()
        {
            ObservableCollectionEx<OrderApartmentsEditorViewModel> result = new ObservableCollectionEx<OrderApartmentsEditorViewModel>();

            using (IDataContext context = _dataContextFactory.GetContext(false))
            {
                Order order = context.GetQuery<Order>().Where(o => o.Id == _orderId).FirstOrDefault();
                // An unknown order id yields an empty list rather than an error.
                if (order != null)
                {
                    // Apartments are found through the houses of the order's project, not through
                    // the order itself, so every apartment of that project is listed.
                    List<House> relevantHouses = context.GetQuery<House>()
                        .Where(x => x.ProjectId == order.ProjectId)
                        .ToList();

                    List<int> houseIds = relevantHouses.Select(x => x.Id).ToList();

                    List<Apartment> apartments = context.GetQuery<Apartment>()
                        .Where(x => houseIds.Contains(x.HouseId))
                        .ToList();

                    // One ApartmentDesign query runs per apartment, loading its designs with their
                    // units and unit types, limited to designs of this order. The results are not
                    // assigned, so the query runs only for what it loads into this context before
                    // the view models are built from these apartments.
                    foreach (int apartmentId in apartments.Select(x => x.Id).ToList())
                    {
                        context.GetQuery<ApartmentDesign>()
                            .Include(x => x.Design)
                            .ThenInclude(x => x.Units)
                            .ThenInclude(x => x.UnitType)
                            .Where(x => x.ApartmentId == apartmentId && x.Design.OrderId == order.Id)
                            .Execute();
                    }

                    // Sorted by house, then stair, floor and number: within one stair of house 5,
                    // floor 1 comes before floor 2, and all of house 5 precedes house 6.
                    apartments = apartments
                        .OrderBy(x => x.HouseId)
                        .ThenBy(h => h.Stair)
                        .ThenBy(h => h.Floor)
                        .ThenBy(h => h.NumberInt)
                        .ToList();

                    foreach (Apartment apartment in apartments)
                    {
                        OrderApartmentsEditorViewModel vm = new OrderApartmentsEditorViewModel(this, this.CommonServices, this._orderId, apartment);
                        result.Add(vm);
                    }
                }
            }

            return result;
        }

        public override void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Assigning SelectedUnits clears the parent's units through the setter; with the next
            // two lines the parent's detail views are emptied before anything is reloaded.
            SelectedUnits = null;
            ParentViewModel.SelectedDesigns = null;
            ParentViewModel.PropertyViewModels = null;

            if (SelectedItem != null)
            {
                // Only SelectedItem is refreshed, designs first and then pricing, on a worker
                // thread so the UI thread is not blocked; other rows of a multiple selection are
                // not reloaded here.
                Task.Run(() =>
                {
                    SelectedItem.RefreshDesigns(_orderId);
                    SelectedItem.RefreshPricing();
                });
            }
        }

        private void ManageApartmentDesigns_Execute(object parameter)
        {
            ObjectSelectorGridColumnList<Design> objectSelectorGridColumnList = new ObjectSelectorGridColumnList<Design>();
            objectSelectorGridColumnList.Add(x => x.Name, GetTranslation.Name);
            objectSelectorGridColumnList.Add(x => x.TagNames, GetTranslation.Tags);
            objectSelectorGridColumnList.Add(x => x.Count, GetTranslation.Amount, isReadOnly: true);

            using(IDataContext context = _dataContextFactory.GetContext(false))
            {
                // The order's designs come from the same context that later writes the links, so
                // the Design objects given to new ApartmentDesign rows belong to it.
                var allDesigns = GetOrderDesigns(context);

                // Group the designs that are similar
                Design.FormGroup(SelectedItems.SelectMany(x => x.Designs).ToList());

                // Go through all selected rows and count the same designs between them 
                foreach (var apartment in SelectedItems)
                {
                    // For each selected row, the order design with the same id receives that row's
                    // grouped Count. Rows are visited in turn, so the last row containing a design
                    // decides the amount shown: counts 2 and 1 in two rows leave 1.
                    foreach (var design in Design.FormGroup(apartment.Designs))
                    {
                        Design orderDesign = allDesigns.FirstOrDefault(x => x.Id == design.Id);
                        if (orderDesign != null)
                        {
                            orderDesign.Count = design.Count;
                        }
                    }
                }

                var designRows = new List<ObjectSelectorGridRow>();
                foreach (var design in allDesigns)
                {
                    // In how many selected rows does our global design exist
                    int designExistsCount= 0;

                    foreach (var apartment in SelectedItems)
                    {
                        // Membership is tested with Contains on each row's grouped list, so it
                        // depends on how Design compares for equality.
                        if (Design.FormGroup(apartment.Designs).Contains(design)) {
                            designExistsCount++;
                        }
                    }

                    // A design found in none of the selected rows starts unchecked, one found in
                    // all of them checked, and one found in only some indeterminate (null): with 3
                    // rows selected and the design in 2, it is indeterminate.
                    bool? isSelected = null;
                    if (designExistsCount == 0)
                    {
                        isSelected = false;
                    }
                    else if (designExistsCount == SelectedItems.Count)
                    {
                        isSelected = true;
                    }

                    designRows.Add(new ObjectSelectorGridRow(design, isSelected));
                }

                var gridViewModel = new ObjectSelectorGridViewModel(
                    GetTranslation.ChooseDesigns, 
                    objectSelectorGridColumnList,
                    designRows);
                    
                // Nothing is written unless the dialog returns true.
                if (_dialogService.ShowModalDialog(gridViewModel, "", null, 800) == true)
                {
                    // Designs selected from the dialog
                    List<Design> dialogSelectedDesigns = new List<Design>();
                    List<int> deselectedButIndeterminateInDialog = new List<int>();

                    foreach (var item in gridViewModel.Items)
                    {
                        if (item.IsSelected == true)
                        {
                            Design design = (Design)item.RowObject;

                            // Reads the amount from the custom column at index 2, which holds the
                            // third of the three columns added at the top of this method.
                            design.Count = int.Parse(item.CustomColumnValues[2].ToString());

                            dialogSelectedDesigns.Add(design);
                        }
                        else if (item.IsSelected == null)
                        {
                            // Indeterminate designs are remembered by id, so that every apartment
                            // keeps its existing links to them.
                            deselectedButIndeterminateInDialog.Add(((Design)item.RowObject).Id);
                        }
                    }

                    // Go through all selected apartments and reassign the Designs
                    foreach (var apartmentVm in SelectedItems)
                    {
                        // The row's design list is emptied first; if the apartment is no longer
                        // found, it stays empty and its units and totals are not rebuilt.
                        apartmentVm.Designs.Clear();

                        // The apartment is reloaded with its links and their designs, so the
                        // counts below compare against stored links rather than the row's
                        // in-memory list.
                        Apartment apartment = context.GetQuery<Apartment>()
                            .Include(a => a.ApartmentsForDesign)
                            .ThenInclude(ad => ad.Design)
                            .Where(d => d.Id == apartmentVm.Id)
                            .FirstOrDefault();

                        if (apartment != null)
                        {
                            // For each design id, count how many similar designs should be there
                            foreach (Design design in dialogSelectedDesigns)
                            {
                                List<ApartmentDesign> apartmentDesigns = apartment.ApartmentsForDesign
                                    .Where(x => x.DesignId == design.Id)
                                    .ToList();

                                // Each checked design is brought to its amount per apartment: with
                                // amount 3 and 1 existing link, two links are added; with amount 1
                                // and 4 existing, the first three found are deleted.
                                if (apartmentDesigns.Count < design.Count)
                                {
                                    for (int j = 0; j < design.Count - apartmentDesigns.Count; j++)
                                    {
                                        // The design's link collection may be null, so it is
                                        // created before the new links are added to it.
                                        if (design.ApartmentsForDesign == null)
                                        {
                                            design.ApartmentsForDesign = new List<ApartmentDesign>();
                                        }

                                        design.ApartmentsForDesign.Add(new ApartmentDesign(apartment, design));
                                    }
                                }
                                else if (apartmentDesigns.Count > design.Count)
                                {
                                    for (int j = 0; j < apartmentDesigns.Count - design.Count; j++)
                                    {
                                        context.Delete(apartmentDesigns[j]);
                                    }
                                }
                            }

                            // A copy is iterated so the loop is not disturbed if a deletion
                            // changes the collection. Links to this order's designs that were
                            // neither checked nor indeterminate are deleted.
                            foreach (var existing in apartment.ApartmentsForDesign.ToList())
                            {
                                // A link is deleted only if its design belongs to this order and
                                // was neither checked nor indeterminate. Links to designs of other
                                // orders are left alone, and indeterminate designs keep whatever
                                // count each apartment had.
                                if (
                                    allDesigns.Any(x => x.Id == existing.DesignId)
                                    && !deselectedButIndeterminateInDialog.Contains(existing.DesignId) 
                                    && dialogSelectedDesigns.FirstOrDefault(x => x.Id == existing.DesignId) == null
                                )
                                {
                                    context.Delete(existing);
                                }
                            }

                            // Changes are saved once per apartment, so an exception on a later
                            // apartment leaves the earlier apartments already saved.
                            context.SaveChanges();

                            // The row's designs are rebuilt from the saved links, limited to this
                            // order's designs; a design linked twice appears twice.
                            apartmentVm.Designs = apartment.ApartmentsForDesign.Where(x => allDesigns.Any(d => d.Id == x.DesignId)).Select(x => x.Design).ToList();

                            // designIds is evaluated lazily when the unit query runs, and a
                            // duplicate id does not duplicate units, so a design linked twice
                            // contributes its units once.
                            var designIds = apartmentVm.Designs.Select(x => x.Id);

                            // Reload units for the design again, as apartmentVm.Units 
                            // are not the same in memory as un DB
                            Dictionary<int, List<Unit>> toAdd = context
                                .GetQuery<Unit>()
                                .Include(x => x.UnitType)
                                .Include(y => y.Style.FusionCatalogue)
                                .Where(y => designIds.Contains(y.DesignId))
                                .ToList()
                                .GroupBy(x => x.DesignId)
                                .ToDictionary(x => x.Key, x => x.ToList());

                            // RowCount is the number of units, and InstallUnits is the sum of
                            // their unit types' InstallUnits: units whose types have 2, 2 and 1
                            // give 5.
                            apartmentVm.Units = toAdd.SelectMany(x => x.Value).ToList();
                            apartmentVm.RowCount = apartmentVm.Units.Count;
                            apartmentVm.InstallUnits = apartmentVm.Units.Select(x => x.UnitType.InstallUnits).Sum();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the Manage apartment designs command can execute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool ManageApartmentDesigns_CanExecute(object parameter)
        {
            // Enabled as soon as one row is selected.
            return SelectedItems.Count >= 1;
        }

        /// <summary>
        /// Takes the caller's context so that the returned designs, with their tags, belong to it.
        /// Designs are limited to this order and sorted by name.
        /// </summary>
        public List<Design> GetOrderDesigns(IDataContext context)
        {
            return context.GetQuery<Design>()
                .Include(x => x.TagDesigns)
                .ThenInclude(x => x.Tag)
                .Where(p => p.OrderId == _orderId)
                .OrderBy(p => p.Name)
                .ToList();
        }

        #endregion

    }
}
