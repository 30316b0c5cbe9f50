/*
 * Presents one project in the main area as two switchable views: a general view backed by an
 * editor and a general-info child view model, and an apartments view backed by an apartments child
 * view model. The two selection flags decide which children are refreshed when the view switches
 * or the entity reloads. They also decide which child supplies the property panels and ribbon
 * tabs. Name and PropertyViewModels changes raised by the children are relayed upward so bindings
 * on this object update.
 */
namespace BriveMex.MainUI.ViewModels
{
    using System.Linq;
    using System.Threading.Tasks;
    using Common.DataModel.Interfaces;
    using BriveMex.DataModel.Entities;
    using BriveMex.MainUI.Helpers;
    using BriveMex.MainUI.Models;
    using Common.UI;
    using Common.UITelerik.Classes;
    using Common.UITelerik.Interfaces;
    using System.Windows;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Telerik.Windows.Controls;
    using System;

    public class ProjectMainViewModel : EntityEditorViewModelBase<Project, MainViewModel>, IMainAreaViewModel
    {
        private bool _isApartmentsViewSelected;
        private bool _isGeneralViewSelected;
        private TreeViewItem _treeViewItem;
        private ProjectEditorViewModel _projectEditorViewModel;
        private ProjectGeneralInfoViewModel _projectGeneralInfoViewModel;
        private ProjectApartmentsMainViewModel _projectApartmentsMainViewModel;
        private long _number;
        private ProjectState _state;
        private RadTabItem _selectedTab;

        public RadTabItem SelectedTab
        {
            get => _selectedTab;
            // PropertyViewModels is re-raised on every assignment, but RibbonTabs only when an
            // existing tab is replaced by one with a different Name, so the first assignment from
            // null raises no ribbon change.
            set
            {
                var oldTab = _selectedTab;
                _selectedTab = value;
                OnPropertyChanged(nameof(PropertyViewModels));
                if (oldTab != null && value != null && oldTab.Name != value.Name)
                {
                    OnPropertyChanged(nameof(RibbonTabs));
                }
            }
        }

        public bool IsGeneralViewSelected
        {
            get => _isGeneralViewSelected;
            set
            {
                _isGeneralViewSelected = value;
                OnPropertyChanged(nameof(IsGeneralViewSelected));
                // Switching to the general view reloads both of its children; in the constructor
                // this runs before they exist, so the null-conditional calls skip them.
                if (value)
                {
                    this.ProjectGeneralInfoViewModel?.Refresh(false, false, null, false, true);
                    this.ProjectEditorViewModel?.Refresh(false, false, null, false, true);
                }
            }
        }

        private bool _isApartmentsTabVisible;

        public bool IsApartmentsTabVisible
        {
            get => _isApartmentsTabVisible;
            set
            {
                _isApartmentsTabVisible = value;
                OnPropertyChanged(nameof(IsApartmentsTabVisible));
            }
        }

        public bool IsApartmentsViewSelected
        {
            get => _isApartmentsViewSelected;
            set
            {
                _isApartmentsViewSelected = value;
                OnPropertyChanged(nameof(IsApartmentsViewSelected));
                if (value)
                {
                    this.ProjectApartmentsMainViewModel?.Refresh(false, false, null, false, true);
                }
            }
        }

