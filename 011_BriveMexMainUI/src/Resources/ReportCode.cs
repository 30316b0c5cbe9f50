using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Models;

namespace BriveMex.MainUI.Resources
{
    public static class ReportCode
    {
        public static object GetValue()
        {
            return ;
        }
    }
}
