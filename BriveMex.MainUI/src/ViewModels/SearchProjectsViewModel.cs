/*
 * Backs a project search screen in which each filter is a Use flag paired with a value, and only
 * flagged filters take part in the query. OnRefresh loads the ordered project states and the
 * custom field definitions that feed CustomColumns. SearchProjectsCommand runs SearchProjects on a
 * worker thread. That method builds one EF Core query over Project, turns each match into a
 * refreshed ProjectEditorViewModel and hands the collection to SearchResults. OpenProjectCommand
 * passes the selected result's Id to ProjectOpenedCallback, and Group and Image describe the view
 * for ISettingsView.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using Common.Utils.Misc;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Tomers.WPF.Localization;

namespace BriveMex.MainUI.ViewModels
{
    public class SearchProjectsViewModel : CustomViewModelBaseExtension, ISettingsView
    {
        private bool _useNumberFilter;
        private bool _useNameFilter;
        private int? _numberFilterStart;
        private int? _numberFilterEnd;
        private string _nameFilter;
        private string _streetFilter;
        private bool _useIndexFilter;
        private string _indexFilter;
        private bool _usePostOfficeFilter;
        private string _postOfficeFilter;
        private bool _useCityFilter;
        private string _cityFilter;
        private bool _useCountryFilter;
        private string _countryFilter;
        private bool _useStreetFilter;
        private bool _useStateFilter;
        /// <summary>
        /// Both the flag and its value start true, so a search made without touching this filter
        /// returns only active projects.
        /// </summary>
        private bool _useIsActiveFilter = true;
        private bool _isActiveFilter = true;
        /// <summary>
        /// After a refresh this holds the state with the lowest Index, or null when no states
        /// exist.
        /// </summary>
        private ProjectState _stateFilter;
        private List<ProjectState> _states;
        private ObservableCollectionEx<ProjectEditorViewModel> _searchResults;
        private ProjectEditorViewModel _selectedItem;
        private CustomFieldContainer _customFields;

        public DelegateCommand SearchProjectsCommand { get; private set; }
        public DelegateCommand OpenProjectCommand { get; private set; }

        /// <summary>
        /// Set by the owner of this view model; it receives the Id of the project to open.
        /// </summary>
        public Func<int, Task> ProjectOpenedCallback { get; set; }

        public bool UseNumberFilter { get => _useNumberFilter; set { _useNumberFilter = value; OnPropertyChanged("UseNumberFilter"); } }
        public bool UseNameFilter { get => _useNameFilter; set { _useNameFilter = value; OnPropertyChanged("UseNameFilter"); } }
        public int? NumberFilterStart { get => _numberFilterStart; set { _numberFilterStart = value; OnPropertyChanged("NumberFilterStart"); } }
        public int? NumberFilterEnd { get => _numberFilterEnd; set { _numberFilterEnd = value; OnPropertyChanged("NumberFilterEnd"); } }
        public string NameFilter { get => _nameFilter; set { _nameFilter = value; OnPropertyChanged("NameFilter"); } }

        public bool UseStateFilter { get => _useStateFilter; set { _useStateFilter = value; OnPropertyChanged("UseStateFilter"); } }
        public List<ProjectState> States { get => _states; set { _states = value; OnPropertyChanged("States"); } }
        public ProjectState StateFilter { get => _stateFilter; set { _stateFilter = value; OnPropertyChanged("StateFilter"); } }

        public bool UseStreetFilter { get => _useStreetFilter; set { _useStreetFilter = value; OnPropertyChanged("UseStreetFilter"); } }
        public string StreetFilter { get => _streetFilter; set { _streetFilter = value; OnPropertyChanged("StreetFilter"); } }
        public bool UseIndexFilter { get => _useIndexFilter; set { _useIndexFilter = value; OnPropertyChanged("UseIndexFilter"); } }
        public string IndexFilter { get => _indexFilter; set { _indexFilter = value; OnPropertyChanged("IndexFilter"); } }
        public bool UsePostOfficeFilter { get => _usePostOfficeFilter; set { _usePostOfficeFilter = value; OnPropertyChanged("UsePostOfficeFilter"); } }
        public string PostOfficeFilter { get => _postOfficeFilter; set { _postOfficeFilter = value; OnPropertyChanged("PostOfficeFilter"); } }
        public bool UseCityFilter { get => _useCityFilter; set { _useCityFilter = value; OnPropertyChanged("UseCityFilter"); } }
        public string CityFilter { get => _cityFilter; set { _cityFilter = value; OnPropertyChanged("CityFilter"); } }
        public bool UseCountryFilter { get => _useCountryFilter; set { _useCountryFilter = value; OnPropertyChanged("UseCountryFilter"); } }
        public string CountryFilter { get => _countryFilter; set { _countryFilter = value; OnPropertyChanged("CountryFilter"); } }
        public bool UseIsActiveFilter { get => _useIsActiveFilter; set { _useIsActiveFilter = value; OnPropertyChanged("UseIsActiveFilter"); } }
        public bool IsActiveFilter { get => _isActiveFilter; set { _isActiveFilter = value; OnPropertyChanged("IsActiveFilter"); } }

        public ObservableCollectionEx<ProjectEditorViewModel> SearchResults { get => _searchResults; set { _searchResults = value; OnPropertyChanged("SearchResults"); } }
        public ProjectEditorViewModel SelectedItem { get => _selectedItem; set { _selectedItem = value; OnPropertyChanged("SelectedItem"); } }

        /// <summary>
        /// Recomputed from _customFields on every read, which is why OnRefresh raises a change for
        /// it after replacing the container.
        /// </summary>
        public List<RadGridViewCustomColumn> CustomColumns => CustomFieldValueContainerViewModel.GetCustomColumns(_customFields);

        public string Group { get; } = (string)GetTranslation.General;
        public Uri Image { get; } = Icons.Search;

        public SearchProjectsViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
            _text = LanguageDictionary.Current.Translate<string>("Loc.BriveMex.Common.Text.Search", "Text", "Haku");
            SearchProjectsCommand = new DelegateCommand(SearchProjectsCommand_Executed, CanExecuteSearchProjects);
            OpenProjectCommand = new DelegateCommand(OpenProjectCommand_Executed, CanExecuteOpenProject);
            // The refresh is started without waiting, so the constructor returns before States and
            // the custom fields are loaded, and States stays null until OnRefresh has run.
            Task.Run(async () => await Refresh());
        }

        /// <summary>
        /// Runs synchronously, ignores minorRefresh and returns an already completed task.
        /// </summary>
        protected override Task OnRefresh(bool minorRefresh)
        {
            using (IDataContext dataContext = _dataContextFactory.GetContext())
            {
                // ToList materialises the states before the using block disposes the context.
                States = dataContext.GetQuery<ProjectState>().OrderBy(o => o.Index).ToList();
                StateFilter = States.FirstOrDefault();

                _customFields = new CustomFieldContainer(typeof(Project), dataContext);
                OnPropertyChanged("CustomColumns");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Task.Run unwraps the Task returned by SearchProjects, so in the continuation o.Result is
        /// the finished collection and it replaces SearchResults as a whole.
        /// </summary>
        private async void SearchProjectsCommand_Executed(object parameter)
        {
            await Task.Run(() =>
            {
                return SearchProjects();
            }).ContinueWith(o => SearchResults = o.Result);
        }

        /// <summary>
        /// Searching is always allowed, even when no filter is enabled; with the default filters
        /// that returns every active project.
        /// </summary>
        public bool CanExecuteSearchProjects(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Each enabled filter adds a Where to the previous query, so the conditions combine with
        /// AND.
        /// </summary>
        public async Task<ObservableCollectionEx<ProjectEditorViewModel>> SearchProjects()
        {
            ObservableCollectionEx<ProjectEditorViewModel> results = new ObservableCollectionEx<ProjectEditorViewModel>();
            IsBusy = true;
            try
            {
                // Include loads each project's State with the project itself.
                IQueryable<Project> queryResults = _dataContextFactory.GetContext().GetQuery<Project>().Include(o => o.State);
                if (UseNameFilter)
                {
                    // The lambdas capture the filter properties, so their current values are read
                    // when the query runs in the foreach below, not when Where is called.
                    queryResults = queryResults.Where(o => o.Name.Contains(NameFilter));
                }
                if (UseNumberFilter)
                {
                    // A null bound leaves that side open: a start of 100 with a null end keeps
                    // projects numbered 100 or more, and two null bounds add no condition even
                    // with UseNumberFilter on.
                    if (NumberFilterStart != null)
                        queryResults = queryResults.Where(o => o.Number >= NumberFilterStart);
                    if (NumberFilterEnd != null)
                        queryResults = queryResults.Where(o => o.Number <= NumberFilterEnd);
                }
                if (UseStateFilter) queryResults = queryResults.Where(o => o.State.Id == StateFilter.Id);
                if (UseStreetFilter) queryResults = queryResults.Where(o => o.Address.Street.Contains(StreetFilter));
                if (UseIndexFilter) queryResults = queryResults.Where(o => o.Address.Index.Contains(IndexFilter));
                if (UsePostOfficeFilter) queryResults = queryResults.Where(o => o.Address.PostOffice.Contains(PostOfficeFilter));
                if (UseCityFilter) queryResults = queryResults.Where(o => o.Address.City.Contains(CityFilter));
                if (UseCountryFilter) queryResults = queryResults.Where(o => o.Address.Country.Contains(CountryFilter));
                // The flag enables the filter and the value picks the side: UseIsActiveFilter true
                // with IsActiveFilter false returns only inactive projects.
                if (UseIsActiveFilter) queryResults = queryResults.Where(o => o.IsActive == IsActiveFilter);

                // The query executes here, with no ordering applied. Each match is reloaded by Id
                // into its own editor view model, and the refreshes are awaited one after another,
                // so n matches cost n sequential refreshes.
                foreach (Project project in queryResults)
                {
                    ProjectEditorViewModel peVM = new ProjectEditorViewModel(CommonServices, project.Id);
                    await peVM.Refresh();
                    results.Add(peVM);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // IsBusy is cleared whether the loop finishes or throws.
                IsBusy = false;
            }

            return results;
        }

        private async void OpenProjectCommand_Executed(object parameter)
        {
            // SelectedItem is the ProjectEditorViewModel picked in the results, and its Id is what
            // the callback receives.
            await ProjectOpenedCallback?.Invoke(SelectedItem.Id);
        }

        public bool CanExecuteOpenProject(object parameter)
        {
            // Opening is enabled only while a result row is selected.
            return SelectedItem != null;
        }
    }
}
