/*
 * Edits a single House. On load it reads the house name and address into Name and a child
 * AddressViewModel, and on save it copies them back onto the tracked entity. The constructor
 * registers both properties for auto-save. When a save changes the name or any address field, the
 * parent ProjectApartmentsMainViewModel is refreshed in the background.
 */
using BriveMex.MainUI.Helpers;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Common.UI.Collections;
using Microsoft.EntityFrameworkCore;
using Common.DataModel.Interfaces;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.ViewModels;
using Common.UITelerik.Interfaces;
using Common.UITelerik.Classes;

namespace BriveMex.MainUI.ViewModels
{
	public class HouseEditorViewModel : EntityEditorViewModelBase<House>
	{
		private string _name;
		private AddressViewModel _addressViewModel;
		public ProjectApartmentsMainViewModel ProjectApartmentsMainVM { get; set; }

		public HouseEditorViewModel(CommonUiServices commonServices, ProjectApartmentsMainViewModel parentVM, int houseId) :
			base(parent: null, commonServices, entityId: houseId)
		{
			ProjectApartmentsMainVM = parentVM;
			AddressViewModel = new AddressViewModel(this, commonServices);
			AutoSaveProperties.Add(nameof(Name));
			AutoSaveProperties.Add(nameof(AddressViewModel));
			IsAutoSaveEnabled = true; 
		}

		#region View Model Properties

		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}

		public AddressViewModel AddressViewModel
		{
			get => _addressViewModel;
			set
			{
				_addressViewModel = value;
				OnPropertyChanged(nameof(AddressViewModel));
				if (value != null)
				{
					// Re-raising through AddressViewModel_PropertyChanged makes an edit to any
					// address field count as a change of AddressViewModel, which is one of the
					// registered auto-save properties.
					value.PropertyChanged += AddressViewModel_PropertyChanged;
				}
			}
		}

		#endregion

		#region Entity <-> ViewModel transfer methods

		protected override House EntityFromViewModel(IDataContext context)
		{
			House entity = context.GetQuery<House>().Where(o => o.Id == Id).FirstOrDefault();
			if (entity != null)
			{
				// Computed before the copies below. Afterwards the entity would match the view
				// model and the flag would always be false.
				bool refreshRequired = entity.Name != Name || entity.Address.City != AddressViewModel.City || entity.Address.Country != AddressViewModel.Country || entity.Address.PostOffice != AddressViewModel.PostOffice || entity.Address.Street != AddressViewModel.Street || entity.Address.Index != AddressViewModel.Index;
				entity.Name = Name;
				AddressViewModel.CopyToEntity(entity.Address);

				// Started with Task.Run and not awaited, so returning the entity does not wait for
				// the parent's refresh.
				if (refreshRequired) { Task.Run(async () => { await ((ViewModelBaseExtension)ProjectApartmentsMainVM).Refresh(false, false, null, false, true); }); }
			}

			return entity;
		}

		protected override Task<House> ViewModelFromEntity(IDataContext context, bool minorRefresh)
		{
			House entity = context.GetQuery<House>()
				.Include(o => o.Apartments)
				.Where(o => o.Id == Id)
				.FirstOrDefault();
			if (entity != null)
			{
				Name = entity.Name;
				AddressViewModel.CopyFromEntity(entity.Address);
			}

			return Task.FromResult(entity);
		}

		#endregion

		#region Event handling

		private void AddressViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(AddressViewModel));
		}

		#endregion
	}
}
