using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using BriveMex.DataModel;

namespace BriveMex.DataModel.Migrations
{
    public partial class AddInstallProEntities1 : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "ApartmentDesignLog");

            migrationBuilder.DropTable(
                name: "ApartmentDesignPicture");

            migrationBuilder.DropTable(
                name: "ApartmentDesignReclamation");

            migrationBuilder.DropTable(
                name: "InstallationStepCheckList");

            migrationBuilder.DropTable(
                name: "PhaseItemType");

            migrationBuilder.DropTable(
                name: "ReclamationRow");

            migrationBuilder.DropTable(
                name: "InstallationStep");

            migrationBuilder.DropTable(
                name: "PhaseItem");

            migrationBuilder.DropTable(
                name: "Reclamation");

            migrationBuilder.DropTable(
                name: "PhaseType");

            migrationBuilder.DropTable(
                name: "ReclamationType");
        }
    }
}
