/*
 * Deletes the self-delivery tables and the ShortageOrderType table from the schema, then removes
 * the ShortageOrder columns that went with them. Steps run in the order given: the foreign key
 * goes before the table it points to, and the index goes before the column it covers.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20210705104014_ip-10_13")]
    public partial class ip10_13 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This constraint references ShortageOrderType, so it has to be removed first, or
            // dropping that table would fail.
            migrationBuilder.DropForeignKey(
                name: "FK_ShortageOrder_ShortageOrderType_ShortageOrderTypeId",
                table: "ShortageOrder");

            migrationBuilder.DropTable(
                name: "SelfDeliveryApartment");

            migrationBuilder.DropTable(
                name: "SelfDeliveryCheckValue");

            migrationBuilder.DropTable(
                name: "ShortageOrderType");

            migrationBuilder.DropTable(
                name: "SelfDeliveryCheckItem");

            migrationBuilder.DropTable(
                name: "SelfDelivery");

            // The index is built on ShortageOrderTypeId, so it is removed before that column is
            // dropped.
            migrationBuilder.DropIndex(
                name: "IX_ShortageOrder_ShortageOrderTypeId",
                table: "ShortageOrder");

            // Dropping these columns deletes their stored values in every existing ShortageOrder
            // row.
            migrationBuilder.DropColumn(
                name: "Content",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "Handled",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "Header",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "IsDraft",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "ShortageOrderTypeId",
                table: "ShortageOrder");
        }
    }
}
