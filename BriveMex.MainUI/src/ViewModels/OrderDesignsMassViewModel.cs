/*
 * Declares a view model that adds nothing to CustomViewModelBaseExtension: its only member is a
 * constructor forwarding the parent and the common services, so all its behavior comes from the
 * base.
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
    public class OrderDesignsMassViewModel : CustomViewModelBaseExtension
    {
        /// <summary>
        /// Passes both arguments to the base unchanged.
        /// </summary>
        public OrderDesignsMassViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
        }
    }
}
