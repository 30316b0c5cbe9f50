/*
 * View model that wraps an Order entity for display. It exposes the order's name, and the name
 * followed by its stage text in parentheses.
 */
using BriveMex.DataModel.Entities;
using BriveMex.MainUI.Helpers;
using Telerik.Windows.Controls.GridView;
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderViewModel : EntityEditorViewModelBase<Order>
    {
        public string Name => Entity.Name;

        /// <summary>
        /// For example, produces "Name (stage)", where the stage text comes from AsString.
        /// </summary>
        public string NameWithStage => $"{Name} ({Entity.Stage.AsString()})";

        public OrderViewModel(Common.UITelerik.Interfaces.IViewModelBaseExtension parent, CommonUiServices commonServices, Order entity) : base(parent, commonServices, entity)
        {
            
        }
    }
}
