/*
 * Gives the general-info tab of an order editor its own copy of the order, loaded by Id with its
 * project, customer and customer unit. The parent OrderMainViewModel creates it with the order's
 * id and refreshes it at the end of its own load.
 */
using Common.DataModel.Interfaces;
using BriveMex.DataModel.Models;
using BriveMex.MainUI.Helpers;
using BriveMex.MainUI.Interfaces;
using Common.UITelerik.Classes;
using Common.UITelerik.Interfaces;
using BriveMex.DataModel.Entities;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Windows;
using System.Windows.Controls;
using BriveMex.CommonLib.Helpers;

namespace BriveMex.MainUI.ViewModels
{
    public class OrderGeneralInfoViewModel : EntityEditorViewModelBase<Order, OrderMainViewModel>
    {
        /// <summary>
        /// Loads the order of orderId with its project, customer and customer unit.
        /// </summary>
        protected override async Task<Order> ViewModelFromEntity(IDataContext context, bool minorRefresh)
        {
            // The query runs synchronously inside the async override, and FirstOrDefault returns
            // null when no order has this Id.
            return context.GetQuery<Order>().Include(o => o.Project).Include(o => o.Customer).Include(o => o.CustomerUnit).Where(o => o.Id == Id).FirstOrDefault();
        }

        public OrderGeneralInfoViewModel(OrderMainViewModel parent, CommonUiServices services, int orderId) 
            : base(parent, services, orderId)
        {
        }
    }
}
