/*
 * Builds the view models behind the unit catalogue and the color choices. UnitViewModel exposes
 * one Unit's fields for binding and writes each edit straight into the entity, so reading the
 * entity back needs no copying. UnitCatalogueViewModel listens to its MainViewModel. When the
 * selected units change, it rebuilds one UnitViewModel per selected unit and tags each with the
 * name of the pricing group the price editor's provider holds it in. ColorLinkViewModel lists the
 * colors of one color link and records the chosen color in the selected value's SelectedColors
 * list.
 */
using Common.UITelerik.Interfaces;
using Common.DataModel.Interfaces;
using BriveMex.CommonLib.Pricing;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class UnitViewModel : EntityEditorViewModelBase<Unit>
    {
        /// <summary>
        /// Gives width, length and height in that order, e.g. "1.2 x 3 x 0.5"; the Measurements
        /// setter parses this same shape back.
        /// </summary>
        private const string MeasurementsFormat = "{0} x {1} x {2}";
        private string _pricingGroup;

        public string Index
        {
            get { return Entity.Index; }
            set
            {
                Entity.Index = value;
                OnPropertyChanged("Index");
            }
        }
        public string Name
        {
            get { return Entity.Name; }
            // No setter
        }
        public string Code
        {
            get { return Entity.OrderCode; }
            set
            {
                Entity.OrderCode = value;
                OnPropertyChanged("Code");
            }
        }
        public string FusionCatalogue
        {
            // Null when the unit has no style. The setter renames the FusionCatalogue object that
            // the style references, and it needs Style to be non-null.
            get { return Entity.Style?.FusionCatalogue.Name; }
            set
            {
                Entity.Style.FusionCatalogue.Name = value;
                OnPropertyChanged("FusionCatalogue");
            }
        }
        public string Description
        {
            get { return Entity.Description; }
            set
            {
                Entity.Description = value;
                OnPropertyChanged("Description");
            }
        }
        public string Measurements
        {
            get { return string.Format(MeasurementsFormat, Entity.Width, Entity.Length, Entity.Height); }
            set
            {
                // Spaces are removed and the text is split on lowercase 'x', so "2 x 3.5 x 1"
                // gives 2, 3.5 and 1, and parts past the third are ignored. With fewer than three
                // parts the code throws IndexOutOfRangeException, and a part that is not a number
                // throws FormatException. Either one stops the later assignments, so Width can
                // already have changed.
                var dimensions = value.Replace(" ", "").Split('x');
                Entity.Width = double.Parse(dimensions[0]);
                Entity.Length = double.Parse(dimensions[1]);
                Entity.Height = double.Parse(dimensions[2]);

                OnPropertyChanged("Measurements");
            }
        }
        public double InstallUnits
        {
            // InstallUnits, ManufacturingUnits and CargoUnits read and write the unit's UnitType
            // rather than the unit itself, so UnitType must be non-null.
            get { return Entity.UnitType.InstallUnits; }
            set
            {
                Entity.UnitType.InstallUnits = value;
                OnPropertyChanged("InstallUnits");
            }
        }
        public double ManufacturingUnits
        {
            get { return Entity.UnitType.ManufacturingUnits; }
            set
            {
                Entity.UnitType.ManufacturingUnits = value;
                OnPropertyChanged("ManufacturingUnits");
            }
        }
        public double CargoUnits
        {
            get { return Entity.UnitType.CargoUnits; }
            set
            {
                Entity.UnitType.CargoUnits = value;
                OnPropertyChanged("CargoUnits");
            }
        }
        public int Amount
        {
            get { return Entity.Amount; }
            set
            {
                Entity.Amount = value;
                OnPropertyChanged("Amount");
            }
        }
        public decimal UnitPrice
        {
            get { return Entity.UnitPrice; }
            set
            {
                Entity.UnitPrice = value;
                OnPropertyChanged("UnitPrice");
            }
        }
        public int UsageNumber => Entity.UnitType.GeneralNumber;
        public string ReportCategory => Entity.ReportCategory.ToString();
        /// <summary>
        /// Null when the unit type has no pricing type; SelectionValue is likewise null without a
        /// pricing type value.
        /// </summary>
        public string SelectionType => Entity.UnitType.PricingType?.Name;
        public string SelectionValue => Entity.PricingTypeValue?.Value;
        public string PricingGroup
        {
            // Held only in this view model and never written to the entity. It starts as the text
            // that UnitCatalogueViewModel found for the unit.
            get { return _pricingGroup; }
            set
            {
                _pricingGroup = value;
                OnPropertyChanged("PricingGroup");
            }
        }

        public UnitViewModel(
            IEntityEditorViewModelBase parent,
            CommonUiServices commonServices,
            Unit unit,
            string pricingGroupText) : base(parent, commonServices, unit)
        {
            _pricingGroup = pricingGroupText;
        }

        /// <summary>
        /// The property setters already wrote every edit into Entity, so the entity is returned as
        /// it is.
        /// </summary>
        protected override Unit EntityFromViewModel(IDataContext context)
        {
            // All editing is automatically propogated through bindings
            return Entity;
        }

        protected override Task<Unit> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // Nothing is reloaded; the current entity is returned as a completed task.
            return Task.FromResult(Entity);
        }
    }

    public class UnitCatalogueViewModel : EntityEditorViewModelBase<Common.DataModel.Models.EntityBase, MainViewModel>
    {
        private System.Collections.Generic.List<UnitViewModel> _units;
        private UnitViewModel _selectedUnit;

        public UnitViewModel SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                _selectedUnit = value;
                OnPropertyChanged("SelectedUnit");
            }
        }
        public System.Collections.Generic.List<UnitViewModel> Units
        {
            get { return _units; }
            private set
            {
                _units = value;
                OnPropertyChanged("Units");
            }
        }

        public UnitCatalogueViewModel(MainViewModel parent, CommonUiServices commonServices) : base(parent, commonServices, 0)
        {
            // Rebuilds the list whenever the parent reports a change to SelectedUnits.
            parent.PropertyChanged += Parent_PropertyChanged;
        }

        private async void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skipped while the unit catalogue is hidden, so Units keeps its last list until
            // SelectedUnits changes again while the catalogue is shown.
            if (e.PropertyName == "SelectedUnits" && !ParentViewModel.UnitCatalogueIsHidden)
            {
                await Refresh();
            }
        }

        public async Task Refresh()
        {
            // The list is built locally and assigned once at the end, so bindings see a single
            // Units change; with no selected units, Units becomes an empty list.
            var unitVMs = new System.Collections.Generic.List<UnitViewModel>();
            if (ParentViewModel.SelectedUnits.Count > 0)
            {
                // Pricing is refreshed only while the pricings table is hidden, and this happens
                // before the price editor's provider is read below.
                if (ParentViewModel.PricingsTableIsHidden)
                {
                    await ParentViewModel.RefreshPricing(true); // get the pricings
                }

                PriceRowProvider provider = null;
                if (ParentViewModel.PriceEditor != null)
                {
                    // Direct cast, so a provider of any other type throws InvalidCastException;
                    // with no price editor, every pricing group text stays null.
                    provider = (PriceRowProvider)ParentViewModel.PriceEditor.Provider;
                }
                foreach (Unit unit in ParentViewModel.SelectedUnits.OrderBy(x => x.Index, Unit.IndexComparer))
                {
                    string pricingGroupText = null;
                    if (provider != null)
                    {
                        // Find matching pricing group
                        foreach (PricingGroup pricingGroup in provider.UnitsByPricingGroup.Keys)
                        {
                            // The first group in key enumeration order holding a unit with the
                            // same Id wins. A unit found in no group keeps null text.
                            if (provider.UnitsByPricingGroup[pricingGroup].FirstOrDefault(x => x.Id == unit.Id) != null)
                            {
                                pricingGroupText = pricingGroup.Name;
                                break;
                            }
                        }
                    }

                    unitVMs.Add(new UnitViewModel(this, CommonServices, unit, pricingGroupText));
                }
            }
            Units = unitVMs;
        }
    }

    public class ColorViewModel : EntityEditorViewModelBase<Color>
    {
        public string Name => Entity.Name;
        /// <summary>
        /// Every read creates a new, fully opaque brush from the entity's red, green and blue
        /// bytes.
        /// </summary>
        public System.Windows.Media.SolidColorBrush ColorBrush => new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(Entity.Red, Entity.Green, Entity.Blue));
        public ColorViewModel(ColorLinkViewModel parent, CommonUiServices commonServices, Color entity) : base(parent, commonServices, entity)
        {
        }

        protected override Task<Color> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // Returns a completed task holding null rather than the entity.
            return Task.FromResult((Color)null);
        }
    }

    public class ColorLinkViewModel : EntityEditorViewModelBase<SelectionValueColorLink>
    {
        private System.Collections.Generic.List<ColorViewModel> _colorViewModels;
        private SelectedSelectionValue _selectedSelectionValue;
        private ColorViewModel _selectedColorViewModel;
        public string Name => Entity.ColorLink.Name;
        public System.Collections.Generic.ICollection<ColorViewModel> AvailableColors => _colorViewModels;
        public ColorViewModel SelectedColor
        {
            get { return _selectedColorViewModel; }
            // Setting null removes this link's entry and returns before OnPropertyChanged, so
            // clearing raises no change. Setting a color reuses the link's existing entry, or adds
            // a new one first, and then sets its Color.
            set
            {
                _selectedColorViewModel = value;

                var selectedSelectionValueColor = SelectedSelectionValueColor;
                if (value == null)
                {
                    SelectedSelectionValueColor = null;
                    return;
                }
                else
                {
                    if (selectedSelectionValueColor == null) // Need to create the SelectedSelectionValueColor object
                    {
                        selectedSelectionValueColor = new SelectedSelectionValueColor();
                        selectedSelectionValueColor.ColorLink = Entity.ColorLink;
                        SelectedSelectionValueColor = selectedSelectionValueColor;
                    }

                    selectedSelectionValueColor.Color = value.Entity;
                }

                OnPropertyChanged(nameof(SelectedColor));
            }
        }

        private SelectedSelectionValueColor SelectedSelectionValueColor
        {
            // The entry for this link is the first one in SelectedColors whose ColorLink is the
            // same object as Entity.ColorLink; the getter is re-evaluated on each read.
            get => _selectedSelectionValue.SelectedColors.FirstOrDefault(x => x.ColorLink == Entity.ColorLink);
            set
            {
                // Assigning null removes the current entry for this link. Assigning a value adds
                // it without looking for an existing one, which is why SelectedColor adds only
                // after the getter returned null.
                if (value == null && SelectedSelectionValueColor != null) // Remove
                {
                    _selectedSelectionValue.SelectedColors.Remove(SelectedSelectionValueColor);
                }
                else if (value != null) // Add
                {
                    _selectedSelectionValue.SelectedColors.Add(value);
                }
            }
        }

        public ColorLinkViewModel(
            SelectionTypeViewModel parent, CommonUiServices commonServices, SelectionValueColorLink entity, SelectedSelectionValue selectedSelectionValue) : base(parent, commonServices, entity)
        {
            _selectedSelectionValue = selectedSelectionValue;

            _colorViewModels = new System.Collections.Generic.List<ColorViewModel>();
            // Colors are listed by name. A view model whose color is the same object as the stored
            // choice is set through the field, so preselecting changes nothing in SelectedColors.
            foreach (Color color in Entity.Colors.OrderBy(x => x.Name))
            {
                var vm = new ColorViewModel(this, commonServices, color);
                _colorViewModels.Add(vm);
                if (SelectedSelectionValueColor != null && SelectedSelectionValueColor.Color == color)
                {
                    _selectedColorViewModel = vm;
                }
            }
            if (_selectedColorViewModel == null && _colorViewModels.Count > 0)
            {
                // With no stored choice, the first color by name is chosen through the
                // SelectedColor setter. For a link offering Blue and Red, construction adds a new
                // entry with Blue to the selected value.
                SelectedColor = _colorViewModels[0];
            }
        }
    }
}
