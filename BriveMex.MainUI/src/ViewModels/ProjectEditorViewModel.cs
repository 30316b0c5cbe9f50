/*
 * Edits a project's number, name, type, state, address and custom field values in the properties
 * panel. ViewModelFromEntity loads the project with this Id, picks the matching ProjectState,
 * copies the address into a nested AddressViewModel and builds a custom field container.
 * EntityFromViewModel writes the values back onto the project queried from the save context.
 * Address edits reach auto-save indirectly: the nested view model's PropertyChanged is forwarded
 * as a change of the registered "AddressViewModel" property.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using Tomers.WPF.Localization;
using System.Resources;

namespace BriveMex.MainUI.ViewModels
{
    public class ProjectEditorViewModel : EntityEditorViewModelBase<Project>, IPropertiesPanelViewModel
    {
        private string _name;
        private string _propertiesPanelHeader;
        private long? _number;
        private bool _isFreshTarget;
        private bool _isReDevelopTarget;
        /// <summary>
        /// Holds the project's state. It has no public setter, so loading is the only thing that
        /// changes it, and saving writes back its Id.
        /// </summary>
        private ProjectState _state;
        private AddressViewModel _addressViewModel;
        private CustomFieldValueContainerViewModel _customFieldContainer;

        public string PropertiesPanelHeader
        {
            get { return _propertiesPanelHeader; }
            set 
            {
                // PropertyChanged is raised only when the text actually differs.
                if (_propertiesPanelHeader != value)
                {
                    _propertiesPanelHeader = value;
                    OnPropertyChanged(nameof(PropertiesPanelHeader));
                }
            }            
        }

        public long? Number
        {
            get { return _number; }
            set { _number = value; OnPropertyChanged("Number"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public bool IsFreshTarget
        {
            get { return _isFreshTarget; }
            set { _isFreshTarget = value; OnPropertyChanged("IsFreshTarget"); }
        }

        public bool IsReDevelopTarget
        {
            get { return _isReDevelopTarget; }
            set { _isReDevelopTarget = value; OnPropertyChanged("IsReDevelopTarget"); }
        }

        // Use as backing field, this is ViewModel State
        private ProjectState State
        {
            get { return _state; }
            set { _state = value; OnPropertyChanged("State"); OnPropertyChanged("StateName");}
        }

        public string StateName
        {
            get { return _state?.Name; }
        }

        public AddressViewModel AddressViewModel
        {
            get 
            {
                // If nothing has been assigned, an instance is created on first read through the
                // setter, so the forwarding subscription is made as well.
                if(_addressViewModel == null)
                {
                    AddressViewModel = new AddressViewModel(this, CommonServices);
                }
                return _addressViewModel; 
            }
            set
            {
                _addressViewModel = value;
                OnPropertyChanged("AddressViewModel");
                // Each assigned instance gets the forwarding handler, so a field edit inside the
                // address shows up as an AddressViewModel change.
                if (value != null)
                    value.PropertyChanged += AddressViewModel_PropertyChanged;
            }
        }

        public CustomFieldValueContainerViewModel CustomFieldContainer
        {
            get { return _customFieldContainer; }
            set 
            { 
                _customFieldContainer = value;
                OnPropertyChanged("CustomFieldContainer");
                OnPropertyChanged("CustomFieldsVisible");
            }
        }

        public bool CustomFieldsVisible
        {
            // This is true only when a container is loaded and holds at least one field, so it is
            // false before the first load.
            get { return _customFieldContainer != null && _customFieldContainer.CustomFields.Count > 0; }
        }

        public ProjectEditorViewModel(CommonUiServices commonServices, int projectId) : base(null, commonServices, projectId)
        {
            // The third argument is the default text the dictionary lookup is given for this key.
            PropertiesPanelHeader = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Header.ProjectProperties",
                                    "Header", "Projektin tiedot");

            AutoSaveProperties.Add("Number");
            AutoSaveProperties.Add("Name");
            AutoSaveProperties.Add("IsFreshTarget");
            AutoSaveProperties.Add("IsReDevelopTarget");
            AutoSaveProperties.Add("AddressViewModel");

            AddressViewModel = new AddressViewModel(this, commonServices);
#pragma warning disable CS0618 // IsAutoSaveEnabled is supported and must be used
            IsAutoSaveEnabled = true;
#pragma warning restore CS0618
        }

        protected override Project EntityFromViewModel(IDataContext context)
        {
            var currentEntity = context.GetQuery<Project>().Where(o => o.Id == Id).FirstOrDefault();
            if (currentEntity != null)
            {
                currentEntity.Name = Name;
                // A cleared Number is stored as 0.
                currentEntity.Number = Number ?? 0;
                // Only IsFreshTarget decides the type: true gives Fresh and false gives
                // Redevelopment. IsReDevelopTarget is not read here.
                currentEntity.Type = IsFreshTarget ? ProjectType.Fresh : ProjectType.Redevelopment;
                currentEntity.ProjectStateId = State.Id;
                // Copy the address values to the entity before saving
                AddressViewModel.CopyToEntity(currentEntity.Address);
            }
            return currentEntity;
        }

        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            var entity = context.GetQuery<Project>().Where(o => o.Id == Id).FirstOrDefault();
            if (entity != null)
            {
                Name = entity.Name;
                Number = entity.Number;
                // Both flags come from the same Type value, so after loading at most one of them
                // is true.
                IsFreshTarget = entity.Type == ProjectType.Fresh;
                IsReDevelopTarget = entity.Type == ProjectType.Redevelopment;
                AddressViewModel.CopyFromEntity(entity.Address);

                // States are ordered by Index, so if several share the project's state name, the
                // one with the lowest Index is taken.
                var finalProjectStates = context.GetQuery<ProjectState>().OrderBy(o => o.Index).ToList();
                // This writes the backing field directly, so neither State nor StateName raises
                // PropertyChanged here.
                _state = finalProjectStates.Where(o => o.Name == entity.State.Name).FirstOrDefault();
                // A new container is built on each load, and its setter also raises
                // CustomFieldsVisible.
                CustomFieldContainer = new CustomFieldValueContainerViewModel(this, CommonServices, entity.GetCustomFields(context));
            }
            return Task.FromResult<Project>(entity);
        }

        /// <summary>
        /// Re-raises any address change under the name registered in AutoSaveProperties.
        /// </summary>
        private void AddressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("AddressViewModel");
        }
    }
}
