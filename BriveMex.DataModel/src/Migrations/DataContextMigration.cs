/*
 * Replaces the reclamation tables with shortage order tables. When this migration is applied, EF
 * Core runs Up against the DataContext database. Up first detaches ApartmentDesignPicture from
 * ReclamationRow and drops the four reclamation tables. It then creates ShortageOrderType,
 * ShortageOrder, the ApartmentDesignShortageOrder link table and ShortageOrderRow, and finally
 * links pictures to shortage order rows. The order matters: a foreign key can only name a table
 * that already exists, and a table cannot be dropped while a constraint still points at it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20210624093024_ip-10_9")]
    public partial class DataContextMigration : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Runs as one ordered sequence of schema operations, and moving steps around can make the
        /// generated SQL fail, for example creating the picture foreign key before ShortageOrderRow
        /// exists. Data in the dropped tables and in the ReclamationRowId column is discarded, not
        /// copied into the new tables.
        /// </summary>
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // The constraint goes first because the database refuses to drop ReclamationRow while
            // a foreign key still references it.
            migrationBuilder.DropForeignKey(
                name: "FK_ApartmentDesignPicture_ReclamationRow_ReclamationRowId",
                table: "ApartmentDesignPicture");

            // Tables are dropped one at a time in this order, and a drop fails if another table's
            // foreign key still references that table at its turn.
            migrationBuilder.DropTable(
                name: "ApartmentDesignReclamation");

            migrationBuilder.DropTable(
                name: "ReclamationRow");

            migrationBuilder.DropTable(
                name: "Reclamation");

            migrationBuilder.DropTable(
                name: "ReclamationType");

            // The index on ReclamationRowId is removed before the column itself, since SQL Server
            // will not drop a column that an index still covers.
            migrationBuilder.DropIndex(
                name: "IX_ApartmentDesignPicture_ReclamationRowId",
                table: "ApartmentDesignPicture");

            migrationBuilder.DropColumn(
                name: "ReclamationRowId",
                table: "ApartmentDesignPicture");

            // Nullable, so every existing picture row can take the new column without a default
            // value; those rows start with null, meaning no shortage order row.
            migrationBuilder.AddColumn<int>(
                name: "ShortageOrderRowId",
                table: "ApartmentDesignPicture",
                nullable: true);

            // Created first among the new tables because ShortageOrder references it. Identity "1,
            // 1" makes the database assign Id starting at 1 and rising by 1, so three inserts get
            // 1, 2 and 3.
            migrationBuilder.CreateTable(
                name: "ShortageOrderType",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreateUser = table.Column<string>(nullable: true),
                    ModifyUser = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortageOrderType", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "ShortageOrder",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreateUser = table.Column<string>(nullable: true),
                    ModifyUser = table.Column<string>(nullable: true),
                    IsFactorCreated = table.Column<bool>(nullable: false),
                    ShortageOrderTypeId = table.Column<int>(nullable: false),
                    IsClosed = table.Column<bool>(nullable: false),
                    CreditDays = table.Column<int>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortageOrder", x => x.Id);
                    // Restrict means deleting a ShortageOrderType fails while any ShortageOrder
                    // still points at it.
                    table.ForeignKey(
                        name: "FK_ShortageOrder_ShortageOrderType_ShortageOrderTypeId",
                        column: x => x.ShortageOrderTypeId,
                        principalTable: "ShortageOrderType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Links apartment designs to shortage orders; the ApartmentDesign table must already
            // exist for the first foreign key to be created.
            migrationBuilder.CreateTable(
                name: "ApartmentDesignShortageOrder",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ApartmentDesignId = table.Column<int>(nullable: false),
                    ShortageOrderId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApartmentDesignShortageOrder", x => x.Id);
                    // Both keys cascade, so deleting either an apartment design or a shortage
                    // order also removes its link rows.
                    table.ForeignKey(
                        name: "FK_ApartmentDesignShortageOrder_ApartmentDesign_ApartmentDesignId",
                        column: x => x.ApartmentDesignId,
                        principalTable: "ApartmentDesign",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ApartmentDesignShortageOrder_ShortageOrder_ShortageOrderId",
                        column: x => x.ShortageOrderId,
                        principalTable: "ShortageOrder",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ShortageOrderRow",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CommonStatus = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Description = table.Column<string>(nullable: true),
                    ShortageOrderId = table.Column<int>(nullable: false),
                    Text = table.Column<string>(nullable: true),
                    DepartmentId = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortageOrderRow", x => x.Id);
                    // Cascade deletes a ShortageOrder's rows along with it, but that delete fails
                    // as a whole if a picture still references one of those rows through the
                    // Restrict key added at the end.
                    table.ForeignKey(
                        name: "FK_ShortageOrderRow_ShortageOrder_ShortageOrderId",
                        column: x => x.ShortageOrderId,
                        principalTable: "ShortageOrder",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each foreign key column gets its own index so that joins and the constraint checks
            // run on delete can seek instead of scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesignPicture_ShortageOrderRowId",
                table: "ApartmentDesignPicture",
                column: "ShortageOrderRowId");

            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesignShortageOrder_ApartmentDesignId",
                table: "ApartmentDesignShortageOrder",
                column: "ApartmentDesignId");

            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesignShortageOrder_ShortageOrderId",
                table: "ApartmentDesignShortageOrder",
                column: "ShortageOrderId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrder_ShortageOrderTypeId",
                table: "ShortageOrder",
                column: "ShortageOrderTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrderRow_ShortageOrderId",
                table: "ShortageOrderRow",
                column: "ShortageOrderId");

            // Added last because it needs ShortageOrderRow to exist. Restrict blocks deleting any
            // row that a picture still references, while pictures with a null ShortageOrderRowId
            // satisfy the constraint.
            migrationBuilder.AddForeignKey(
                name: "FK_ApartmentDesignPicture_ShortageOrderRow_ShortageOrderRowId",
                table: "ApartmentDesignPicture",
                column: "ShortageOrderRowId",
                principalTable: "ShortageOrderRow",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