        public long Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        public ProjectState State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
                OnPropertyChanged(nameof(StateName));
            }
        }

        public string StateName
        {
            get => _state?.Name;
            // Renames the current state object itself rather than picking another state, so State
            // must already be set.
            set
            {
                _state.Name = value;
                OnPropertyChanged(nameof(StateName));
            }
        }

        public ProjectEditorViewModel ProjectEditorViewModel
        {
            get => _projectEditorViewModel;
            set
            {
                _projectEditorViewModel = value;
                OnPropertyChanged(nameof(ProjectEditorViewModel));
                // The subscription relays the editor's Name changes through
                // EditorViewModel_PropertyChanged; a null value throws here.
                value.PropertyChanged += EditorViewModel_PropertyChanged;
            }
        }

        public ProjectGeneralInfoViewModel ProjectGeneralInfoViewModel
        {
            get => _projectGeneralInfoViewModel;
            set
            {
                _projectGeneralInfoViewModel = value;
                OnPropertyChanged(nameof(ProjectGeneralInfoViewModel));
            }
        }

        public ProjectApartmentsMainViewModel ProjectApartmentsMainViewModel
        {
            get => _projectApartmentsMainViewModel;
            set
            {
                _projectApartmentsMainViewModel = value;
                // Subscribed so the apartments child can make this object re-announce its property
                // panels.
                value.PropertyChanged += ApartmentsMainViewModel_PropertyChanged;
                OnPropertyChanged(nameof(ProjectApartmentsMainViewModel));
            }
        }

        public string Name => this.ProjectEditorViewModel?.Name;

        public IEnumerable<IViewModelBaseExtension> PropertyViewModels
        {
            get
            {
                // The iterator is re-evaluated on each enumeration, so it follows the current
                // flag: the editor alone for the general view, otherwise whatever the apartments
                // child lists, including when neither flag is set.
                if (IsGeneralViewSelected)
                {
                    yield return this.ProjectEditorViewModel;
                }
                else
                {
                    foreach (var i in this.ProjectApartmentsMainViewModel.PropertyViewModels)
                    {
                        yield return i;
                    }
                }
            }
            set
            {
                // The assigned value is ignored; assigning only makes bindings re-enumerate.
                OnPropertyChanged(nameof(PropertyViewModels));
            }
        }

        public IEnumerable<RadRibbonTab> RibbonTabs
        {
            get
            {
                // Yields nothing unless the apartments view is selected.
                if (IsApartmentsViewSelected)
                {
                    foreach (var i in this.ProjectApartmentsMainViewModel.RibbonTabs)
                    {
                        yield return i;
                    }
                }
            }
        }

        public int ProjectId => this.ParentViewModel.ProjectId;

        public ProjectMainViewModel(MainViewModel parent, CommonUiServices services, int projectId, TreeViewItem treeViewItem) : base(parent, services, projectId)
        {
            _treeViewItem = treeViewItem;
            // A missing tree item is replaced by one built from null, so the field is never null.
            if (_treeViewItem == null)
            {
                _treeViewItem = new TreeViewItem(null);
            }
            // The flag is set before the children exist, so its setter's refreshes do nothing
            // here.
            this.IsGeneralViewSelected = true;
            this.ProjectEditorViewModel = new ProjectEditorViewModel(CommonServices, this.Id);
            this.ProjectGeneralInfoViewModel = new ProjectGeneralInfoViewModel(this, CommonServices, this.Id);
            this.ProjectApartmentsMainViewModel = new ProjectApartmentsMainViewModel(this, CommonServices);

            // The apartments tab is shown only when the license enables the ProjectVersion
            // feature.
            IsApartmentsTabVisible = CommonServices.LicenseService.IsFeatureEnabled(Features.ProjectVersion);

            this.IsAutoInvalidateEnabled = true;
        }

        private void ApartmentsMainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This class and the apartments child both name the property PropertyViewModels, so
            // the same nameof matches the child's event.
            if (e.PropertyName == nameof(PropertyViewModels))
            {
                OnPropertyChanged(nameof(PropertyViewModels));
            }
        }

        private void EditorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Name))
            {
                OnPropertyChanged(nameof(Name));
            }
        }

        protected override Task<Project> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // If no project has this Id, Number and State keep their previous values, the children
            // are still refreshed and the task yields null.
            var entity = context.GetQuery<Project>().Where(o => o.Id == Id).FirstOrDefault();
            if (entity != null)
            {
                Number = entity.Number;
                var states = context.GetQuery<ProjectState>().OrderBy(o => o.Index).ToList();
                // The state is matched by Name, taking the first match in Index order, so State
                // becomes null when no state carries the project's state name.
                State = states.Where(o => o.Name == entity.State.Name).FirstOrDefault();
            }

            if (IsGeneralViewSelected)
            {
                this.ProjectGeneralInfoViewModel?.Refresh(false, false, null, false, true);
                this.ProjectEditorViewModel?.Refresh(false, false, null, false, true);
            } else if (IsApartmentsViewSelected)
            {
                this.ProjectApartmentsMainViewModel?.Refresh(false, false, null, false, true);
            }
            // Raised on every load because the ribbon content depends on which view is selected.
            OnPropertyChanged(nameof(RibbonTabs));

            // The work is synchronous; the completed task only wraps the entity.
            return Task.FromResult(entity);
        }
    }
}
