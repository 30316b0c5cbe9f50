/*
 * Edits one CustomerUnit row, meaning its name and address, as a child of a customer editor.
 * Refresh finds the row by Id and copies it into Name and AddressViewModel. Saving copies those
 * values back onto the tracked entity. Any change inside the address view model is re-raised as a
 * change of AddressViewModel, so both registered auto-save names fire when the user edits.
 */
using Common.DataModel.Interfaces;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Linq;

namespace BriveMex.MainUI.ViewModels
{
	public class CustomerUnitViewModel : EntityEditorViewModelBase<CustomerUnit>
	{
		private string _name;
        private AddressViewModel _addressViewModel;

        public CustomerUnitViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices, int entityId) 
            : base((IViewModelBaseExtension)parent, commonServices, entityId)
        {
            AddressViewModel = new AddressViewModel(this, commonServices);

			AutoSaveProperties.Add(nameof(Name));
			AutoSaveProperties.Add(nameof(AddressViewModel));
		}

		/// <summary>
		/// Builds a row from an entity already in memory. Auto-save is off while Name and the
		/// address are copied in, so filling the fields is not treated as an edit, and it is turned
		/// back on afterwards.
		/// </summary>
		public CustomerUnitViewModel(IEntityEditorViewModelBase parent, CommonUiServices commonServices, CustomerUnit unit)
            : this(parent, commonServices, unit.Id)
        {
            IsAutoSaveEnabled = false;

            Name = unit.Name;
            AddressViewModel.CopyFromEntity(unit.Address);

			IsAutoSaveEnabled = true;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

		public AddressViewModel AddressViewModel
		{
			get { return _addressViewModel; }
			set
			{
				_addressViewModel = value;
				OnPropertyChanged(nameof(AddressViewModel));
                if (value != null)
                {
					value.PropertyChanged += AddressViewModel_PropertyChanged;
				}
			}
		}

		/// <summary>
		/// Returns null when no row has this Id, and nothing is changed.
		/// </summary>
		protected override CustomerUnit EntityFromViewModel(IDataContext context)
        {
            var entity = context.GetQuery<CustomerUnit>().Where(o => o.Id == Id).FirstOrDefault();
            if (entity != null)
            {
                entity.Name = Name;
                AddressViewModel.CopyToEntity(entity.Address);
            }
            return entity;
		}

        protected override Task<CustomerUnit> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // When no row matches, the task result is null and the fields keep their old values.
            var customerUnit = context.GetQuery<CustomerUnit>().Where(o => o.Id == Id).FirstOrDefault();
            if (customerUnit != null)
            {
                Name = customerUnit.Name;

				// Each refresh replaces the old address view model with a fresh one, and the
				// setter hooks its change events.
				AddressViewModel = new AddressViewModel(this, CommonServices);
				AddressViewModel.CopyFromEntity(customerUnit.Address);

                IsAutoSaveEnabled = true;
			}
            return Task.FromResult(customerUnit);
		}

		/// <summary>
		/// Turns a change to any address field into a single AddressViewModel notification.
		/// </summary>
		private void AddressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(AddressViewModel));
		}
    }
}
