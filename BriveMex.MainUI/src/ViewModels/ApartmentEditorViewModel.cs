/*
 * Edits one apartment's stair, identifier, floor and initial delivery date inside a project's
 * apartment view. ViewModelFromEntity loads the apartment with this Id into the properties.
 * EntityFromViewModel writes them back onto the apartment queried from the context it is given,
 * and records whether a field that affects the listed name or floor changed. AfterSaveChanges
 * reads that flag to decide whether the parent view is refreshed. A delimiter instance never loads
 * or writes an apartment.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModel.Interfaces;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    public class ApartmentEditorViewModel : EntityEditorViewModelBase<Apartment, ProjectApartmentsMainViewModel>, IPropertiesPanelViewModel
    {
        private int _floor;
        private string _identifier;
        private string _stair;
        private DateTime? _deliveryDate;
        private bool _showByFloor;
        /// <summary>
        /// Set by EntityFromViewModel when floor, stair or identifier differ from the stored
        /// apartment, and read by AfterSaveChanges; a change to the delivery date alone leaves it
        /// false.
        /// </summary>
        private bool _refreshNeeded;

        public string Name
        {
            get
            {
                // Example: with ShowByFloor on, Stair "B" and Identifier "12" give "B-12", while a
                // blank or whitespace Stair gives "12"; with ShowByFloor off the stair is never
                // shown.
                if (ShowByFloor)
                {
                    if (string.IsNullOrWhiteSpace(Stair))
                        return Identifier.ToString();
                    else
                        return string.Format("{0}-{1}", Stair, Identifier);
                }
                else
                    return string.Format("{0}", Identifier);
                
            }
        }

        public string Stair
        {
            get { return _stair; }
            set
            {
                // Name is built from Stair, so its change is raised too; Floor's setter has no
                // such call because Name does not use Floor.
                _stair = value; OnPropertyChanged("Stair");
                OnPropertyChanged("Name");
            }
        }

        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; OnPropertyChanged("Identifier");
                OnPropertyChanged("Name");
            }
        }

        public int Floor
        {
            get { return _floor; }
            set { _floor = value; OnPropertyChanged("Floor"); }
        }

        public DateTime? InitialDeliveryDate
        {
            get { return _deliveryDate; }
            set { _deliveryDate = value; OnPropertyChanged("InitialDeliveryDate"); }
        }


        public ApartmentEditorViewModel(CommonUiServices commonServices, ProjectApartmentsMainViewModel parent, int apartmentId) : base(parent, commonServices, apartmentId)
        {
            // These strings must match the names passed to OnPropertyChanged in the setters, such
            // as "InitialDeliveryDate", not the backing field names.
            AutoSaveProperties.Add("Stair");
            AutoSaveProperties.Add("Identifier");
            AutoSaveProperties.Add("Floor");
            AutoSaveProperties.Add("InitialDeliveryDate");
#pragma warning disable CS0618 // IsAutoSaveEnabled is supported and must be used
            IsAutoSaveEnabled = true;
#pragma warning restore CS0618
        }

        public string PropertiesPanelHeader
        {
            get
            {
                return LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.ApartmentEditorHeader",
                       "Text", "Asunnon tiedot");
            }
        }

        public bool IsDelimiter { get; set; }

        public bool ShowByFloor
        {
            get { return _showByFloor; }
            set { _showByFloor = value; OnPropertyChanged("ShowByFloor"); }
        }


        protected override Apartment EntityFromViewModel(IDataContext context)
        {
            if (IsDelimiter)
            {
                // A delimiter has no apartment of its own; the current entity is returned unchanged.
                return Entity;
            }
            // The apartment is read again from the context passed in rather than reusing Entity;
            // the result is null when no apartment has this Id, and then nothing is copied.
            var apartment = context.GetQuery<Apartment>().Where(o => o.Id == Id).FirstOrDefault();
            if (apartment != null)
            {
                // This comparison must run before the assignments below, because afterwards the
                // values would always match and the parent would not refresh after a floor, stair
                // or identifier edit.
                _refreshNeeded = apartment.Floor != Floor || apartment.Stair != Stair || apartment.Identifier != Identifier;
                apartment.Stair = Stair;
                apartment.Floor = Floor;
                apartment.Identifier = Identifier;
                apartment.InitialDeliveryDate = InitialDeliveryDate;
            }
            return apartment;
        }

        protected override Task<Apartment> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            if (IsDelimiter)
            {
                // If the viewmodel is a delimiter, skip loading entity
                return Task.FromResult<Apartment>(null);
            }
            var apartment = context.GetQuery<Apartment>().Where(o => o.Id == Id).FirstOrDefault();
            if (apartment != null)
            {
                // These go through the setters, so each one raises its change notification and
                // Stair and Identifier also raise Name.
                Stair = apartment.Stair;
                Identifier = apartment.Identifier;
                Floor = apartment.Floor;
                InitialDeliveryDate = apartment.InitialDeliveryDate;
            }
            return Task.FromResult<Apartment>(apartment);
        }

        protected override async Task AfterSaveChanges()
        {
            // The parent is refreshed only when the last EntityFromViewModel call saw a floor,
            // stair or identifier change.
            if (_refreshNeeded)
            {
                await base.ParentViewModel.Refresh(true,false,null,false, true);
            }
        }
    }
}
