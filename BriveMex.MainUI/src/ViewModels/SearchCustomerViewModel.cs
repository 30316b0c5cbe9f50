/*
 * Backs a customer search dialog. A refresh loads up to 50 customers, and a search builds a query
 * from whichever text filters are switched on. Both split customers by the UserCompanies flag.
 * Each matching customer becomes a CustomerViewModel built from its id and refreshed on its own,
 * and the resulting list replaces Items. Choosing or cancelling is passed to the host only through
 * the two callback properties, so the host must set them to hear about either outcome.
 */
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using Microsoft.EntityFrameworkCore;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class SearchCustomerViewModel : ObjectManagerViewModel<CustomerViewModel, IViewModelBaseExtension>, IUserActions<CustomerViewModel>
    {
        /// <summary>
        /// Receives the selected row; the Select command is enabled only while a row is selected.
        /// </summary>
        public delegate void CustomerSelected(CustomerViewModel customerVm);

        public CustomerSelected CustomerSelectedCallback { get; set; }
        public Action OperationCancelledCallback { get; set; }

        public DelegateCommand SearchCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand SelectCustomerCommand { get; private set; }

        /// <summary>
        /// Only this class or a subclass can set this, and it defaults to false, so by default only
        /// customers that are not user companies are listed.
        /// </summary>
        public bool UserCompanies { get; protected set; }

        private string _nameFilter;
        private string _indexFilter;
        private string _streetFilter;
        private string _postOfficeFilter;
        private string _cityFilter;
        private string _countryFilter;
        /// <summary>
        /// Each Use flag gates its matching text filter: a filter whose flag is off is ignored by
        /// SearchCustomers even if text has been entered.
        /// </summary>
        private bool _useNameFilter;
        private bool _useStreetFilter;
        private bool _useIndexFilter;
        private bool _usePostOfficeFilter;
        private bool _useCityFilter;
        private bool _useCountryFilter;

        public bool UseNameFilter
        {
            get => _useNameFilter;
            set { _useNameFilter = value; OnPropertyChanged(nameof(UseNameFilter)); }
        }

        public string NameFilter
        {
            get => _nameFilter;
            set { _nameFilter = value; OnPropertyChanged(nameof(NameFilter)); }
        }

        public string IndexFilter
        {
            get => _indexFilter;
            set { _indexFilter = value; OnPropertyChanged(nameof(IndexFilter)); }
        }

        public string StreetFilter
        {
            get => _streetFilter;
            set { _streetFilter = value; OnPropertyChanged(nameof(StreetFilter)); }
        }

        public string PostOfficeFilter
        {
            get => _postOfficeFilter;
            set { _postOfficeFilter = value; OnPropertyChanged(nameof(PostOfficeFilter)); }
        }

        public string CityFilter
        {
            get => _cityFilter;
            set { _cityFilter = value; OnPropertyChanged(nameof(CityFilter)); }
        }

        public string CountryFilter
        {
            get => _countryFilter;
            set { _countryFilter = value; OnPropertyChanged(nameof(CountryFilter)); }
        }

        public bool UseStreetFilter
        {
            get => _useStreetFilter;
            set { _useStreetFilter = value; OnPropertyChanged(nameof(UseStreetFilter)); }
        }

        public bool UseIndexFilter
        {
            get => _useIndexFilter;
            set { _useIndexFilter = value; OnPropertyChanged(nameof(UseIndexFilter)); }
        }

        public bool UsePostOfficeFilter
        {
            get => _usePostOfficeFilter;
            set { _usePostOfficeFilter = value; OnPropertyChanged(nameof(UsePostOfficeFilter)); }
        }

        public bool UseCityFilter
        {
            get => _useCityFilter;
            set { _useCityFilter = value; OnPropertyChanged(nameof(UseCityFilter)); }
        }

        public bool UseCountryFilter
        {
            get => _useCountryFilter;
            set { _useCountryFilter = value; OnPropertyChanged(nameof(UseCountryFilter)); }
        }


        public SearchCustomerViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices)
            : base(parent, commonServices, true)
        {
            // The commands must exist before the next line, or null entries would be added to
            // Commands and bound to the Select action.
            InitializeCommands();
            Commands.AddRange(new DelegateCommand[] { SearchCommand, CancelCommand, SelectCustomerCommand });
            UserActionTab = new UserActionTab(GetTranslation.Customers, new UserActionGroup(GetTranslation.Customers, new UserAction(GetTranslation.Select, Icons.Ok, SelectCustomerCommand)));

            IsAutoInvalidateEnabled = true;
        }

        /// <summary>
        /// Unlike SearchCustomers, no text filters are applied here, and the result is capped at 50
        /// customers.
        /// </summary>
        protected override async Task OnRefresh(bool minorRefresh)
        {
            List<CustomerViewModel> results;
            using (var context = _dataContextFactory.GetContext(false, false))
            {
                var query = context.GetQuery<Customer>();

                if (UserCompanies)
                {
                    query = query.Where(x => x.IsUserCompany);
                }
                else
                {
                    query = query.Where(x => !x.IsUserCompany);
                }

                query = query.Include(x => x.Units).Take(50);
                results = new List<CustomerViewModel>();
                // Each lambda runs up to its first await before the next starts, so view models
                // are added to results in query order. The refreshes then overlap, and WhenAll
                // waits for all of them before Items is replaced.
                await Task.WhenAll(query.AsEnumerable().Select(async customer =>
                {
                    // Only the id is passed, and the view model loads its own data in Refresh, so
                    // the queried entity just supplies ids.
                    var vm = new CustomerViewModel(null, CommonServices, customer.Id);
                    results.Add(vm);
                    await vm.Refresh(false, false, null, false, true);
                }));

                // Items is replaced with a new collection rather than changed in place.
                Items = new ObservableCollectionEx<CustomerViewModel>(results);
            }
        }

        #region User Actions

        private void InitializeCommands()
        {
            SearchCommand = new DelegateCommand(Search_Executed, Search_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);
            SelectCustomerCommand = new DelegateCommand(SelectCustomer_Executed, SelectCustomer_CanExecute);
        }

        private void Search_Executed(object parameter)
        {
            // The search runs on the thread pool, and its finished collection replaces Items when
            // the task completes.
            Task.Run(() => SearchCustomers())
                .ContinueWith(o => Items = o.Result);
        }

        public bool Search_CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Each enabled filter adds another Where, so the filters combine with AND. For example,
        /// with the name filter on as "Ab" and the city filter on as "Lon", only customers whose
        /// name contains "Ab" and whose city contains "Lon" match. No 50-row cap applies here.
        /// </summary>
        public async Task<ObservableCollectionEx<CustomerViewModel>> SearchCustomers()
        {
            IsBusy = true;

            var results = new ObservableCollectionEx<CustomerViewModel>();

            IQueryable<Customer> query = _dataContextFactory.GetContext(false, false).GetQuery<Customer>().Include(x => x.Units);

            if (UseNameFilter)
            {
                query = query.Where(o => o.Name.Contains(NameFilter));
            }

            if (UseStreetFilter)
            {
                query = query.Where(o => o.Address.Street.Contains(StreetFilter));
            }

            if (UseIndexFilter)
            {
                query = query.Where(o => o.Address.Index.Contains(IndexFilter));
            }

            if (UsePostOfficeFilter)
            {
                query = query.Where(o => o.Address.PostOffice.Contains(PostOfficeFilter));
            }

            if (UseCityFilter)
            {
                query = query.Where(o => o.Address.City.Contains(CityFilter));
            }

            if (UseCountryFilter)
            {
                query = query.Where(o => o.Address.Country.Contains(CountryFilter));
            }

            // Keeps the same user-company split as OnRefresh, so a search never crosses between
            // the two groups.
            if (UserCompanies)
            {
                query = query.Where(x => x.IsUserCompany);
            }
            else
            {
                query = query.Where(x => !x.IsUserCompany);
            }

            // Enumerating the query runs it. Each customer's view model is refreshed and awaited
            // one at a time, so results keep query order but take longer than the overlapped
            // refresh in OnRefresh.
            foreach (var customer in query)
            {
                CustomerViewModel customerVM = new CustomerViewModel(null, CommonServices, customer.Id);
                await customerVM.Refresh(false, false, null, false, true);
                results.Add(customerVM);
            }

            // IsBusy stays true for the whole query and every per-customer refresh.
            IsBusy = false;

            return results;
        }

        private void SelectCustomer_Executed(object parameter)
        {
            // Does nothing if the host has not set a callback; the view model never closes or
            // clears the selection itself.
            CustomerSelectedCallback?.Invoke(SelectedItem);
        }

        public bool SelectCustomer_CanExecute(object parameter)
        {
            return SelectedItem != null;
        }

        private void Cancel_Executed(object parameter)
        {
            // Cancelling only informs the host; the filters and Items are left as they are.
            OperationCancelledCallback?.Invoke();
        }

        public bool Cancel_CanExecute(object parameter)
        {
            return true;
        }

        #endregion
    }
}
