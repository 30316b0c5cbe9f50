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
    /// Has no members of its own beyond the base class.
    /// </summary>
    public class OrderDesignsMassViewModel : CustomViewModelBaseExtension
    {
        /// <summary>
        /// Only passes parent and services to the base.
        /// </summary>
        public OrderDesignsMassViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
        }
    }
}
