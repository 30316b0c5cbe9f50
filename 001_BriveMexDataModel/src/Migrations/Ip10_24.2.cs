using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    public partial class Ip10_24 : Migration
    {
    }
}
