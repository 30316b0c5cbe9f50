/*
 * Adds no members of its own and only passes its parent and services to
 * CustomViewModelBaseExtension.
 */
using Common.DataModel.Interfaces;
using Common.UI.Collections;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using ZALRIRO.Common.Utils;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls;

namespace BriveMex.MainUI.ViewModels
{
    public class DeliveryBatchMassViewModel : CustomViewModelBaseExtension
    {
        /// <summary>
        /// The constructor body is empty, so all setup comes from the base class.
        /// </summary>
        public DeliveryBatchMassViewModel(IViewModelBaseExtension parent, CommonUiServices commonServices) : base(parent, commonServices)
        {
        }
    }
}
