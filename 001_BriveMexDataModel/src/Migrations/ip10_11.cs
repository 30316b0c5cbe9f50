using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    public partial class ip10_11 : Migration
    {
        /// <summary>
        /// Rolling back drops every handover table and deletes the rows in them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

            // Keep this order: dependent tables first, SelfDelivery last.
            migrationBuilder.DropTable(
                name: "SelfDeliveryApartment");

            migrationBuilder.DropTable(
                name: "SelfDeliveryCheckValue");

            migrationBuilder.DropTable(
                name: "SelfDeliveryCheckItem");

            migrationBuilder.DropTable(
                name: "SelfDelivery");
        }
    }
}
