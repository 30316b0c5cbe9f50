/*
 * Creates a House under one project from a dialog. OnRefresh copies the project's street, index,
 * post office, city and country into the address view model as a starting value. CreateCommand
 * saves the house with its name, address and project Id, then closes with DialogResult true.
 * CancelCommand closes with DialogResult false and writes nothing.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
	public class NewHouseViewModel : CustomViewModelBaseExtension
	{
		/// <summary>
		/// The project that receives the new house, and the source of the default address.
		/// </summary>
		private int _projectId;
		private string _name;
		private AddressViewModel _addressViewModel;
		private string _selectedHouse;
		public string SelectedHouse
		{
			get { return _selectedHouse; }
			set { _selectedHouse = value; }
		}

		public string Name 
		{
			get { return _name; }
			set
			{
				_name = value;
				OnPropertyChanged(nameof(Name));
				// The create command is enabled only while Name is not empty, so each change
				// re-checks it.
				CreateCommand.InvalidateCanExecute();
			}
		}

		public AddressViewModel AddressViewModel
        {
            get { return _addressViewModel; }
            set
            {
                _addressViewModel = value;
            }
        }

        public NewHouseViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices, int projectId) : base(parent, commonServices)
        {
			_projectId = projectId;
			// The address starts empty here and is filled later by OnRefresh.
			AddressViewModel = new AddressViewModel(this, commonServices);

			CreateCommand = new DelegateCommand(Create_Executed, Create_CanExecute);
            CancelCommand = new DelegateCommand(Cancel_Executed, Cancel_CanExecute);
        }

        protected override Task OnRefresh(bool minorRefresh)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                // If no project has this Id, the address keeps whatever it already held.
                var project = context.GetQuery<Project>().FirstOrDefault(x => x.Id == _projectId);
                if (project != null)
                {
					AddressViewModel.Street = project.Address.Street;
					AddressViewModel.Index = project.Address.Index;
					AddressViewModel.PostOffice = project.Address.PostOffice;
					AddressViewModel.City = project.Address.City;
					AddressViewModel.Country = project.Address.Country;
				}
            }
            return Task.CompletedTask;
        }

        #region Commands
        public DelegateCommand CreateCommand { get; private set; }
        private void Create_Executed(object parameter)
        {
            using (var context = _dataContextFactory.GetContext())
            {
                var house = CreateEntity(context);
                context.Add(house);
                // Saved before the dialog result is set, so a true result means the house has been
                // written.
                context.SaveChanges(true);

                DialogResult = true;
                Close();
            }
        }
        public bool Create_CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(Name);
        }
        /// <summary>
        /// Builds the house from the current dialog values. Address fields are copied one by one
        /// into the entity's own address.
        /// </summary>
        private House CreateEntity(IDataContext context)
        {
            House entity = new House();
            entity.Name = Name;
			AddressViewModel.CopyToEntity(entity.Address);
			entity.ProjectId = _projectId;
            return entity;
        }

        public DelegateCommand CancelCommand { get; private set; }
        private void Cancel_Executed(object parameter)
        {
            // Closes without touching the database.
            DialogResult = false;
            Close();
        }
        public bool Cancel_CanExecute(object parameter)
        {
            return true;
        }
        #endregion
    }
}
