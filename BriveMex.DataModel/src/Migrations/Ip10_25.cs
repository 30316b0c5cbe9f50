using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20211201111041_Ip-10_25")]
    public partial class Ip10_25 : Migration
    {
        /// <summary>
        /// Brings the schema to the model: suppliers, messages and event history, design images,
        /// SelectionValueDependency renamed to SelectionValueLink, and the shortage orders in their
        /// new form (type, project, house, rows with product code and amount, rows linked to
        /// apartments and pictures instead of orders linked to apartment designs).
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Supplier is created first because the FusionCatalogueVersion key below and
            // SentDeliveryBatch both point at it. Name, Username and PasswordHash hold at most 255
            // characters, and Url holds at most 4000.
            migrationBuilder.CreateTable(
                name: "Supplier",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    IsDefault = table.Column<bool>(type: "bit", nullable: false),
                    SupplierType = table.Column<int>(type: "int", nullable: false),
                    Username = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    PasswordHash = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Url = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Supplier", x => x.Id);
                });

            // The column is nullable, so existing catalogue versions stay valid without a
            // supplier.
            migrationBuilder.AddColumn<int>(
                name: "SupplierId",
                table: "FusionCatalogueVersion",
                type: "int",
                nullable: true);

            migrationBuilder.CreateIndex(
                name: "IX_FusionCatalogueVersion_SupplierId",
                table: "FusionCatalogueVersion",
                column: "SupplierId");

            // No onDelete is given, so the builder's default of no action applies. A supplier that
            // a catalogue version still names cannot be deleted.
            migrationBuilder.AddForeignKey(
                name: "FK_FusionCatalogueVersion_Supplier_SupplierId",
                table: "FusionCatalogueVersion",
                column: "SupplierId",
                principalTable: "Supplier",
                principalColumn: "Id");

            // The links keep their rows; only the table and its key, keys and indexes are renamed.
            migrationBuilder.DropForeignKey(
                name: "FK_SelectionValueDependency_SelectionValue_SourceId",
                table: "SelectionValueDependency");

            migrationBuilder.DropForeignKey(
                name: "FK_SelectionValueDependency_SelectionValue_TargetId",
                table: "SelectionValueDependency");

            // RenameTable keeps the old constraint names. The key and foreign keys are therefore
            // dropped here and re-added under the new names after the rename.
            migrationBuilder.DropPrimaryKey(
                name: "PK_SelectionValueDependency",
                table: "SelectionValueDependency");

            migrationBuilder.RenameTable(
                name: "SelectionValueDependency",
                newName: "SelectionValueLink");

            // Indexes are renamed in place rather than recreated. The table argument already uses
            // the new name because the table rename above has run.
            migrationBuilder.RenameIndex(
                name: "IX_SelectionValueDependency_SourceId",
                table: "SelectionValueLink",
                newName: "IX_SelectionValueLink_SourceId");

            migrationBuilder.RenameIndex(
                name: "IX_SelectionValueDependency_TargetId",
                table: "SelectionValueLink",
                newName: "IX_SelectionValueLink_TargetId");

            migrationBuilder.AddPrimaryKey(
                name: "PK_SelectionValueLink",
                table: "SelectionValueLink",
                column: "Id");

            // Both keys point at SelectionValue and restrict deletes. A value cannot be deleted
            // while any link names it as source or target. SQL Server would also refuse two
            // cascading keys from one table to the same table.
            migrationBuilder.AddForeignKey(
                name: "FK_SelectionValueLink_SelectionValue_SourceId",
                table: "SelectionValueLink",
                column: "SourceId",
                principalTable: "SelectionValue",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_SelectionValueLink_SelectionValue_TargetId",
                table: "SelectionValueLink",
                column: "TargetId",
                principalTable: "SelectionValue",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Apartment designs no longer hold shortage orders: rows name their apartments now.
            migrationBuilder.DropTable(
                name: "ApartmentDesignShortageOrder");

            // A rename keeps the column's type and stored values, so existing orders keep whatever
            // CommonStatus held, now under the name CreatedDate.
            migrationBuilder.RenameColumn(
                name: "CommonStatus",
                table: "ShortageOrder",
                newName: "CreatedDate");

            migrationBuilder.RenameColumn(
                name: "ModifiedDateTime",
                table: "ShortageOrder",
                newName: "ModifiedDate");

            // The values in the five dropped columns are lost. Down re-adds these columns empty or
            // with defaults.
            migrationBuilder.DropColumn(
                name: "CreateUser",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "ModifyUser",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "IsFactorCreated",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "IsClosed",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "CreditDays",
                table: "ShortageOrder");

            // Existing orders get ProjectId 0, and likewise HouseId and ShortageOrderTypeId 0
            // below. The foreign keys added at the end of Up check these values against Project,
            // House and ShortageOrderType.
            migrationBuilder.AddColumn<int>(
                name: "ProjectId",
                table: "ShortageOrder",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Existing orders become non-drafts.
            migrationBuilder.AddColumn<bool>(
                name: "IsDraft",
                table: "ShortageOrder",
                type: "bit",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "HouseId",
                table: "ShortageOrder",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ShortageOrderTypeId",
                table: "ShortageOrder",
                type: "int",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "Description",
                table: "ShortageOrder",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.RenameColumn(
                name: "CommonStatus",
                table: "ShortageOrderRow",
                newName: "CreatedDate");

            migrationBuilder.RenameColumn(
                name: "ModifiedDateTime",
                table: "ShortageOrderRow",
                newName: "ModifiedDate");

            // Existing row texts and department ids are lost here. Down cannot restore them.
            migrationBuilder.DropColumn(
                name: "Text",
                table: "ShortageOrderRow");

            migrationBuilder.DropColumn(
                name: "DepartmentId",
                table: "ShortageOrderRow");

            migrationBuilder.AddColumn<string>(
                name: "ProductCode",
                table: "ShortageOrderRow",
                type: "nvarchar(max)",
                nullable: true);

            // Existing rows get Amount 0 and a null ProductCode.
            migrationBuilder.AddColumn<int>(
                name: "Amount",
                table: "ShortageOrderRow",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // EventHistory has no foreign keys. EntityType and EntityId name the entity as text
            // and number, so deleting an entity leaves its history rows in place. UserId may be
            // null.
            migrationBuilder.CreateTable(
                name: "EventHistory",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Data = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EventType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EntityType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    EntityId = table.Column<int>(type: "int", nullable: false),
                    UserId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EventHistory", x => x.Id);
                });

            // SenderId and RecipientId carry no foreign keys, so nothing checks them against
            // another table.
            migrationBuilder.CreateTable(
                name: "Message",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SenderId = table.Column<int>(type: "int", nullable: false),
                    RecipientId = table.Column<int>(type: "int", nullable: false),
                    Header = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    BodyText = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true),
                    ReadByRecipient = table.Column<bool>(type: "bit", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Message", x => x.Id);
                });

            // ShortageOrderType must exist before the ShortageOrder key added at the end of Up
            // points at it.
            migrationBuilder.CreateTable(
                name: "ShortageOrderType",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortageOrderType", x => x.Id);
                });

            // Both keys cascade. Deleting a supplier or a delivery batch deletes its sent batches.
            migrationBuilder.CreateTable(
                name: "SentDeliveryBatch",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    FssGuid = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    State = table.Column<int>(type: "int", nullable: false),
                    StateText = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastChecked = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DeliveryBatchId = table.Column<int>(type: "int", nullable: false),
                    SupplierId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SentDeliveryBatch", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SentDeliveryBatch_DeliveryBatch_DeliveryBatchId",
                        column: x => x.DeliveryBatchId,
                        principalTable: "DeliveryBatch",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SentDeliveryBatch_Supplier_SupplierId",
                        column: x => x.SupplierId,
                        principalTable: "Supplier",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SelfDelivery comes from Ip10_24, which must have run first. Deleting either an
            // apartment or a self-pickup removes the link row.
            migrationBuilder.CreateTable(
                name: "SelfDeliveryApartment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ApartmentId = table.Column<int>(type: "int", nullable: false),
                    SelfDeliveryId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelfDeliveryApartment", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SelfDeliveryApartment_Apartment_ApartmentId",
                        column: x => x.ApartmentId,
                        principalTable: "Apartment",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SelfDeliveryApartment_SelfDelivery_SelfDeliveryId",
                        column: x => x.SelfDeliveryId,
                        principalTable: "SelfDelivery",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The composite key (DesignId, ImageId) lets a design hold each image only once. Its
            // leading column already serves lookups by design, so only ImageId gets a separate
            // index below.
            migrationBuilder.CreateTable(
                name: "DesignImage",
                columns: table => new
                {
                    DesignId = table.Column<int>(type: "int", nullable: false),
                    ImageId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DesignImage", x => new { x.DesignId, x.ImageId });
                    table.ForeignKey(
                        name: "FK_DesignImage_Design_DesignId",
                        column: x => x.DesignId,
                        principalTable: "Design",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DesignImage_FileData_ImageId",
                        column: x => x.ImageId,
                        principalTable: "FileData",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row links one shortage order row to one apartment. No unique constraint covers
            // the pair, so the same link can be stored twice. Deleting the row or the apartment
            // deletes the link.
            migrationBuilder.CreateTable(
                name: "ShortageOrderApartment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ShortageOrderRowId = table.Column<int>(type: "int", nullable: false),
                    ApartmentId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortageOrderApartment", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ShortageOrderApartment_Apartment_ApartmentId",
                        column: x => x.ApartmentId,
                        principalTable: "Apartment",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ShortageOrderApartment_ShortageOrderRow_ShortageOrderRowId",
                        column: x => x.ShortageOrderRowId,
                        principalTable: "ShortageOrderRow",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "ShortageOrderRowPicture",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ShortageOrderRowId = table.Column<int>(type: "int", nullable: false),
                    FileDataId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ShortageOrderRowPicture", x => x.Id);
                    // Deleting a FileData record deletes the picture rows that use it.
                    table.ForeignKey(
                        name: "FK_ShortageOrderRowPicture_FileData_FileDataId",
                        column: x => x.FileDataId,
                        principalTable: "FileData",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ShortageOrderRowPicture_ShortageOrderRow_ShortageOrderRowId",
                        column: x => x.ShortageOrderRowId,
                        principalTable: "ShortageOrderRow",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_SentDeliveryBatch_DeliveryBatchId",
                table: "SentDeliveryBatch",
                column: "DeliveryBatchId");

            migrationBuilder.CreateIndex(
                name: "IX_SentDeliveryBatch_SupplierId",
                table: "SentDeliveryBatch",
                column: "SupplierId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryApartment_ApartmentId",
                table: "SelfDeliveryApartment",
                column: "ApartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_SelfDeliveryApartment_SelfDeliveryId",
                table: "SelfDeliveryApartment",
                column: "SelfDeliveryId");

            migrationBuilder.CreateIndex(
                name: "IX_DesignImage_ImageId",
                table: "DesignImage",
                column: "ImageId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrderApartment_ApartmentId",
                table: "ShortageOrderApartment",
                column: "ApartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrderApartment_ShortageOrderRowId",
                table: "ShortageOrderApartment",
                column: "ShortageOrderRowId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrderRowPicture_FileDataId",
                table: "ShortageOrderRowPicture",
                column: "FileDataId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrderRowPicture_ShortageOrderRowId",
                table: "ShortageOrderRowPicture",
                column: "ShortageOrderRowId");

            // The new ShortageOrder key columns are indexed before the foreign keys on them are
            // added.
            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrder_HouseId",
                table: "ShortageOrder",
                column: "HouseId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrder_ProjectId",
                table: "ShortageOrder",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_ShortageOrder_ShortageOrderTypeId",
                table: "ShortageOrder",
                column: "ShortageOrderTypeId");

            // Deleting a house or a project deletes its shortage orders. The cascades from
            // ShortageOrderRow then remove their apartment links and pictures.
            migrationBuilder.AddForeignKey(
                name: "FK_ShortageOrder_House_HouseId",
                table: "ShortageOrder",
                column: "HouseId",
                principalTable: "House",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_ShortageOrder_Project_ProjectId",
                table: "ShortageOrder",
                column: "ProjectId",
                principalTable: "Project",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            // Deleting a shortage order type deletes every order of that type.
            migrationBuilder.AddForeignKey(
                name: "FK_ShortageOrder_ShortageOrderType_ShortageOrderTypeId",
                table: "ShortageOrder",
                column: "ShortageOrderTypeId",
                principalTable: "ShortageOrderType",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Undoes Up. The shortage order fields that Up dropped come back empty, and the rows of the
        /// tables that Up made are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These keys go first because ShortageOrderType is dropped below, and SQL Server
            // refuses to drop a table that a foreign key still references.
            migrationBuilder.DropForeignKey(
                name: "FK_ShortageOrder_House_HouseId",
                table: "ShortageOrder");

            migrationBuilder.DropForeignKey(
                name: "FK_ShortageOrder_Project_ProjectId",
                table: "ShortageOrder");

            migrationBuilder.DropForeignKey(
                name: "FK_ShortageOrder_ShortageOrderType_ShortageOrderTypeId",
                table: "ShortageOrder");

            // All rows in the tables created by Up are lost here. Nothing copies them into the
            // older schema.
            migrationBuilder.DropTable(
                name: "SelfDeliveryApartment");

            migrationBuilder.DropTable(
                name: "ShortageOrderRowPicture");

            migrationBuilder.DropTable(
                name: "ShortageOrderApartment");

            migrationBuilder.DropTable(
                name: "ShortageOrderType");

            migrationBuilder.DropTable(
                name: "DesignImage");

            migrationBuilder.DropTable(
                name: "SentDeliveryBatch");

            migrationBuilder.DropTable(
                name: "Message");

            migrationBuilder.DropTable(
                name: "EventHistory");

            migrationBuilder.DropIndex(
                name: "IX_ShortageOrder_HouseId",
                table: "ShortageOrder");

            migrationBuilder.DropIndex(
                name: "IX_ShortageOrder_ProjectId",
                table: "ShortageOrder");

            migrationBuilder.DropIndex(
                name: "IX_ShortageOrder_ShortageOrderTypeId",
                table: "ShortageOrder");

            // Each column is dropped only after its index above, because SQL Server refuses to
            // drop a column that an index still uses.
            migrationBuilder.DropColumn(
                name: "ProjectId",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "IsDraft",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "HouseId",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "ShortageOrderTypeId",
                table: "ShortageOrder");

            migrationBuilder.DropColumn(
                name: "Description",
                table: "ShortageOrder");

            // The columns dropped by Up come back without their old values. Strings and CreditDays
            // are null, the two flags are false, and DepartmentId below is 0.
            migrationBuilder.AddColumn<string>(
                name: "CreateUser",
                table: "ShortageOrder",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ModifyUser",
                table: "ShortageOrder",
                nullable: true);

            migrationBuilder.AddColumn<bool>(
                name: "IsFactorCreated",
                table: "ShortageOrder",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsClosed",
                table: "ShortageOrder",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<int>(
                name: "CreditDays",
                table: "ShortageOrder",
                nullable: true);

            // Renaming back keeps the stored dates. Only the names return to the older form.
            migrationBuilder.RenameColumn(
                name: "CreatedDate",
                table: "ShortageOrder",
                newName: "CommonStatus");

            migrationBuilder.RenameColumn(
                name: "ModifiedDate",
                table: "ShortageOrder",
                newName: "ModifiedDateTime");

            migrationBuilder.DropColumn(
                name: "ProductCode",
                table: "ShortageOrderRow");

            migrationBuilder.DropColumn(
                name: "Amount",
                table: "ShortageOrderRow");

            migrationBuilder.AddColumn<string>(
                name: "Text",
                table: "ShortageOrderRow",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "DepartmentId",
                table: "ShortageOrderRow",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.RenameColumn(
                name: "CreatedDate",
                table: "ShortageOrderRow",
                newName: "CommonStatus");

            migrationBuilder.RenameColumn(
                name: "ModifiedDate",
                table: "ShortageOrderRow",
                newName: "ModifiedDateTime");

            // The table comes back empty. The apartment links recorded in ShortageOrderApartment
            // are not carried over. ShortageOrder and ApartmentDesign must exist before this runs.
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

            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesignShortageOrder_ApartmentDesignId",
                table: "ApartmentDesignShortageOrder",
                column: "ApartmentDesignId");

            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesignShortageOrder_ShortageOrderId",
                table: "ApartmentDesignShortageOrder",
                column: "ShortageOrderId");

            // This mirrors the rename in Up, and the link rows survive it. The constraints are
            // dropped and re-added so that they take the old names.
            migrationBuilder.DropForeignKey(
                name: "FK_SelectionValueLink_SelectionValue_SourceId",
                table: "SelectionValueLink");

            migrationBuilder.DropForeignKey(
                name: "FK_SelectionValueLink_SelectionValue_TargetId",
                table: "SelectionValueLink");

            migrationBuilder.DropPrimaryKey(
                name: "PK_SelectionValueLink",
                table: "SelectionValueLink");

            migrationBuilder.RenameTable(
                name: "SelectionValueLink",
                newName: "SelectionValueDependency");

            migrationBuilder.RenameIndex(
                name: "IX_SelectionValueLink_SourceId",
                table: "SelectionValueDependency",
                newName: "IX_SelectionValueDependency_SourceId");

            migrationBuilder.RenameIndex(
                name: "IX_SelectionValueLink_TargetId",
                table: "SelectionValueDependency",
                newName: "IX_SelectionValueDependency_TargetId");

            migrationBuilder.AddPrimaryKey(
                name: "PK_SelectionValueDependency",
                table: "SelectionValueDependency",
                column: "Id");

            migrationBuilder.AddForeignKey(
                name: "FK_SelectionValueDependency_SelectionValue_SourceId",
                table: "SelectionValueDependency",
                column: "SourceId",
                principalTable: "SelectionValue",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            migrationBuilder.AddForeignKey(
                name: "FK_SelectionValueDependency_SelectionValue_TargetId",
                table: "SelectionValueDependency",
                column: "TargetId",
                principalTable: "SelectionValue",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // The key and index go before the column, since SQL Server refuses to drop a column
            // that they still use.
            migrationBuilder.DropForeignKey(
                name: "FK_FusionCatalogueVersion_Supplier_SupplierId",
                table: "FusionCatalogueVersion");

            migrationBuilder.DropIndex(
                name: "IX_FusionCatalogueVersion_SupplierId",
                table: "FusionCatalogueVersion");

            migrationBuilder.DropColumn(
                name: "SupplierId",
                table: "FusionCatalogueVersion");

            // Supplier is dropped last because SentDeliveryBatch and the FusionCatalogueVersion
            // key referenced it until they were removed above.
            migrationBuilder.DropTable(
                name: "Supplier");
        }
    }
}
