/*
 * Holds the five parts of a postal address as bindable properties and copies them to or from an
 * Address entity. Every setter stores the value and then raises a change notification, so a bound
 * view refreshes after each assignment. CopyFromEntity goes through these setters so the view
 * refreshes, while CopyToEntity writes the entity fields directly.
 */
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.ViewModels;

namespace BriveMex.MainUI.Helpers
{
    public class AddressViewModel : CustomViewModelBaseExtension
    {
        string _street;
        string _index;
        string _postOffice;
        string _city;
        string _country;

        public AddressViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
        }

        public string Street
        {
            get { return _street; }
            // The notification is raised on every assignment, even when the new value equals the
            // old one.
            set { _street = value; OnPropertyChanged(nameof(Street)); }
        }

        public string Index
        {
            get { return _index; }
            set { _index = value; OnPropertyChanged(nameof(Index)); }
        }

        public string PostOffice
        {
            get { return _postOffice; }
            set { _postOffice = value; OnPropertyChanged(nameof(PostOffice)); }
        }

        public string City
        {
            get { return _city; }
            set { _city = value; OnPropertyChanged(nameof(City)); }
        }

        public string Country
        {
            get { return _country; }
            set { _country = value; OnPropertyChanged(nameof(Country)); }
        }

        /// <summary>
        /// A null entity is ignored: nothing is written and no error is raised.
        /// </summary>
        public void CopyToEntity(Address address)
        {
            if (address != null)
            {
                address.City = City;
                address.Country = Country;
                address.Index = Index;
                address.PostOffice = PostOffice;
                address.Street = Street;
            }
        }

        /// <summary>
        /// Assigning through the properties raises five change notifications, one per field. A null
        /// entity leaves the current values untouched.
        /// </summary>
        public void CopyFromEntity(Address address)
        {
            if (address != null)
            {
                City = address.City;
                Country = address.Country;
                Index = address.Index;
                PostOffice = address.PostOffice;
                Street = address.Street;
            }
        }
    }
}
