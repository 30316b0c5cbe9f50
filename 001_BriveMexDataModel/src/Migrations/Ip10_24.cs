using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace BriveMex.DataModel.Migrations
{
    public partial class Ip10_24 : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Rolling back drops all four self-pickup tables, and every row stored in them is
        /// permanently lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in this order, and SQL Server refuses to drop a table that a foreign key
            // still references.
            migrationBuilder.DropTable(
                name: "SelfDeliveryItemCheck");

            migrationBuilder.DropTable(
                name: "SelfDelivery");

            migrationBuilder.DropTable(
                name: "SelfDeliveryItem");

            migrationBuilder.DropTable(
                name: "SelfDeliveryType");
        }
    }
}
