using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20210702052202_ip-10_11")]
    public partial class ip10_11 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both keys are dropped before the indexes and re-added last, so each constraint is
            // rebuilt with its delete rule.
            migrationBuilder.DropForeignKey(
                name: "FK_Client_Visit",
                table: "Client");

            migrationBuilder.DropForeignKey(
                name: "FK_Client_Visit_User",
                table: "Client");

            migrationBuilder.DropIndex(
                name: "IX_Client_Visit",
                table: "Client");

            migrationBuilder.DropIndex(
                name: "IX_Client_Visit_User",
                table: "Client");

            // Deleting a Visit still referenced by a Client now fails, where before it set
            // Client.Visit to null.
            migrationBuilder.AddForeignKey(
                name: "FK_Client_Visit",
                table: "Client",
                column: "Visit",
                principalTable: "Visit",
                principalColumn: "VisitID",
                onDelete: ReferentialAction.Restrict);

            // This key comes back with the same SetNull rule. The Visit_User column must stay
            // nullable for SetNull to work.
            migrationBuilder.AddForeignKey(
                name: "FK_Client_Visit_User",
                table: "Client",
                column: "Visit_User",
                principalTable: "User",
                principalColumn: "UserID",
                onDelete: ReferentialAction.SetNull);
        }

        /// <summary>
        /// Undoes Up: the indexes return before the keys, and the Visit link goes back to SetNull.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_Client_Visit",
                table: "Client");

            migrationBuilder.DropForeignKey(
                name: "FK_Client_Visit_User",
                table: "Client");

            // SQL Server does not index foreign key columns on its own, so these are created here.
            migrationBuilder.CreateIndex(
                name: "IX_Client_Visit",
                table: "Client",
                column: "Visit");

            migrationBuilder.CreateIndex(
                name: "IX_Client_Visit_User",
                table: "Client",
                column: "Visit_User");

            migrationBuilder.AddForeignKey(
                name: "FK_Client_Visit",
                table: "Client",
                column: "Visit",
                principalTable: "Visit",
                principalColumn: "VisitID",
                onDelete: ReferentialAction.SetNull);

            migrationBuilder.AddForeignKey(
                name: "FK_Client_Visit_User",
                table: "Client",
                column: "Visit_User",
                principalTable: "User",
                principalColumn: "UserID",
                onDelete: ReferentialAction.SetNull);
        }
    }
}
