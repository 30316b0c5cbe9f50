using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
	[DbContext(typeof(DataContext))]
	[Migration("20210406081407_AddInstallProEntities1")]
	public partial class AddInstallProEntities1 : Migration
	{
	}
}
