/*
 * Holds an observable list of OrderApartmentsEditorViewModel rows on top of the shared view model
 * base, and adds nothing else. ApartmentRows raises a change notice only when the whole collection
 * is replaced; changes inside the list reach bindings through the collection's own notifications.
 */
using Common.UI.Collections;
using Common.UITelerik.Interfaces;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using BriveMex.MainUI.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Windows.Controls;
using Common.DataModel.Interfaces;
using BriveMex.FusionSalesService;
using BriveMex.CommonLib.Helpers;
using Common.Utils.Misc;
using BriveMex.DataModel.Entities;
using Common.Utils;
using System.Data.SqlTypes;
using System.Windows;
using BriveMex.DataModel.Helpers;
using Common.UITelerik.Classes;
using System.CodeDom;
using Common.UI.MVVM;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderApartmentsMassViewModel : CustomViewModelBaseExtension
    {
        private ObservableCollectionEx<OrderApartmentsEditorViewModel> _apartmentRows;
        /// <summary>
        /// The constructor leaves this null until someone assigns it.
        /// </summary>
        public ObservableCollectionEx<OrderApartmentsEditorViewModel> ApartmentRows
        {
            get => _apartmentRows;
            set
            {
                _apartmentRows = value;
                OnPropertyChanged(nameof(ApartmentRows));
            }
        }

        public OrderApartmentsMassViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
        }
    }
}
