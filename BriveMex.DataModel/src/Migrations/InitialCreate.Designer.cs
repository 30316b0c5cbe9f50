using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20190910121743_InitialCreate")]
    public partial class InitialCreate : Migration
    {
    }
}
