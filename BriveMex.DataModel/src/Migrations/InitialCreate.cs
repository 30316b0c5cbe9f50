/*
 * Builds the whole SQL Server schema through EF Core's MigrationBuilder. Up creates two int
 * sequences, then the tables with their identity keys and foreign keys, then the indexes. Down
 * removes the same objects in reverse dependency order. Each table is created only after every
 * table its inline foreign keys point at, because a key cannot refer to a table that does not
 * exist yet; Down drops dependents before their principals for the same reason. The nested
 * CreateTableActions class supplies the column lists for two join tables, which Up passes to
 * CreateTable as method groups. The delete rule chosen for each key (cascade, restrict or no
 * action) decides which deletes spread to other rows and which fail.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;

namespace BriveMex.DataModel.Migrations
{
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Creates the tables that Down drops, and the two number sequences that projects and
        /// orders draw their numbers from.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // An int sequence with EF Core's defaults of start 1 and step 1, so the first NEXT
            // VALUE FOR returns 1 and the next returns 2. No column default in Up reads from it,
            // so a value is drawn only when a query asks for the next one. The sequence does not
            // cycle, so asking past 2147483647 raises an error instead of wrapping around.
            migrationBuilder.CreateSequence<int>(
                name: "OrderNrSequence");

            // Same shape as OrderNrSequence but independent of it. Each sequence counts on its
            // own, so both can hand out 1. Project.Number and Order.Number are bigint, so any
            // value from an int sequence fits those columns without narrowing.
            migrationBuilder.CreateSequence<int>(
                name: "ProjectNrSequence");

            // Created early, together with the other tables that have no foreign keys, so that
            // later tables can point at it. Like almost every table here, its int Id carries the
            // SqlServer:Identity annotation "1, 1": seed 1 and step 1. The first row therefore
            // gets Id 1 and the next gets 2, and an insert that is rolled back still uses up its
            // number. Red, Green and Blue are tinyint, so each holds 0 to 255.
            migrationBuilder.CreateTable(
                name: "Color",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Description = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Red = table.Column<byte>(type: "tinyint", nullable: false),
                    Green = table.Column<byte>(type: "tinyint", nullable: false),
                    Blue = table.Column<byte>(type: "tinyint", nullable: false),
                    FusionId = table.Column<int>(type: "int", nullable: false),
                    FusionMaterialId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // SelectedSelectionValueColor.ColorId points at this key with cascade, so
                    // deleting a color also deletes those rows. FusionId and FusionMaterialId are
                    // required ints with no foreign key, so the database checks them against
                    // nothing.
                    table.PrimaryKey("PK_Color", x => x.Id);
                });

            // LinkedColorRef is a plain required int with no foreign key. The database accepts any
            // number in it, and deleting a Color row leaves the column unchanged.
            migrationBuilder.CreateTable(
                name: "ColorLink",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    LinkedColorRef = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // SelectionValueColorLink and SelectedSelectionValueColor both reference this
                    // key with cascade, so deleting a ColorLink row removes every row in those two
                    // tables that uses it.
                    table.PrimaryKey("PK_ColorLink", x => x.Id);
                });

            // The address is held in five Address_ columns, all nvarchar(max) and nullable;
            // CustomerUnit, Project and House carry the same set. Name, UnitName and CompanyId are
            // capped at 255 characters, so an insert with longer text fails. IsUserCompany is a
            // required bit with no default.
            migrationBuilder.CreateTable(
                name: "Customer",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Address_Street = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Index = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_PostOffice = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_City = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Country = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UnitName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CompanyId = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    IsUserCompany = table.Column<bool>(type: "bit", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // CustomerUnit, User and Order reference this key with cascade. Deleting a
                    // customer therefore removes its units, users and orders, and through Order it
                    // also removes their pricing rows and designs. A DeliveryBatch row whose
                    // InstallationCustomerId names the customer makes the delete fail, because
                    // that key has no delete action.
                    table.PrimaryKey("PK_Customer", x => x.Id);
                });

            // Key is the only required text column. EF's SQL Server generator brackets every
            // identifier, so the columns Key and Order, and the tables Order and User, work even
            // though they are keywords. ShowInGrids is a required bit with no default.
            migrationBuilder.CreateTable(
                name: "CustomField",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Key = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false),
                    Text = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    LocalizationUid = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    TableTypeText = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    ValueTypeText = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Order = table.Column<int>(type: "int", nullable: false),
                    DefaultValue = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    ShowInGrids = table.Column<bool>(type: "bit", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // CustomFieldEnumValue and CustomFieldValue reference this key with cascade,
                    // so a field takes its enum values and stored values with it when it is
                    // deleted. IX_KeyAndTableTypeText further down makes the pair of Key and
                    // TableTypeText unique.
                    table.PrimaryKey("PK_CustomField", x => x.Id);
                });

            // Data is varbinary(max), so the file bytes are stored in the row itself. Data may be
            // null, and so may the name, directory and hash.
            migrationBuilder.CreateTable(
                name: "FileData",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    FileName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    FileDirectory = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Hash = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // ReportTemplate and ImageData reference this key with cascade, and Design's
                    // two file keys reference it with no action. Deleting a file removes the
                    // templates and images built on it, but the delete fails while any design
                    // still names the file as its image file or ROM file.
                    table.PrimaryKey("PK_FileData", x => x.Id);
                });

            // This is the only table with an inline column list whose Id has no identity
            // annotation. Each insert must supply the Id, and PK_FusionCatalogue rejects a second
            // row with the same Id.
            migrationBuilder.CreateTable(
                name: "FusionCatalogue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // FusionCatalogueVersion points here with restrict and PricingGroupCondition
                    // with cascade. A catalogue that still has versions cannot be deleted; a
                    // catalogue that has only conditions takes those conditions with it.
                    table.PrimaryKey("PK_FusionCatalogue", x => x.Id);
                });

            // Three nvarchar(max) text columns, with no foreign keys to other tables and no
            // foreign keys from other tables pointing here.
            migrationBuilder.CreateTable(
                name: "FusionCustomField",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    GeneralTextTitle = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ValueSource = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ValueProperty = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FusionCustomField", x => x.Id);
                });

            // Type is an int that IX_Type later makes unique, so each value can appear only once:
            // a second row with Type 2 fails. Text is required and holds up to 255 characters.
            migrationBuilder.CreateTable(
                name: "PricingColumn",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Text = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PricingColumn", x => x.Id);
                });

            // Index is a plain int with no uniqueness, so two states may share a position. Project
            // references this table with restrict, so a state that any project still uses cannot
            // be deleted.
            migrationBuilder.CreateTable(
                name: "ProjectState",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Index = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectState", x => x.Id);
                });

            // Code is nvarchar(max) and HashCode is a separate column of up to 255 characters.
            // Nothing in the schema derives HashCode from Code or checks that the two agree.
            migrationBuilder.CreateTable(
                name: "Script",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    HashCode = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // PricingGroup.ScriptId points here with no delete action, so a script cannot
                    // be deleted while any pricing group still names it.
                    table.PrimaryKey("PK_Script", x => x.Id);
                });

            // Value and TypeFullName are both free text of at most 255 characters, and no
            // constraint ties one to the other.
            migrationBuilder.CreateTable(
                name: "ScriptVariable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    VariableName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    TypeFullName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // VariableValue.VariableId references this key with cascade, so deleting a
                    // variable removes every project value stored for it.
                    table.PrimaryKey("PK_ScriptVariable", x => x.Id);
                });

            // SettingType is a plain required int. Key gets the filtered unique index IX_Key, so
            // any number of rows may have a null Key, but two rows with Key "A" cannot both exist.
            migrationBuilder.CreateTable(
                name: "Settings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Key = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    SettingType = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Settings", x => x.Id);
                });

            // Text gets a filtered unique index later. Non-null tag texts must all differ, while
            // any number of tags may have a null Text.
            migrationBuilder.CreateTable(
                name: "Tag",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Text = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Tag", x => x.Id);
                });

            // The first table created with a foreign key. It comes after Customer so that
            // FK_CustomerUnit_Customer_CustomerId has a target table. CustomerId is required, so
            // every unit belongs to exactly one customer.
            migrationBuilder.CreateTable(
                name: "CustomerUnit",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Address_Street = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Index = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_PostOffice = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_City = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Country = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    CustomerId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Order.CustomerUnitId references this key with no delete action, so a unit
                    // cannot be deleted while an order still names it.
                    table.PrimaryKey("PK_CustomerUnit", x => x.Id);
                    // Cascade: deleting a customer deletes its units. If an order of another
                    // customer still names one of these units through CustomerUnitId, the delete
                    // fails, because that key has no delete action.
                    table.ForeignKey(
                        name: "FK_CustomerUnit_Customer_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created after Customer because of its required CustomerId. LastActivity is a
            // required datetime2 and IsLoggedIn a required bit, and neither has a default, so
            // every insert must set both.
            migrationBuilder.CreateTable(
                name: "User",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Username = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    FirstName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    LastName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    PasswordHash = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Email = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Phone = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    LastActivity = table.Column<DateTime>(type: "datetime2", nullable: false),
                    IsLoggedIn = table.Column<bool>(type: "bit", nullable: false),
                    CustomerId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Design.LockedById references this key with no delete action, so a user
                    // cannot be deleted while any design still names them in that column.
                    table.PrimaryKey("PK_User", x => x.Id);
                    // Cascade from Customer: deleting a customer deletes its users. That cascade
                    // fails if a design that survives the same delete is still locked by one of
                    // those users.
                    table.ForeignKey(
                        name: "FK_User_Customer_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Order is an int with no uniqueness, so two enum values of the same field may hold
            // the same position. Text, Value and LocalizationUid are all optional and capped at
            // 255 characters.
            migrationBuilder.CreateTable(
                name: "CustomFieldEnumValue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Text = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    LocalizationUid = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Order = table.Column<int>(type: "int", nullable: false),
                    CustomFieldId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomFieldEnumValue", x => x.Id);
                    // Cascade: removing a CustomField removes each of its enum values.
                    // IX_CustomFieldEnumValue_CustomFieldId further down indexes this column.
                    table.ForeignKey(
                        name: "FK_CustomFieldEnumValue_CustomField_CustomFieldId",
                        column: x => x.CustomFieldId,
                        principalTable: "CustomField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ReferenceId is a required int with no foreign key, so it can hold any number and the
            // database checks nothing about it. CustomFieldId, by contrast, is checked against
            // CustomField.
            migrationBuilder.CreateTable(
                name: "CustomFieldValue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    CustomFieldId = table.Column<int>(type: "int", nullable: false),
                    ReferenceId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomFieldValue", x => x.Id);
                    // Cascade: deleting a field deletes its stored values too, so no value row
                    // outlives its field.
                    table.ForeignKey(
                        name: "FK_CustomFieldValue_CustomField_CustomFieldId",
                        column: x => x.CustomFieldId,
                        principalTable: "CustomField",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FileId is required, so a FileData row must exist before a template can be inserted.
            // FileFormat is a plain int. RibbonGroup and RequiredSelectionType are free text of up
            // to 255 characters.
            migrationBuilder.CreateTable(
                name: "ReportTemplate",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    RibbonGroup = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    RequiredSelectionType = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    FileFormat = table.Column<int>(type: "int", nullable: false),
                    FileId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportTemplate", x => x.Id);
                    // Cascade from FileData: deleting the file deletes every template built on it.
                    table.ForeignKey(
                        name: "FK_ReportTemplate_FileData_FileId",
                        column: x => x.FileId,
                        principalTable: "FileData",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Number is bigint with no default and is made unique by IX_Number. IsActive defaults
            // to 1 when an insert leaves it out; Order.IsActive has no such default. Type is a
            // plain int.
            migrationBuilder.CreateTable(
                name: "Project",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Number = table.Column<long>(type: "bigint", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Address_Street = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Index = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_PostOffice = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_City = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Country = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsActive = table.Column<bool>(type: "bit", nullable: false, defaultValue: true),
                    ProjectStateId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // House, DeliveryBatch, Order, StyleCollection and VariableValue all reference
                    // Project with restrict. A project cannot be deleted while any row in those
                    // tables still points at it.
                    table.PrimaryKey("PK_Project", x => x.Id);
                    // Restrict: a ProjectState that is still in use cannot be deleted. Deleting a
                    // project leaves its state row alone.
                    table.ForeignKey(
                        name: "FK_Project_ProjectState_ProjectStateId",
                        column: x => x.ProjectStateId,
                        principalTable: "ProjectState",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The percent columns use decimal(19,4): four digits after the point and up to fifteen
            // before, so 12.5 is stored as 12.5000 and any extra fraction digits are lost.
            // ParentId and ScriptId are nullable; a group with a null ParentId has no parent
            // group.
            migrationBuilder.CreateTable(
                name: "PricingGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    PurchaseDiscountPercent = table.Column<decimal>(type: "decimal(19,4)", nullable: false),
                    GrossProfitPercent = table.Column<decimal>(type: "decimal(19,4)", nullable: false),
                    Order = table.Column<int>(type: "int", nullable: false),
                    IsCategoryOnly = table.Column<bool>(type: "bit", nullable: false),
                    ParentId = table.Column<int>(type: "int", nullable: true),
                    ScriptId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Neither key below has a delete action, so a group cannot be deleted while it
                    // has child groups. Its PricingGroupCondition and PricingRow rows are deleted
                    // along with it through their own cascades.
                    table.PrimaryKey("PK_PricingGroup", x => x.Id);
                    // Self reference: ParentId names another PricingGroup row. Because this key
                    // has no delete action, child groups must be removed, or given another parent,
                    // before their parent can be deleted.
                    table.ForeignKey(
                        name: "FK_PricingGroup_PricingGroup_ParentId",
                        column: x => x.ParentId,
                        principalTable: "PricingGroup",
                        principalColumn: "Id");
                    // ScriptId may be null. When it is set, the script must exist, and it cannot
                    // be deleted while this group still names it.
                    table.ForeignKey(
                        name: "FK_PricingGroup_Script_ScriptId",
                        column: x => x.ScriptId,
                        principalTable: "Script",
                        principalColumn: "Id");
                });

            // UniqueCatalogueId names a FusionCatalogue row. Its index is not unique, so several
            // versions can belong to one catalogue. IsArchived is a required bit with no default.
            migrationBuilder.CreateTable(
                name: "FusionCatalogueVersion",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Version = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    IsArchived = table.Column<bool>(type: "bit", nullable: false),
                    UniqueCatalogueId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // ImageData and PrimaryType reference this key with cascade; Style also uses
                    // cascade; SelectionType and UnitType use restrict. A version therefore cannot
                    // be deleted while any selection type or unit type still uses it.
                    table.PrimaryKey("PK_FusionCatalogueVersion", x => x.Id);
                    // Restrict: a catalogue that has any version cannot be deleted.
                    table.ForeignKey(
                        name: "FK_FusionCatalogueVersion_FusionCatalogue_UniqueCatalogueId",
                        column: x => x.UniqueCatalogueId,
                        principalTable: "FusionCatalogue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // DateTimeFrom and DateTimeTo are required, DeliveryDate may be null, and Color holds
            // at most 9 characters. AssignedToEmployeeId is a nullable int with no foreign key.
            // Stage is a plain int.
            migrationBuilder.CreateTable(
                name: "DeliveryBatch",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DateTimeFrom = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DateTimeTo = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DeliveryDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    PlannedApartments = table.Column<int>(type: "int", nullable: false),
                    IsDelivered = table.Column<bool>(type: "bit", nullable: false),
                    AssignedToEmployeeId = table.Column<int>(type: "int", nullable: true),
                    InstallationCustomerId = table.Column<int>(type: "int", nullable: true),
                    Comment = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Color = table.Column<string>(type: "nvarchar(9)", maxLength: 9, nullable: true),
                    IsPreOrder = table.Column<bool>(type: "bit", nullable: false),
                    Stage = table.Column<int>(type: "int", nullable: false),
                    DeliveryStreetAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeliveryIndex = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeliveryCity = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DeliveryCountry = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // ApartmentDesign.DeliveryBatchId references this key with no delete action,
                    // so a batch cannot be deleted while any ApartmentDesign row still names it.
                    table.PrimaryKey("PK_DeliveryBatch", x => x.Id);
                    // No delete action: a customer named here as the installation customer cannot
                    // be deleted while this batch exists. The column is nullable, so batches
                    // without one do not block any delete.
                    table.ForeignKey(
                        name: "FK_DeliveryBatch_Customer_InstallationCustomerId",
                        column: x => x.InstallationCustomerId,
                        principalTable: "Customer",
                        principalColumn: "Id");
                    // Restrict: a project cannot be deleted while it has delivery batches.
                    table.ForeignKey(
                        name: "FK_DeliveryBatch_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each house belongs to one project through its required ProjectId. Apartments hang
            // off a house with cascade.
            migrationBuilder.CreateTable(
                name: "House",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Address_Street = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Index = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_PostOffice = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_City = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Address_Country = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_House", x => x.Id);
                    // Restrict from Project, while Apartment cascades from House. Deleting a house
                    // removes its apartments and, through them, their ApartmentDesign rows, but a
                    // project can be deleted only after all its houses are gone.
                    table.ForeignKey(
                        name: "FK_House_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Number is bigint, and no unique index is created for it, unlike Project.Number, so
            // two orders may share a number. CustomerId and ProjectId are required and
            // CustomerUnitId is optional. IsActive has no default.
            migrationBuilder.CreateTable(
                name: "Order",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Stage = table.Column<int>(type: "int", nullable: false),
                    Number = table.Column<long>(type: "bigint", nullable: false),
                    Site = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    SiteNumber = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    IsExtraOrder = table.Column<bool>(type: "bit", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    CustomerId = table.Column<int>(type: "int", nullable: false),
                    CustomerUnitId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // PricingRow and Design reference this key with cascade. Deleting an order
                    // removes its pricing rows and its designs, and through Design also their
                    // units and apartment links.
                    table.PrimaryKey("PK_Order", x => x.Id);
                    // No delete action: a customer unit named by an order cannot be deleted on its
                    // own while that order exists.
                    table.ForeignKey(
                        name: "FK_Order_CustomerUnit_CustomerUnitId",
                        column: x => x.CustomerUnitId,
                        principalTable: "CustomerUnit",
                        principalColumn: "Id");
                    // Cascade from Customer: deleting a customer deletes its orders and everything
                    // that cascades from them.
                    table.ForeignKey(
                        name: "FK_Order_Customer_CustomerId",
                        column: x => x.CustomerId,
                        principalTable: "Customer",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict: deleting a project fails while it still has orders, so the orders
                    // must be deleted or moved first.
                    table.ForeignKey(
                        name: "FK_Order_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each style collection belongs to one project. Design and Style point at it through
            // nullable keys with no delete action.
            migrationBuilder.CreateTable(
                name: "StyleCollection",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StyleCollection", x => x.Id);
                    // Restrict: a project cannot be deleted while it has style collections.
                    table.ForeignKey(
                        name: "FK_StyleCollection_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Links a project to a script variable and holds a value of up to 255 characters. No
            // unique index covers the pair, so one project may hold several values for the same
            // variable.
            migrationBuilder.CreateTable(
                name: "VariableValue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    ProjectId = table.Column<int>(type: "int", nullable: false),
                    VariableId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VariableValue", x => x.Id);
                    // Restrict from Project and cascade from ScriptVariable (below). Deleting a
                    // variable removes its values, but deleting a project fails while any value
                    // still belongs to it.
                    table.ForeignKey(
                        name: "FK_VariableValue_Project_ProjectId",
                        column: x => x.ProjectId,
                        principalTable: "Project",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_VariableValue_ScriptVariable_VariableId",
                        column: x => x.VariableId,
                        principalTable: "ScriptVariable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Priority is a plain int, ReportCategory a tinyint from 0 to 255, and OrderCodeRegex
            // free text of any length. DltTypeId, DltEntryId, PrimaryTypeFusionId and
            // SecondaryTypeFusionId are nullable ints with no foreign keys, so the database checks
            // none of them.
            migrationBuilder.CreateTable(
                name: "PricingGroupCondition",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Description = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    GeneralNumber = table.Column<int>(type: "int", nullable: false),
                    ReportCategory = table.Column<byte>(type: "tinyint", nullable: false),
                    Priority = table.Column<int>(type: "int", nullable: false),
                    OrderCodeRegex = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UniqueCatalogueId = table.Column<int>(type: "int", nullable: false),
                    PricingGroupId = table.Column<int>(type: "int", nullable: false),
                    DltTypeId = table.Column<int>(type: "int", nullable: true),
                    DltEntryId = table.Column<int>(type: "int", nullable: true),
                    PrimaryTypeFusionId = table.Column<int>(type: "int", nullable: true),
                    SecondaryTypeFusionId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PricingGroupCondition", x => x.Id);
                    // Cascade directly from FusionCatalogue, while FusionCatalogueVersion uses
                    // restrict on the same principal. The catalogue can only be deleted once it
                    // has no versions left, and its conditions then go with it.
                    table.ForeignKey(
                        name: "FK_PricingGroupCondition_FusionCatalogue_UniqueCatalogueId",
                        column: x => x.UniqueCatalogueId,
                        principalTable: "FusionCatalogue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from PricingGroup: removing a group removes its conditions.
                    table.ForeignKey(
                        name: "FK_PricingGroupCondition_PricingGroup_PricingGroupId",
                        column: x => x.PricingGroupId,
                        principalTable: "PricingGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FileId and FusionCatalogueVersionId are both required, so a file row and a catalogue
            // version row must exist before an image row can be inserted. Type is a plain int.
            migrationBuilder.CreateTable(
                name: "ImageData",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Description = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    FusionCatalogueVersionId = table.Column<int>(type: "int", nullable: false),
                    FileId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImageData", x => x.Id);
                    // Cascade from FileData: deleting the file deletes the image row.
                    // UnitType.IconId points at ImageData with no delete action, so that delete
                    // fails while a unit type still uses the image as its icon.
                    table.ForeignKey(
                        name: "FK_ImageData_FileData_FileId",
                        column: x => x.FileId,
                        principalTable: "FileData",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from FusionCatalogueVersion: deleting a version removes its images,
                    // and that delete fails the same way if a unit type still uses one of them as
                    // its icon.
                    table.ForeignKey(
                        name: "FK_ImageData_FusionCatalogueVersion_FusionCatalogueVersionId",
                        column: x => x.FusionCatalogueVersionId,
                        principalTable: "FusionCatalogueVersion",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores a FusionId for each catalogue version. No unique index covers FusionId, alone
            // or together with the version.
            migrationBuilder.CreateTable(
                name: "PrimaryType",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    FusionId = table.Column<int>(type: "int", nullable: false),
                    FusionCatalogueVersionId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PrimaryType", x => x.Id);
                    // Cascade: deleting a catalogue version deletes its primary types, and through
                    // SecondaryType's own cascade, their secondary types as well.
                    table.ForeignKey(
                        name: "FK_PrimaryType_FusionCatalogueVersion_FusionCatalogueVersionId",
                        column: x => x.FusionCatalogueVersionId,
                        principalTable: "FusionCatalogueVersion",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SortSequence is a float, so it can hold fractional positions such as 1.5.
            // FusionCatalogueId holds a FusionCatalogueVersion Id, as the key below shows.
            // DltTypeId is a required int with no foreign key.
            migrationBuilder.CreateTable(
                name: "SelectionType",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    SortSequence = table.Column<double>(type: "float", nullable: false),
                    DltTypeId = table.Column<int>(type: "int", nullable: false),
                    FusionCatalogueId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelectionType", x => x.Id);
                    // Restrict: a catalogue version cannot be deleted while it has selection
                    // types.
                    table.ForeignKey(
                        name: "FK_SelectionType_FusionCatalogueVersion_FusionCatalogueId",
                        column: x => x.FusionCatalogueId,
                        principalTable: "FusionCatalogueVersion",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Floor is a required int and InitialDeliveryDate is an optional date. Identifier is
            // nvarchar(max), so it has no length cap, unlike Stair.
            migrationBuilder.CreateTable(
                name: "Apartment",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Floor = table.Column<int>(type: "int", nullable: false),
                    Stair = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Identifier = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    InitialDeliveryDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    HouseId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Apartment", x => x.Id);
                    // Cascade from House: deleting a house removes its apartments, and the
                    // ApartmentDesign rows for those apartments follow through their own cascade.
                    table.ForeignKey(
                        name: "FK_Apartment_House_HouseId",
                        column: x => x.HouseId,
                        principalTable: "House",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The percent columns differ in precision. Purchase discount and gross profit are
            // decimal(29,20): twenty digits after the point and nine before. Sale discount is
            // decimal(19,4). A value such as 0.123456 is kept exactly in the first two columns but
            // keeps only four fraction digits in the third.
            migrationBuilder.CreateTable(
                name: "PricingRow",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PurchaseDiscountPercent = table.Column<decimal>(type: "decimal(29,20)", nullable: false),
                    GrossProfitPercent = table.Column<decimal>(type: "decimal(29,20)", nullable: false),
                    SaleDiscountPercent = table.Column<decimal>(type: "decimal(19,4)", nullable: false),
                    OrderId = table.Column<int>(type: "int", nullable: false),
                    PricingGroupId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // OrderId is required and PricingGroupId is optional. IX_OrderAndPricingGroup
                    // later allows only one row for each pair of order and non-null group.
                    table.PrimaryKey("PK_PricingRow", x => x.Id);
                    // Cascade from Order: an order's pricing rows are deleted with it.
                    table.ForeignKey(
                        name: "FK_PricingRow_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from PricingGroup even though PricingGroupId is nullable: deleting a
                    // group deletes every pricing row that names it instead of setting the column
                    // to null.
                    table.ForeignKey(
                        name: "FK_PricingRow_PricingGroup_PricingGroupId",
                        column: x => x.PricingGroupId,
                        principalTable: "PricingGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // UpdatedDate is required alongside CreatedDate and ModifiedDate. Quantity is nullable
            // next to the required IsAutoQuantity bit. Comment holds up to 4000 characters.
            migrationBuilder.CreateTable(
                name: "Design",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Quantity = table.Column<int>(type: "int", nullable: true),
                    IsAutoQuantity = table.Column<bool>(type: "bit", nullable: false),
                    Comment = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true),
                    OrderId = table.Column<int>(type: "int", nullable: false),
                    StyleCollectionId = table.Column<int>(type: "int", nullable: true),
                    RomFileId = table.Column<int>(type: "int", nullable: true),
                    ImageFileId = table.Column<int>(type: "int", nullable: true),
                    LockedById = table.Column<int>(type: "int", nullable: true),
                    UpdatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Unit and ApartmentDesign reference this key with cascade, so deleting a
                    // design removes its units and apartment links.
                    table.PrimaryKey("PK_Design", x => x.Id);
                    // No delete action: a FileData row used as a design's image cannot be deleted
                    // while that design still names it. IX_Design_ImageFileId is not unique, so
                    // several designs may share one image file.
                    table.ForeignKey(
                        name: "FK_Design_FileData_ImageFileId",
                        column: x => x.ImageFileId,
                        principalTable: "FileData",
                        principalColumn: "Id");
                    // No delete action, like the image key. Unlike the image key, IX_RomFileId
                    // makes each ROM file belong to at most one design.
                    table.ForeignKey(
                        name: "FK_Design_FileData_RomFileId",
                        column: x => x.RomFileId,
                        principalTable: "FileData",
                        principalColumn: "Id");
                    // Cascade from Order: deleting an order deletes its designs and everything
                    // that cascades from them.
                    table.ForeignKey(
                        name: "FK_Design_Order_OrderId",
                        column: x => x.OrderId,
                        principalTable: "Order",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Optional and with no delete action: a style collection cannot be deleted
                    // while a design still uses it.
                    table.ForeignKey(
                        name: "FK_Design_StyleCollection_StyleCollectionId",
                        column: x => x.StyleCollectionId,
                        principalTable: "StyleCollection",
                        principalColumn: "Id");
                    // LockedById may be null. When it is set, the User row must exist and cannot
                    // be deleted until the column is cleared.
                    table.ForeignKey(
                        name: "FK_Design_User_LockedById",
                        column: x => x.LockedById,
                        principalTable: "User",
                        principalColumn: "Id");
                });

            // Order here is a plain int. FusionCatalogueId again holds a FusionCatalogueVersion
            // Id, and StyleCollectionId is optional.
            migrationBuilder.CreateTable(
                name: "Style",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Order = table.Column<int>(type: "int", nullable: false),
                    FusionCatalogueId = table.Column<int>(type: "int", nullable: false),
                    StyleCollectionId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // SelectedSelectionValue and Unit reference this key with cascade, so deleting
                    // a style removes the values it has selected and the units that use it.
                    table.PrimaryKey("PK_Style", x => x.Id);
                    // Cascade from FusionCatalogueVersion: a version's styles are deleted with it.
                    // The version itself sits under restrict from SelectionType and UnitType, so
                    // this cascade can only run once those rows are gone.
                    table.ForeignKey(
                        name: "FK_Style_FusionCatalogueVersion_FusionCatalogueId",
                        column: x => x.FusionCatalogueId,
                        principalTable: "FusionCatalogueVersion",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Optional and with no delete action: a style collection cannot be deleted
                    // while it still has styles.
                    table.ForeignKey(
                        name: "FK_Style_StyleCollection_StyleCollectionId",
                        column: x => x.StyleCollectionId,
                        principalTable: "StyleCollection",
                        principalColumn: "Id");
                });

            // Each secondary type belongs to one PrimaryType. UnitType.TypeId points here with no
            // delete action.
            migrationBuilder.CreateTable(
                name: "SecondaryType",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    FusionId = table.Column<int>(type: "int", nullable: false),
                    PrimaryTypeId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SecondaryType", x => x.Id);
                    // Cascade from PrimaryType: deleting a primary type deletes its secondary
                    // types, and that delete fails if a unit type still names one of them through
                    // TypeId.
                    table.ForeignKey(
                        name: "FK_SecondaryType_PrimaryType_PrimaryTypeId",
                        column: x => x.PrimaryTypeId,
                        principalTable: "PrimaryType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FixedPrice is a nullable float, so a null price and a price of 0 are stored as
            // different values. DltEntryId is a required int with no foreign key.
            migrationBuilder.CreateTable(
                name: "SelectionValue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Value = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    FixedPrice = table.Column<double>(type: "float", nullable: true),
                    PriceGroupName = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    DltEntryId = table.Column<int>(type: "int", nullable: false),
                    SelectionTypeId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // SelectedSelectionValue, SelectionValueColorLink and SelectionValueDependency
                    // all reference this key with restrict, so a value cannot be deleted while any
                    // of them still uses it.
                    table.PrimaryKey("PK_SelectionValue", x => x.Id);
                    // Restrict: a selection type cannot be deleted while it still has values.
                    table.ForeignKey(
                        name: "FK_SelectionValue_SelectionType_SelectionTypeId",
                        column: x => x.SelectionTypeId,
                        principalTable: "SelectionType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Links an apartment to a design, with an optional DeliveryBatchId. InstallationStatus
            // is a plain int, InstallationDate may be null, and AssignedToEmployeeId has no
            // foreign key. No unique index covers the apartment and design pair, so the same pair
            // may appear twice.
            migrationBuilder.CreateTable(
                name: "ApartmentDesign",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DeliveryOrder = table.Column<int>(type: "int", nullable: false),
                    InstallationStatus = table.Column<int>(type: "int", nullable: false),
                    InstallationDate = table.Column<DateTime>(type: "datetime2", nullable: true),
                    IsCheckedOut = table.Column<bool>(type: "bit", nullable: false),
                    ApartmentId = table.Column<int>(type: "int", nullable: false),
                    DesignId = table.Column<int>(type: "int", nullable: false),
                    DeliveryBatchId = table.Column<int>(type: "int", nullable: true),
                    AssignedToEmployeeId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApartmentDesign", x => x.Id);
                    // Cascade from Apartment: removing an apartment removes its links to designs.
                    table.ForeignKey(
                        name: "FK_ApartmentDesign_Apartment_ApartmentId",
                        column: x => x.ApartmentId,
                        principalTable: "Apartment",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // No delete action: a delivery batch cannot be deleted while linked rows here
                    // still name it.
                    table.ForeignKey(
                        name: "FK_ApartmentDesign_DeliveryBatch_DeliveryBatchId",
                        column: x => x.DeliveryBatchId,
                        principalTable: "DeliveryBatch",
                        principalColumn: "Id");
                    // Cascade from Design: deleting a design removes its apartment links.
                    table.ForeignKey(
                        name: "FK_ApartmentDesign_Design_DesignId",
                        column: x => x.DesignId,
                        principalTable: "Design",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Depends on four tables: FusionCatalogueVersion and SelectionType with restrict,
            // ImageData and SecondaryType with no delete action. The three unit counts are floats,
            // so values such as 0.5 are allowed. GeneralNumber is a required int.
            migrationBuilder.CreateTable(
                name: "UnitType",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Code = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    InstallUnits = table.Column<double>(type: "float", nullable: false),
                    ManufacturingUnits = table.Column<double>(type: "float", nullable: false),
                    CargoUnits = table.Column<double>(type: "float", nullable: false),
                    GeneralNumber = table.Column<int>(type: "int", nullable: false),
                    PricingTypeId = table.Column<int>(type: "int", nullable: true),
                    IconId = table.Column<int>(type: "int", nullable: true),
                    FusionCatalogueId = table.Column<int>(type: "int", nullable: false),
                    TypeId = table.Column<int>(type: "int", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Unit references this key with cascade, so deleting a unit type deletes every
                    // unit of that type in every design.
                    table.PrimaryKey("PK_UnitType", x => x.Id);
                    // Restrict: a catalogue version cannot be deleted while any unit type still
                    // names it in FusionCatalogueId.
                    table.ForeignKey(
                        name: "FK_UnitType_FusionCatalogueVersion_FusionCatalogueId",
                        column: x => x.FusionCatalogueId,
                        principalTable: "FusionCatalogueVersion",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // IconId is optional. The image it names cannot be deleted while the column is
                    // set.
                    table.ForeignKey(
                        name: "FK_UnitType_ImageData_IconId",
                        column: x => x.IconId,
                        principalTable: "ImageData",
                        principalColumn: "Id");
                    // TypeId is optional and points at SecondaryType, not at PrimaryType.
                    table.ForeignKey(
                        name: "FK_UnitType_SecondaryType_TypeId",
                        column: x => x.TypeId,
                        principalTable: "SecondaryType",
                        principalColumn: "Id");
                    // PricingTypeId is nullable but has an explicit restrict rule: a selection
                    // type used as a pricing type cannot be deleted.
                    table.ForeignKey(
                        name: "FK_UnitType_SelectionType_PricingTypeId",
                        column: x => x.PricingTypeId,
                        principalTable: "SelectionType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Pairs a Style with a SelectionValue. Both keys are required, and no unique index
            // covers the pair, so a style may hold the same value twice.
            migrationBuilder.CreateTable(
                name: "SelectedSelectionValue",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StyleId = table.Column<int>(type: "int", nullable: false),
                    ValueId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // SelectedSelectionValueColor references this key with cascade, so deleting a
                    // selected value also removes its colors.
                    table.PrimaryKey("PK_SelectedSelectionValue", x => x.Id);
                    // Restrict: a selection value cannot be deleted while any style has it
                    // selected.
                    table.ForeignKey(
                        name: "FK_SelectedSelectionValue_SelectionValue_ValueId",
                        column: x => x.ValueId,
                        principalTable: "SelectionValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade from Style: deleting a style removes its selected values and,
                    // through the next table's cascade, their colors.
                    table.ForeignKey(
                        name: "FK_SelectedSelectionValue_Style_StyleId",
                        column: x => x.StyleId,
                        principalTable: "Style",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Pairs a SelectionValue with a ColorLink. ColorSelectionValueColorLink carries a
            // SelectionValueColorLink_Id column, which is indexed at the end of Up.
            migrationBuilder.CreateTable(
                name: "SelectionValueColorLink",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SelectionValueId = table.Column<int>(type: "int", nullable: false),
                    ColorLinkId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelectionValueColorLink", x => x.Id);
                    // Cascade from ColorLink: deleting the link removes these pairings.
                    table.ForeignKey(
                        name: "FK_SelectionValueColorLink_ColorLink_ColorLinkId",
                        column: x => x.ColorLinkId,
                        principalTable: "ColorLink",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Restrict from SelectionValue: a value cannot be deleted until its color
                    // links have been removed.
                    table.ForeignKey(
                        name: "FK_SelectionValueColorLink_SelectionValue_SelectionValueId",
                        column: x => x.SelectionValueId,
                        principalTable: "SelectionValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Relates a source value and a target value, both from the SelectionValue table.
            // IsDependency and IsDefault are required bits with no defaults.
            migrationBuilder.CreateTable(
                name: "SelectionValueDependency",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    IsDependency = table.Column<bool>(type: "bit", nullable: false),
                    IsDefault = table.Column<bool>(type: "bit", nullable: false),
                    SourceId = table.Column<int>(type: "int", nullable: false),
                    TargetId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SelectionValueDependency", x => x.Id);
                    // Restrict, like the TargetId key below: a value that is the source of any
                    // dependency cannot be deleted. SQL Server does not allow both keys to
                    // cascade, because that would give two cascade paths from SelectionValue to
                    // this table.
                    table.ForeignKey(
                        name: "FK_SelectionValueDependency_SelectionValue_SourceId",
                        column: x => x.SourceId,
                        principalTable: "SelectionValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict: a value that is the target of any dependency cannot be deleted
                    // either. No constraint compares SourceId with TargetId, so both may hold the
                    // same Id.
                    table.ForeignKey(
                        name: "FK_SelectionValueDependency_SelectionValue_TargetId",
                        column: x => x.TargetId,
                        principalTable: "SelectionValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Position is held in Coordinates_X, _Y and _Z and size in Width, Length and Height,
            // all required floats. UnitPrice is decimal(19,4) and Amount is an int. Description
            // holds up to 4000 characters. Index and OrderCode are free text of up to 255
            // characters.
            migrationBuilder.CreateTable(
                name: "Unit",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Index = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    OrderCode = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    Description = table.Column<string>(type: "nvarchar(4000)", maxLength: 4000, nullable: true),
                    Coordinates_X = table.Column<double>(type: "float", nullable: false),
                    Coordinates_Y = table.Column<double>(type: "float", nullable: false),
                    Coordinates_Z = table.Column<double>(type: "float", nullable: false),
                    Width = table.Column<double>(type: "float", nullable: false),
                    Length = table.Column<double>(type: "float", nullable: false),
                    Height = table.Column<double>(type: "float", nullable: false),
                    SpecialDimensions = table.Column<bool>(type: "bit", nullable: false),
                    Amount = table.Column<int>(type: "int", nullable: false),
                    UnitPrice = table.Column<decimal>(type: "decimal(19,4)", nullable: false),
                    Handedness = table.Column<string>(type: "nvarchar(255)", maxLength: 255, nullable: true),
                    ReportCategory = table.Column<byte>(type: "tinyint", nullable: false),
                    AnnotationNumber = table.Column<int>(type: "int", nullable: false),
                    DesignId = table.Column<int>(type: "int", nullable: false),
                    StyleId = table.Column<int>(type: "int", nullable: false),
                    ParentId = table.Column<int>(type: "int", nullable: true),
                    UnitTypeId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Unit has four keys: to Design, Style and UnitType with cascade, and to
                    // itself through ParentId with no delete action.
                    table.PrimaryKey("PK_Unit", x => x.Id);
                    // Cascade from Design: a design's units are deleted with it.
                    table.ForeignKey(
                        name: "FK_Unit_Design_DesignId",
                        column: x => x.DesignId,
                        principalTable: "Design",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from Style: deleting a style deletes every unit that uses it, in
                    // every design.
                    table.ForeignKey(
                        name: "FK_Unit_Style_StyleId",
                        column: x => x.StyleId,
                        principalTable: "Style",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from UnitType: deleting a unit type deletes every unit of that type.
                    table.ForeignKey(
                        name: "FK_Unit_UnitType_UnitTypeId",
                        column: x => x.UnitTypeId,
                        principalTable: "UnitType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Self reference with no delete action: a unit that has child units cannot be
                    // deleted on its own. The children must be deleted first, or have their
                    // ParentId cleared. A null ParentId means the unit has no parent.
                    table.ForeignKey(
                        name: "FK_Unit_Unit_ParentId",
                        column: x => x.ParentId,
                        principalTable: "Unit",
                        principalColumn: "Id");
                });

            // Records a Color for a SelectedSelectionValue under a ColorLink. All three keys are
            // required and all three cascade.
            migrationBuilder.CreateTable(
                name: "SelectedSelectionValueColor",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SelectedSelectionValueId = table.Column<int>(type: "int", nullable: false),
                    ColorLinkId = table.Column<int>(type: "int", nullable: false),
                    ColorId = table.Column<int>(type: "int", nullable: false),
                    CreatedDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModifiedDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    // Deleting any one of the three referenced rows deletes this row as well.
                    table.PrimaryKey("PK_SelectedSelectionValueColor", x => x.Id);
                    // Cascade from ColorLink: removing a link drops every color chosen under it.
                    table.ForeignKey(
                        name: "FK_SelectedSelectionValueColor_ColorLink_ColorLinkId",
                        column: x => x.ColorLinkId,
                        principalTable: "ColorLink",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from Color: deleting a color drops every choice of it.
                    table.ForeignKey(
                        name: "FK_SelectedSelectionValueColor_Color_ColorId",
                        column: x => x.ColorId,
                        principalTable: "Color",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from SelectedSelectionValue, which in turn cascades from Style, so
                    // deleting a style reaches down to these rows.
                    table.ForeignKey(
                        name: "FK_SelectedSelectionValueColor_SelectedSelectionValue_SelectedSelectionValueId",
                        column: x => x.SelectedSelectionValueId,
                        principalTable: "SelectedSelectionValue",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unique over Key and TableTypeText, filtered to rows where TableTypeText is not null.
            // Two fields with Key "a" and TableTypeText "T" clash. Two fields with Key "a" and a
            // null TableTypeText do not, because those rows are left out of the index.
            migrationBuilder.CreateIndex(
                name: "IX_KeyAndTableTypeText",
                table: "CustomField",
                columns: new[] { "Key", "TableTypeText" },
                unique: true,
                filter: "[TableTypeText] IS NOT NULL");

            // Unique with no filter, since Type is non-null: every PricingColumn row has a
            // distinct Type.
            migrationBuilder.CreateIndex(
                name: "IX_Type",
                table: "PricingColumn",
                column: "Type",
                unique: true);

            // The filter keeps null keys out of the index. Without it, SQL Server treats nulls as
            // equal in a unique index and would allow only one row with a null Key.
            migrationBuilder.CreateIndex(
                name: "IX_Key",
                table: "Settings",
                column: "Key",
                unique: true,
                filter: "[Key] IS NOT NULL");

            // Same pattern as IX_Key: non-null texts must all differ, and any number of tags may
            // have a null Text.
            migrationBuilder.CreateIndex(
                name: "IX_Text",
                table: "Tag",
                column: "Text",
                unique: true,
                filter: "[Text] IS NOT NULL");

            // Plain index on the foreign key column. It speeds up looking up a customer's units
            // and the check SQL Server makes when a customer is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_CustomerUnit_CustomerId",
                table: "CustomerUnit",
                column: "CustomerId");

            // Index on the User foreign key column, used the same way when users are looked up or
            // cascaded by customer.
            migrationBuilder.CreateIndex(
                name: "IX_User_CustomerId",
                table: "User",
                column: "CustomerId");

            // Indexes the CustomFieldId key, so the cascade from a deleted field finds its enum
            // values without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_CustomFieldEnumValue_CustomFieldId",
                table: "CustomFieldEnumValue",
                column: "CustomFieldId");

            // Same role for CustomFieldValue's key column.
            migrationBuilder.CreateIndex(
                name: "IX_CustomFieldValue_CustomFieldId",
                table: "CustomFieldValue",
                column: "CustomFieldId");

            // Not unique, so several templates may share one file.
            migrationBuilder.CreateIndex(
                name: "IX_ReportTemplate_FileId",
                table: "ReportTemplate",
                column: "FileId");

            // Non-unique index on IsActive, a bit column, so it can only tell active projects from
            // inactive ones.
            migrationBuilder.CreateIndex(
                name: "IX_IsActive",
                table: "Project",
                column: "IsActive");

            // Unique with no filter, since Number is non-null: two projects with Number 1001
            // cannot both exist.
            migrationBuilder.CreateIndex(
                name: "IX_Number",
                table: "Project",
                column: "Number",
                unique: true);

            // Supports the restrict check when a ProjectState is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Project_ProjectStateId",
                table: "Project",
                column: "ProjectStateId");

            // Indexes the self reference, so finding a group's children does not scan the table.
            migrationBuilder.CreateIndex(
                name: "IX_PricingGroup_ParentId",
                table: "PricingGroup",
                column: "ParentId");

            migrationBuilder.CreateIndex(
                name: "IX_PricingGroup_ScriptId",
                table: "PricingGroup",
                column: "ScriptId");

            // Not unique, which is what lets a catalogue have several versions.
            migrationBuilder.CreateIndex(
                name: "IX_FusionCatalogueVersion_UniqueCatalogueId",
                table: "FusionCatalogueVersion",
                column: "UniqueCatalogueId");

            // The column is nullable, so rows with a null value are indexed too but never match a
            // customer.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryBatch_InstallationCustomerId",
                table: "DeliveryBatch",
                column: "InstallationCustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_DeliveryBatch_ProjectId",
                table: "DeliveryBatch",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_House_ProjectId",
                table: "House",
                column: "ProjectId");

            // These three Order indexes back its three foreign keys: to Customer, CustomerUnit and
            // Project.
            migrationBuilder.CreateIndex(
                name: "IX_Order_CustomerId",
                table: "Order",
                column: "CustomerId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_CustomerUnitId",
                table: "Order",
                column: "CustomerUnitId");

            migrationBuilder.CreateIndex(
                name: "IX_Order_ProjectId",
                table: "Order",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_StyleCollection_ProjectId",
                table: "StyleCollection",
                column: "ProjectId");

            // The two VariableValue indexes are separate and neither is unique, so neither one
            // limits a project to a single value per variable.
            migrationBuilder.CreateIndex(
                name: "IX_VariableValue_ProjectId",
                table: "VariableValue",
                column: "ProjectId");

            migrationBuilder.CreateIndex(
                name: "IX_VariableValue_VariableId",
                table: "VariableValue",
                column: "VariableId");

            // Backs the cascade from PricingGroup into conditions.
            migrationBuilder.CreateIndex(
                name: "IX_PricingGroupCondition_PricingGroupId",
                table: "PricingGroupCondition",
                column: "PricingGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_PricingGroupCondition_UniqueCatalogueId",
                table: "PricingGroupCondition",
                column: "UniqueCatalogueId");

            migrationBuilder.CreateIndex(
                name: "IX_ImageData_FileId",
                table: "ImageData",
                column: "FileId");

            migrationBuilder.CreateIndex(
                name: "IX_ImageData_FusionCatalogueVersionId",
                table: "ImageData",
                column: "FusionCatalogueVersionId");

            // Backs the cascade from FusionCatalogueVersion into primary types.
            migrationBuilder.CreateIndex(
                name: "IX_PrimaryType_FusionCatalogueVersionId",
                table: "PrimaryType",
                column: "FusionCatalogueVersionId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectionType_FusionCatalogueId",
                table: "SelectionType",
                column: "FusionCatalogueId");

            migrationBuilder.CreateIndex(
                name: "IX_Apartment_HouseId",
                table: "Apartment",
                column: "HouseId");

            // Unique over OrderId and PricingGroupId, filtered to rows that have a group. Order 5
            // may hold one row for group 3 and any number of rows with no group; a second row for
            // order 5 and group 3 fails.
            migrationBuilder.CreateIndex(
                name: "IX_OrderAndPricingGroup",
                table: "PricingRow",
                columns: new[] { "OrderId", "PricingGroupId" },
                unique: true,
                filter: "[PricingGroupId] IS NOT NULL");

            // A separate index on PricingGroupId alone. The composite index leads with OrderId, so
            // it does not serve lookups or cascades by group.
            migrationBuilder.CreateIndex(
                name: "IX_PricingRow_PricingGroupId",
                table: "PricingRow",
                column: "PricingGroupId");

            migrationBuilder.CreateIndex(
                name: "IX_Design_ImageFileId",
                table: "Design",
                column: "ImageFileId");

            migrationBuilder.CreateIndex(
                name: "IX_Design_LockedById",
                table: "Design",
                column: "LockedById");

            migrationBuilder.CreateIndex(
                name: "IX_Design_OrderId",
                table: "Design",
                column: "OrderId");

            migrationBuilder.CreateIndex(
                name: "IX_Design_StyleCollectionId",
                table: "Design",
                column: "StyleCollectionId");

            // Unique and filtered: each non-null RomFileId appears on at most one design, while
            // any number of designs may have none. IX_Design_ImageFileId, by contrast, is not
            // unique.
            migrationBuilder.CreateIndex(
                name: "IX_RomFileId",
                table: "Design",
                column: "RomFileId",
                unique: true,
                filter: "[RomFileId] IS NOT NULL");

            // Backs the cascade from FusionCatalogueVersion into styles.
            migrationBuilder.CreateIndex(
                name: "IX_Style_FusionCatalogueId",
                table: "Style",
                column: "FusionCatalogueId");

            migrationBuilder.CreateIndex(
                name: "IX_Style_StyleCollectionId",
                table: "Style",
                column: "StyleCollectionId");

            migrationBuilder.CreateIndex(
                name: "IX_SecondaryType_PrimaryTypeId",
                table: "SecondaryType",
                column: "PrimaryTypeId");

            // Backs the restrict check when a selection type is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_SelectionValue_SelectionTypeId",
                table: "SelectionValue",
                column: "SelectionTypeId");

            // The three ApartmentDesign indexes are each on a single column; none is unique.
            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesign_ApartmentId",
                table: "ApartmentDesign",
                column: "ApartmentId");

            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesign_DeliveryBatchId",
                table: "ApartmentDesign",
                column: "DeliveryBatchId");

            migrationBuilder.CreateIndex(
                name: "IX_ApartmentDesign_DesignId",
                table: "ApartmentDesign",
                column: "DesignId");

            // The four UnitType indexes back its four keys; none is unique, so many unit types may
            // share an icon, a type or a pricing type.
            migrationBuilder.CreateIndex(
                name: "IX_UnitType_FusionCatalogueId",
                table: "UnitType",
                column: "FusionCatalogueId");

            migrationBuilder.CreateIndex(
                name: "IX_UnitType_IconId",
                table: "UnitType",
                column: "IconId");

            migrationBuilder.CreateIndex(
                name: "IX_UnitType_PricingTypeId",
                table: "UnitType",
                column: "PricingTypeId");

            migrationBuilder.CreateIndex(
                name: "IX_UnitType_TypeId",
                table: "UnitType",
                column: "TypeId");

            // Separate, non-unique indexes on StyleId and ValueId; neither stops a style from
            // selecting the same value twice.
            migrationBuilder.CreateIndex(
                name: "IX_SelectedSelectionValue_StyleId",
                table: "SelectedSelectionValue",
                column: "StyleId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectedSelectionValue_ValueId",
                table: "SelectedSelectionValue",
                column: "ValueId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectionValueColorLink_ColorLinkId",
                table: "SelectionValueColorLink",
                column: "ColorLinkId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectionValueColorLink_SelectionValueId",
                table: "SelectionValueColorLink",
                column: "SelectionValueId");

            // SourceId and TargetId each get their own index, so restrict checks on either side of
            // a dependency find their rows quickly.
            migrationBuilder.CreateIndex(
                name: "IX_SelectionValueDependency_SourceId",
                table: "SelectionValueDependency",
                column: "SourceId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectionValueDependency_TargetId",
                table: "SelectionValueDependency",
                column: "TargetId");

            // The four Unit indexes cover Design, ParentId, Style and UnitType; the cascades from
            // design, style and unit type each use one of them.
            migrationBuilder.CreateIndex(
                name: "IX_Unit_DesignId",
                table: "Unit",
                column: "DesignId");

            migrationBuilder.CreateIndex(
                name: "IX_Unit_ParentId",
                table: "Unit",
                column: "ParentId");

            migrationBuilder.CreateIndex(
                name: "IX_Unit_StyleId",
                table: "Unit",
                column: "StyleId");

            migrationBuilder.CreateIndex(
                name: "IX_Unit_UnitTypeId",
                table: "Unit",
                column: "UnitTypeId");

            // One index for each of the three cascading keys of SelectedSelectionValueColor.
            migrationBuilder.CreateIndex(
                name: "IX_SelectedSelectionValueColor_ColorId",
                table: "SelectedSelectionValueColor",
                column: "ColorId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectedSelectionValueColor_ColorLinkId",
                table: "SelectedSelectionValueColor",
                column: "ColorLinkId");

            migrationBuilder.CreateIndex(
                name: "IX_SelectedSelectionValueColor_SelectedSelectionValueId",
                table: "SelectedSelectionValueColor",
                column: "SelectedSelectionValueId");

            // The two join tables take their columns from the helpers in CreateTableActions.
            migrationBuilder.CreateTable(
                name: "TagDesign",
                columns: CreateTableActions.Instance.CreateTagDesignColumns,
                constraints: CreateTableActions.Instance.CreateTagDesignTable);

            // CreateTable calls the columns method with its ColumnsBuilder and takes the returned
            // object's properties as the column set, named after those properties. It then hands
            // that object to the constraints method through a CreateTableBuilder, so both methods
            // must agree on the same TColumns type.
            migrationBuilder.CreateTable(
                name: "ColorSelectionValueColorLink",
                columns: CreateTableActions.Instance.CreateColorSelectionValueColorLinkColumns,
                constraints: CreateTableActions.Instance.CreateColorSelectionValueColorLinkTable);

            // Design_Id must be the name of a property of the object CreateTagDesignColumns
            // returns, because EF names each column after that property; otherwise the index has
            // no column to cover.
            migrationBuilder.CreateIndex(
                name: "IX_TagDesign_Design_Id",
                table: "TagDesign",
                column: "Design_Id");

            // SelectionValueColorLink_Id must likewise match a property of the object returned by
            // CreateColorSelectionValueColorLinkColumns.
            migrationBuilder.CreateIndex(
                name: "IX_ColorSelectionValueColorLink_SelectionValueColorLink_Id",
                table: "ColorSelectionValueColorLink",
                column: "SelectionValueColorLink_Id");
        }

        /// <summary>
        /// Drops each table only after every table whose Up foreign keys point at it. For example,
        /// ApartmentDesign goes before Apartment, DeliveryBatch and Design, and FusionCatalogue is
        /// the last table dropped. Dropping a table also drops its indexes and keys, so no
        /// DropIndex calls are needed. Every row in these tables is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // First to go, because it references Apartment, DeliveryBatch and Design and nothing
            // references it.
            migrationBuilder.DropTable(
                name: "ApartmentDesign");

            // Dropped early, before ColorLink and SelectionValueColorLink, whose drops come later.
            migrationBuilder.DropTable(
                name: "ColorSelectionValueColorLink");

            migrationBuilder.DropTable(
                name: "CustomFieldEnumValue");

            migrationBuilder.DropTable(
                name: "CustomFieldValue");

            migrationBuilder.DropTable(
                name: "FusionCustomField");

            migrationBuilder.DropTable(
                name: "PricingColumn");

            migrationBuilder.DropTable(
                name: "PricingGroupCondition");

            migrationBuilder.DropTable(
                name: "PricingRow");

            migrationBuilder.DropTable(
                name: "ReportTemplate");

            // Dropped before Color, ColorLink and SelectedSelectionValue, the three tables it
            // references.
            migrationBuilder.DropTable(
                name: "SelectedSelectionValueColor");

            // Must go before SelectionValue, which both of its keys reference.
            migrationBuilder.DropTable(
                name: "SelectionValueDependency");

            migrationBuilder.DropTable(
                name: "Settings");

            // Dropped before Design and Tag.
            migrationBuilder.DropTable(
                name: "TagDesign");

            // Dropped before Design, Style and UnitType, and it removes its own parent links with
            // it.
            migrationBuilder.DropTable(
                name: "Unit");

            migrationBuilder.DropTable(
                name: "VariableValue");

            migrationBuilder.DropTable(
                name: "Apartment");

            // Goes after ApartmentDesign, which referenced it, and before Project and Customer.
            migrationBuilder.DropTable(
                name: "DeliveryBatch");

            migrationBuilder.DropTable(
                name: "SelectionValueColorLink");

            migrationBuilder.DropTable(
                name: "CustomField");

            // Dropped after PricingGroupCondition and PricingRow, and before Script, which it
            // references.
            migrationBuilder.DropTable(
                name: "PricingGroup");

            migrationBuilder.DropTable(
                name: "Color");

            migrationBuilder.DropTable(
                name: "SelectedSelectionValue");

            migrationBuilder.DropTable(
                name: "Tag");

            // Follows Unit, ApartmentDesign and TagDesign, and precedes User, FileData,
            // StyleCollection and Order.
            migrationBuilder.DropTable(
                name: "Design");

            // Follows Unit and precedes ImageData, SecondaryType, SelectionType and
            // FusionCatalogueVersion.
            migrationBuilder.DropTable(
                name: "UnitType");

            migrationBuilder.DropTable(
                name: "ScriptVariable");

            migrationBuilder.DropTable(
                name: "House");

            migrationBuilder.DropTable(
                name: "ColorLink");

            migrationBuilder.DropTable(
                name: "Script");

            migrationBuilder.DropTable(
                name: "Style");

            // Follows the three tables that reference it with restrict, so no drop meets a live
            // reference.
            migrationBuilder.DropTable(
                name: "SelectionValue");

            migrationBuilder.DropTable(
                name: "User");

            // Dropped after PricingRow and Design, which cascaded from it, and before
            // CustomerUnit, Customer and Project.
            migrationBuilder.DropTable(
                name: "Order");

            migrationBuilder.DropTable(
                name: "ImageData");

            migrationBuilder.DropTable(
                name: "SecondaryType");

            migrationBuilder.DropTable(
                name: "StyleCollection");

            migrationBuilder.DropTable(
                name: "SelectionType");

            migrationBuilder.DropTable(
                name: "CustomerUnit");

            migrationBuilder.DropTable(
                name: "FileData");

            migrationBuilder.DropTable(
                name: "PrimaryType");

            // Follows House, DeliveryBatch, Order, StyleCollection and VariableValue, and precedes
            // ProjectState.
            migrationBuilder.DropTable(
                name: "Project");

            // Follows CustomerUnit, User, Order and DeliveryBatch, the four tables that pointed at
            // it.
            migrationBuilder.DropTable(
                name: "Customer");

            // Follows ImageData, PrimaryType, SelectionType, Style and UnitType.
            migrationBuilder.DropTable(
                name: "FusionCatalogueVersion");

            migrationBuilder.DropTable(
                name: "ProjectState");

            // The last table dropped, after FusionCatalogueVersion and PricingGroupCondition.
            migrationBuilder.DropTable(
                name: "FusionCatalogue");

            // The sequences go after the tables. No table in Up depends on them, so dropping them
            // here mirrors Up creating them first.
            migrationBuilder.DropSequence(
                name: "OrderNrSequence");

            migrationBuilder.DropSequence(
                name: "ProjectNrSequence");
        }

        private sealed partial class CreateTableActions
        {
            /// <summary>
            /// Builds the two TagDesign columns, both required ints, and wraps them in a
            /// TagDesignKey; EF names each column after the property that holds its builder.
            /// CreateTable calls this once with its ColumnsBuilder, and the returned object is what
            /// the matching constraints method receives.
            /// </summary>
            internal TagDesignKey<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>> CreateTagDesignColumns(ColumnsBuilder table)
            {
                // Both builders are identical: int, non-null and with no identity annotation, so
                // every row must supply both values.
                return new TagDesignKey<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>>(
                    table.Column<int>(type: "int", nullable: false),
                    table.Column<int>(type: "int", nullable: false));
            }

            /// <summary>
            /// Same pattern as CreateTagDesignColumns for ColorSelectionValueColorLink: two
            /// required int columns, wrapped in a ColorSelectionLinkRow whose property names become
            /// the column names.
            /// </summary>
            internal ColorSelectionLinkRow<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>> CreateColorSelectionValueColorLinkColumns(ColumnsBuilder table)
            {
                // Neither column is an identity or has a default, so each insert must carry both
                // ints.
                return new ColorSelectionLinkRow<OperationBuilder<AddColumnOperation>, OperationBuilder<AddColumnOperation>>(
                    table.Column<int>(type: "int", nullable: false),
                    table.Column<int>(type: "int", nullable: false));
            }
        }
    }
}
