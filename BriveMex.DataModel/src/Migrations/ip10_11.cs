/*
 * An Entity Framework Core migration that adds four columns to ShortageOrder and creates four
 * SelfDelivery tables, with their keys and indexes, and then runs UpClientVisit. Tables are
 * created principal-first: SelfDelivery and SelfDeliveryCheckItem exist before the two tables
 * whose foreign keys point at them. Down drops the dependent tables before their principals, then
 * removes the four columns, and runs DownClientVisit last.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    public partial class ip10_11 : Migration
    {
        /// <summary>
        /// Creates the handover tables that Down drops and adds the shortage order fields that
        /// ip-10_13 drops again; then the Client/Visit keys (see the other half of this class).
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Header and Content are nullable, so no default is needed and every existing
            // ShortageOrder row gets NULL in both.
            migrationBuilder.AddColumn<string>(
                name: "Header",
                table: "ShortageOrder",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Content",
                table: "ShortageOrder",
                nullable: true);

            // IsDraft is NOT NULL, so it needs defaultValue false to fill the rows already in the
            // table; SQL Server rejects a NOT NULL column without a default on a populated table.
            migrationBuilder.AddColumn<bool>(
                name: "IsDraft",
                table: "ShortageOrder",
                nullable: false,
                defaultValue: false);

            // Handled follows the same rule, so every existing order starts as not handled.
            migrationBuilder.AddColumn<bool>(
                name: "Handled",
                table: "ShortageOrder",
                nullable: false,
                defaultValue: false);

            // SelfDelivery must be created before SelfDeliveryApartment and
            // SelfDeliveryCheckValue, which reference it. House and Project must already exist for
            // its foreign keys to be built.
            migrationBuilder.CreateTable(
                name: "SelfDelivery",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ProjectId = table.Column<int>(nullable: false),
                    HouseId = table.Column<int>(nullable: false),
                    Description = table.Column<string>(nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // The "1, 1" identity annotation gives a seed of 1 and a step of 1, so the
                    // first row gets Id 1 and the next gets Id 2.
                    table.PrimaryKey("PK_SelfDelivery", x => x.Id);
                    // With Cascade, deleting a House deletes its SelfDelivery rows, and through
                    // the cascades further down, their apartment links and check values too.
                    table.ForeignKey(
                        name: "FK_SelfDelivery_House_HouseId",
                        column: x => x.HouseId,
                        principalTable: "House",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a Project cascades the same way as deleting a House.
                    table.ForeignKey(
                        name: "FK_SelfDelivery_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SelfDeliveryCheckItem has no foreign keys. It must exist before
            // SelfDeliveryCheckValue, which points at it.
            migrationBuilder.CreateTable(
                name: "SelfDeliveryCheckItem",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Text = table.Column<string>(nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryCheckItem", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SelfDeliveryApartment",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ApartmentId = table.Column<int>(nullable: false),
                    SelfDeliveryId = table.Column<int>(nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryApartment", x => x.Id);
                    // Restrict blocks deleting an Apartment while any SelfDeliveryApartment row
                    // still refers to it; those link rows must be removed first.
                    table.ForeignKey(
                        name: "FK_SelfDeliveryApartment_Apartment_ApartmentId",
                        column: x => x.ApartmentId,
                        principalTable: "Apartment",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Link rows are deleted along with their SelfDelivery.
                    table.ForeignKey(
                        name: "FK_SelfDeliveryApartment_SelfDelivery_SelfDeliveryId",
                        column: x => x.SelfDeliveryId,
                        principalTable: "SelfDelivery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row records one Checked flag for one SelfDelivery and one
            // SelfDeliveryCheckItem.
            migrationBuilder.CreateTable(
                name: "SelfDeliveryCheckValue",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SelfDeliveryId = table.Column<int>(nullable: false),
                    SelfDeliveryCheckItemId = table.Column<int>(nullable: false),
                    Checked = table.Column<bool>(nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryCheckValue", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SelfDeliveryCheckValue_SelfDelivery_SelfDeliveryId",
                        column: x => x.SelfDeliveryId,
                        principalTable: "SelfDelivery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a check item deletes every value recorded for it, across all
                    // deliveries.
                    table.ForeignKey(
                        name: "FK_SelfDeliveryCheckValue_SelfDeliveryCheckItem_SelfDeliveryCheckItemId",
                        column: x => x.SelfDeliveryCheckItemId,
                        principalTable: "SelfDeliveryCheckItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each foreign key column gets its own index, so joins and cascade deletes can find
            // child rows by HouseId, ProjectId or the other keys without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_SelfDelivery_HouseId",
                table: "SelfDelivery",
                column: "HouseId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDelivery_ProjectId",
                table: "SelfDelivery",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryApartment_ApartmentId",
                table: "SelfDeliveryApartment",
                column: "ApartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryApartment_SelfDeliveryId",
                table: "SelfDeliveryApartment",
                column: "SelfDeliveryId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryCheckValue_SelfDeliveryCheckItemId",
                table: "SelfDeliveryCheckValue",
                column: "SelfDeliveryCheckItemId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryCheckValue_SelfDeliveryId",
                table: "SelfDeliveryCheckValue",
                column: "SelfDeliveryId");

            // The Client/Visit changes run only after all the tables and indexes above have been
            // set up.
            UpClientVisit(migrationBuilder);
        }

        /// <summary>
        /// Reverses Up. The order matters because SQL Server will not drop a table that a remaining
        /// foreign key still references.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {

            // SelfDeliveryApartment and SelfDeliveryCheckValue go first because they hold the
            // foreign keys to SelfDelivery and SelfDeliveryCheckItem.
            migrationBuilder.DropTable(
                name: "SelfDeliveryApartment");

            migrationBuilder.DropTable(
                name: "SelfDeliveryCheckValue");

            migrationBuilder.DropTable(
                name: "SelfDeliveryCheckItem");

            // SelfDelivery can only be dropped once both dependent tables are gone.
            migrationBuilder.DropTable(
                name: "SelfDelivery");

            // Dropping these columns discards any header, content, draft and handled data stored
            // in them, and Up cannot restore it.
            migrationBuilder.DropColumn(
                name: "Header",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "Content",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "IsDraft",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "Handled",
                table: "ShortageOrder");

            // The Client/Visit changes are undone after the tables and columns, mirroring their
            // position as the final step of Up.
            DownClientVisit(migrationBuilder);
        }
    }
}
