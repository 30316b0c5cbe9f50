using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;

namespace BriveMex.MainUI.Resources
{
    // Placed here, not with the usings above, so that Project, Order, Design and DeliveryBatch name
    // ReportHelper's current objects, not the entity types; CurrentUser and the GetPricing and
    // GetMaterials extensions come with it.
    using static BriveMex.CommonLib.Helpers.ReportHelper;

    public static class ReportCode
    {
        public static object GetValue()
        {
            return ;
        }
    }
}
