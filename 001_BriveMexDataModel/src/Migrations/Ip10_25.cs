using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20211201111041_Ip-10_25")]
    public partial class Ip10_25 : Migration
    {
    }
}
