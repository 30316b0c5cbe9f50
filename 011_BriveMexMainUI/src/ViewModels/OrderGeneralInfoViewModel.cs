using Common.DataModel.Interfaces;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderGeneralInfoViewModel : EntityEditorViewModelBase<Order, OrderMainViewModel>
    {
        /// <summary>
        /// Loads nothing from the context. It returns the Entity already held, so this tab only
        /// exposes what the base editor loaded for orderId.
        /// </summary>
        protected override async Task<Order> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            return Entity;
        }

        public OrderGeneralInfoViewModel(OrderMainViewModel parent, CommonUiServices services, int orderId) 
            : base(parent, services, orderId)
        {
        }
    }
}
