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
using BriveMex.CommonLib.Classes;
using BriveMex.CommonLib.Projects;
using BriveMex.CommonLib.Helpers;
using Telerik.Windows.Controls.Data.PropertyGrid;
using BriveMex.DataModel.API.Projects;
using BriveMex.CommonLib.Categories;
using Common.Utils.Extenders;
using Common.Utils.Misc;
using BriveMex.DataModel.Entities;
using BriveMex.CommonLib.API;
using Common.UI.Dependency;
using BriveMex.DataModel.Context;
using Common.Utils;
using System.Data.SqlTypes;
using System.Windows;
using Common.DataModel.Context;
using BriveMex.DataModel.Helpers;
using static Fusion.Scripting.CSharp.ScriptEngine;
using BriveMex.FusionSalesService.CustomerPrices.Request;
using Common.UITelerik.Classes;
using BriveMex.MainUI.Windows.Dialogs;
using System.CodeDom;
using Common.UI.MVVM;

namespace BriveMex.MainUI.ViewModels
{
    /// <summary>
    /// Holds apartment rows for mass editing. ApartmentRows stays null until assigned, because the
    /// constructor sets nothing.
    /// </summary>
    public class OrderApartmentsMassViewModel : CustomViewModelBaseExtension
    {
        private ObservableCollectionEx<OrderApartmentsEditorViewModel> _apartmentRows;
        /// <summary>
        /// The setter raises PropertyChanged so bound grids pick up a newly assigned collection.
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
