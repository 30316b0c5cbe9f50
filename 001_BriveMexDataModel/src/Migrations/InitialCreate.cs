using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20190910121743_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Reverting this migration leaves the database with none of these tables, and every row in
        /// them is deleted. No data is kept or copied elsewhere.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The order matters. SQL Server refuses to drop a table that a foreign key constraint
            // still references, so each table has to be dropped before any table it points to. A
            // table added to this list belongs above every table it references and below every
            // table that references it.
            migrationBuilder.DropTable(
                name: "ApartmentDesign");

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

            migrationBuilder.DropTable(
                name: "SelectedSelectionValueColor");

            migrationBuilder.DropTable(
                name: "SelectionValueDependency");

            migrationBuilder.DropTable(
                name: "Settings");

            migrationBuilder.DropTable(
                name: "TagDesign");

            migrationBuilder.DropTable(
                name: "Unit");

            migrationBuilder.DropTable(
                name: "VariableValue");

            migrationBuilder.DropTable(
                name: "Apartment");

            migrationBuilder.DropTable(
                name: "DeliveryBatch");

            migrationBuilder.DropTable(
                name: "SelectionValueColorLink");

            migrationBuilder.DropTable(
                name: "CustomField");

            migrationBuilder.DropTable(
                name: "PricingGroup");

            migrationBuilder.DropTable(
                name: "Color");

            migrationBuilder.DropTable(
                name: "SelectedSelectionValue");

            migrationBuilder.DropTable(
                name: "Tag");

            migrationBuilder.DropTable(
                name: "Design");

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

            migrationBuilder.DropTable(
                name: "SelectionValue");

            migrationBuilder.DropTable(
                name: "User");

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

            migrationBuilder.DropTable(
                name: "Project");

            migrationBuilder.DropTable(
                name: "Customer");

            migrationBuilder.DropTable(
                name: "FusionCatalogueVersion");

            migrationBuilder.DropTable(
                name: "ProjectState");

            // This table goes last. By now every other table is gone, so no foreign key can still
            // point at it.
            migrationBuilder.DropTable(
                name: "FusionCatalogue");
        }
    }
}
