/*
 * Presents one apartment of an order, with house, floor, stair, delivery date, the designs
 * assigned to it and the totals of those designs' units. The constructor fills this from the
 * apartment's already loaded design links, and RefreshDesigns reloads them from the database for a
 * given order. Pricing runs through a PriceRowProvider that reads this object as its
 * IPricingViewModel and is shown through PriceEditor.
 */
using Common.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Common.UI.PriceEditor;
using Common.Utils;
using ZALRIRO.Common.Utils;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderApartmentsEditorViewModel : EntityEditorViewModelBase<Apartment, OrderApartmentsViewModel>, IPricingViewModel
    {
        private string _houseName;
        private string _apartmentName;
        private int _rowCount;
        private string _materialsStr;
        private int _floor;
        private string _initialDeliveryDate;
        private double _installUnits;
        private List<Design> _designs;
        private int _orderId;
        private List<Unit> _units;
        private PriceEditorViewModel _priceEditor;
        private string _stair;

        /// <summary>
        /// Write-only: assigning a provider disposes the current editor's provider when it is
        /// disposable, then wraps the new one in a fresh PriceEditorViewModel.
        /// </summary>
        public PriceRowProvider PriceProvider
        {
            set
            {
                if (_priceEditor?.Provider is IDisposable disposable)
                    disposable.Dispose();
                this.PriceEditor = new PriceEditorViewModel(value);
            }
        }
        
        public PriceEditorViewModel PriceEditor
        {
            get => _priceEditor;
            set 
            { 
                _priceEditor = value; 
                OnPropertyChanged(nameof(PriceEditor));
            }
        }
        
        public List<Unit> Units
        {
            get => _units;
            set
            {
                _units = value;
                OnPropertyChanged(nameof(Units));
                OnPropertyChanged(nameof(CubicMeters));

                // Replacing the units invalidates the parent's unit selection, so it is cleared
                // before pricing is rebuilt for the new set.
                ParentViewModel.SelectedUnits = null;

                RefreshPricing();
            }
        }
        
        /// <summary>
        /// Sum over the current units; for example, units of 1.5 and 2.0 cubic meters give 3.5.
        /// </summary>
        public double CubicMeters => Units.Sum(x => x.CubicMeters);

        public string HouseName { get => _houseName; set { _houseName = value; OnPropertyChanged(nameof(HouseName)); } }
        public string ApartmentName { get => _apartmentName; set { _apartmentName = value; OnPropertyChanged(nameof(ApartmentName)); } }
        public int RowCount { get => _rowCount; set { _rowCount = value; OnPropertyChanged(nameof(RowCount)); } }
        public string DesignsStr {
            get
            {
                if (Designs != null)
                {
                    var sb = new System.Text.StringBuilder();
                    // Design.FormGroup decides the grouping; each group's text is joined with a
                    // comma and space, so groups A, B and C give "A, B, C".
                    var designs = Design.FormGroup(Designs);

                    foreach (var design in designs)
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(design);
                    }

                    return sb.ToString();
                }

                return string.Empty;
            }
        }
        public string MaterialsStr { get => _materialsStr; set { _materialsStr = value; OnPropertyChanged(nameof(MaterialsStr)); } }
        public int Floor { get => _floor; set { _floor = value; OnPropertyChanged(nameof(Floor)); } }
        public string Stair { get => _stair; set { _stair = value; OnPropertyChanged(nameof(Stair)); } }
        public string InitialDeliveryDate { get => _initialDeliveryDate; set { _initialDeliveryDate = value; OnPropertyChanged(nameof(InitialDeliveryDate)); } }
        public double InstallUnits { get => _installUnits; set { _installUnits = value; OnPropertyChanged(nameof(InstallUnits)); } }
        public List<Design> Designs
        {
            get => _designs;
            set
            {
                _designs = value;
                OnPropertyChanged(nameof(Designs));
                OnPropertyChanged(nameof(DesignsStr));
            }
        }

        /// <summary>
        /// These members describe a single apartment to the pricing code: one entry of quantity 1
        /// over all current units, the grandparent view model's id as the only order, and a count
        /// of 1.
        /// </summary>
        public List<UnitsWithQuantity> UnitsWithQuantity => new List<UnitsWithQuantity>()
        {
            new UnitsWithQuantity(1, _units)
        };

        public List<int> OrderIds => new List<int>() { ParentViewModel.ParentViewModel.Id };

        public int ApartmentCount => 1;

        public int ProjectId => ParentViewModel.ProjectId;

        /// <summary>
        /// Initial values come only from navigation data already loaded on apartment; a missing
        /// design link list or a design without units yields an empty unit list instead of an
        /// error.
        /// </summary>
        public OrderApartmentsEditorViewModel(OrderApartmentsViewModel parent, CommonUiServices services, int orderId, Apartment apartment) : base(parent, services, apartment)
        {
            _orderId = orderId;
            var units = apartment.ApartmentsForDesign?.SelectMany(x => x.Design.Units ?? new List<Unit>()).ToList() ?? new List<Unit>();

            HouseName = apartment.House.Name;
            ApartmentName = apartment.ToString();
            Floor = apartment.Floor;
            Stair = apartment.Stair;
            InitialDeliveryDate = apartment.InitialDeliveryDate?.ToString("d");
            InstallUnits = units.Select(x => x.UnitType.InstallUnits).Sum();
            Designs = apartment.ApartmentsForDesign?.Select(x => x.Design).ToList() ?? new List<Design>();

            RowCount = units.Count();

            // The backing field is set directly, so the Units setter, which would clear the
            // parent's selection and start pricing, does not run during construction.
            _units = Designs.SelectMany(x => x.Units ?? new List<Unit>()).ToList();
        }

        /// <summary>
        /// Reloads this apartment's designs for the given order and recomputes the unit totals; the
        /// view model's Id identifies the apartment.
        /// </summary>
        public void RefreshDesigns(int orderId)
        {
            IsBusy = true;
            
            using (var context = _dataContextFactory.GetContext())
            {
                // All three queries share one filter but split the include paths. The first two
                // are executed only to load units' pricing types and style catalogues into the
                // context, which links them to the designs the third query returns.
                context.GetQuery<ApartmentDesign>()
                        .Include(x => x.Design)
                            .ThenInclude(x => x.Units)
                                .ThenInclude(x => x.UnitType)
                                    .ThenInclude(x => x.PricingType)
                        .Where(x => x.ApartmentId == Id && x.Design.OrderId == orderId)
                        .Execute();

                context.GetQuery<ApartmentDesign>()
                        .Include(x => x.Design)
                            .ThenInclude(x => x.Units)
                                .ThenInclude(x => x.Style)
                                    .ThenInclude(x => x.FusionCatalogue)
                        .Where(x => x.ApartmentId == Id && x.Design.OrderId == orderId)
                        .Execute();

                var apartmentDesigns = context.GetQuery<ApartmentDesign>()
                                    .Include(x => x.Design)
                                        .ThenInclude(x => x.Units)
                                            .ThenInclude(x => x.Style)
                                                .ThenInclude(x => x.SelectedSelectionValues).ThenInclude(x => x.Value)
                                    .Where(x => x.ApartmentId == Id && x.Design.OrderId == orderId)
                                    .ToList();

                Designs = apartmentDesigns.ConvertAll(x => x.Design);

                // Units are updated through the field plus explicit notifications rather than the
                // setter, so the parent's selection is kept and pricing is not rebuilt here.
                _units = Designs.SelectMany(x => x.Units ?? new List<Unit>()).ToList();
                OnPropertyChanged(nameof(Units));
                OnPropertyChanged(nameof(CubicMeters));
                InstallUnits = _units.Select(x => x.UnitType.InstallUnits).Sum();
                RowCount = _units.Count;
            }

            IsBusy = false;
        }

        /// <summary>
        /// When the view model is finalized, the price provider is disposed if it implements
        /// IDisposable.
        /// </summary>
        ~OrderApartmentsEditorViewModel()
        {
            if(PriceEditor?.Provider is IDisposable disposable)
                disposable.Dispose();
        }

        public void RefreshPricing()
        {
            IsBusy = true;
            int projectId = ProjectId;

            // The provider gets this object as its data source, single-apartment mode, and a
            // callback that rebuilds PriceEditor around the same provider, giving the view a new
            // editor instance to bind to.
            PriceProvider = new PriceRowProvider(
                this, _dataContextFactory, projectId, true,
                () => PriceEditor = new PriceEditorViewModel(PriceEditor.Provider),
                PricingModeFlags.SingleApartment, true);

            this.IsBusy = false;
        }
    }
}
