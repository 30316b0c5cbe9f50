/*
 * Adds four tables through an Entity Framework Core migration: two lookup tables, SelfDeliveryItem
 * and SelfDeliveryType, each holding text and two timestamps; a SelfDelivery table that links
 * existing House and Project rows to a type; and SelfDeliveryItemCheck, which stores a checked
 * flag for one item within one SelfDelivery. Up creates the tables that others point to before the
 * tables that point to them, so every foreign key finds its table. It then indexes each foreign
 * key column. Down removes the tables in the reverse order.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace BriveMex.DataModel.Migrations
{
    public partial class Ip10_24 : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Creates the four self-pickup tables that Down drops.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SelfDeliveryItem has no foreign keys, so it can be created first. The identity
            // setting "1, 1" means seed 1 and step 1, so the first row gets Id 1 and the next gets
            // Id 2.
            migrationBuilder.CreateTable(
                name: "SelfDeliveryItem",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Text = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryItem", x => x.Id);
                });

            // This table must exist before SelfDelivery, because SelfDelivery's TypeId key points
            // at it.
            migrationBuilder.CreateTable(
                name: "SelfDeliveryType",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Text = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryType", x => x.Id);
                });

            // This table needs the House and Project tables to exist already, because its foreign
            // keys name them and this migration does not create them.
            migrationBuilder.CreateTable(
                name: "SelfDelivery",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    HouseId = table.Column<int>(type: "int", nullable: false),
                    TypeId = table.Column<int>(type: "int", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDelivery", x => x.Id);
                    // Deleting a House row deletes its SelfDelivery rows, and the cascade on
                    // SelfDeliveryItemCheck then deletes their check rows.
                    table.ForeignKey(
                        name: "FK_SelfDelivery_House_HouseId",
                        column: x => x.HouseId,
                        principalTable: "House",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a Project row removes its SelfDelivery rows in the same cascading
                    // way.
                    table.ForeignKey(
                        name: "FK_SelfDelivery_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a type removes every SelfDelivery row that uses it.
                    table.ForeignKey(
                        name: "FK_SelfDelivery_SelfDeliveryType_TypeId",
                        column: x => x.TypeId,
                        principalTable: "SelfDeliveryType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table is created last because it references both SelfDelivery and
            // SelfDeliveryItem. Nothing here makes the pair of SelfDeliveryId and
            // SelfDeliveryItemId unique, so the same pair can appear in more than one row.
            migrationBuilder.CreateTable(
                name: "SelfDeliveryItemCheck",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SelfDeliveryId = table.Column<int>(type: "int", nullable: false),
                    SelfDeliveryItemId = table.Column<int>(type: "int", nullable: false),
                    Checked = table.Column<bool>(type: "bit", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryItemCheck", x => x.Id);
                    // Deleting an item definition removes every check row recorded for it.
                    table.ForeignKey(
                        name: "FK_SelfDeliveryItemCheck_SelfDeliveryItem_SelfDeliveryItemId",
                        column: x => x.SelfDeliveryItemId,
                        principalTable: "SelfDeliveryItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SelfDeliveryItemCheck_SelfDelivery_SelfDeliveryId",
                        column: x => x.SelfDeliveryId,
                        principalTable: "SelfDelivery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQL Server does not index foreign key columns on its own. These indexes serve joins
            // and the lookups that cascading deletes run on each key column.
            migrationBuilder.CreateIndex(
                name: "IX_SelfDelivery_HouseId",
                table: "SelfDelivery",
                column: "HouseId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDelivery_ProjectId",
                table: "SelfDelivery",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDelivery_TypeId",
                table: "SelfDelivery",
                column: "TypeId");

            // With these two indexes, check rows can be found by SelfDelivery or by item without a
            // full scan.
            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryItemCheck_SelfDeliveryId",
                table: "SelfDeliveryItemCheck",
                column: "SelfDeliveryId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryItemCheck_SelfDeliveryItemId",
                table: "SelfDeliveryItemCheck",
                column: "SelfDeliveryItemId");
        }

        /// <summary>
        /// Down reverses Up. Each table that holds a foreign key is dropped before the table it
        /// references, since the constraint would block the drop otherwise. Indexes and keys are
        /// removed together with their tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This table goes first because it references both SelfDelivery and SelfDeliveryItem.
            migrationBuilder.DropTable(
                name: "SelfDeliveryItemCheck");

            // SelfDelivery is dropped before SelfDeliveryType because its TypeId key references
            // that table. The House and Project tables are left in place.
            migrationBuilder.DropTable(
                name: "SelfDelivery");

            migrationBuilder.DropTable(
                name: "SelfDeliveryItem");

            // No remaining table references SelfDeliveryType at this point, so it can be dropped
            // last.
            migrationBuilder.DropTable(
                name: "SelfDeliveryType");
        }
    }
}
