using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    [DbContext(typeof(DataContext))]
    [Migration("20210702052202_ip-10_11")]
    public partial class ip10_11 : Migration
    {
        /// <summary>
        /// Client and Visit are no tables of this model and no migration here makes them, so each
        /// step below runs only on a database that has them; elsewhere it does nothing.
        /// </summary>
        private void UpClientVisit(MigrationBuilder migrationBuilder)
        {
            // Both keys are dropped before the indexes and re-added last, so each constraint is
            // rebuilt with its delete rule.
            migrationBuilder.DropForeignKeyIfExists("Client", "FK_Client_Visit");

            migrationBuilder.DropForeignKeyIfExists("Client", "FK_Client_Visit_User");

            migrationBuilder.SqlIfTablesExist(
                "DROP INDEX [IX_Client_Visit] ON [Client]",
                "Client");

            migrationBuilder.SqlIfTablesExist(
                "DROP INDEX [IX_Client_Visit_User] ON [Client]",
                "Client");

            // Deleting a Visit still referenced by a Client now fails, where before it set
            // Client.Visit to null.
            migrationBuilder.SqlIfTablesExist(
                "ALTER TABLE [Client] ADD CONSTRAINT [FK_Client_Visit] FOREIGN KEY ([Visit]) REFERENCES [Visit] ([VisitID]) ON DELETE NO ACTION",
                "Client", "Visit");

            // This key comes back with the same SetNull rule. The Visit_User column must stay
            // nullable for SetNull to work.
            migrationBuilder.SqlIfTablesExist(
                "ALTER TABLE [Client] ADD CONSTRAINT [FK_Client_Visit_User] FOREIGN KEY ([Visit_User]) REFERENCES [User] ([UserID]) ON DELETE SET NULL",
                "Client", "Visit");
        }

        /// <summary>
        /// Undoes UpClientVisit: the indexes return before the keys, and the Visit link goes back to
        /// SetNull.
        /// </summary>
        private void DownClientVisit(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKeyIfExists("Client", "FK_Client_Visit");

            migrationBuilder.DropForeignKeyIfExists("Client", "FK_Client_Visit_User");

            // SQL Server does not index foreign key columns on its own, so these are created here.
            migrationBuilder.SqlIfTablesExist(
                "CREATE INDEX [IX_Client_Visit] ON [Client] ([Visit])",
                "Client", "Visit");

            migrationBuilder.SqlIfTablesExist(
                "CREATE INDEX [IX_Client_Visit_User] ON [Client] ([Visit_User])",
                "Client", "Visit");

            migrationBuilder.SqlIfTablesExist(
                "ALTER TABLE [Client] ADD CONSTRAINT [FK_Client_Visit] FOREIGN KEY ([Visit]) REFERENCES [Visit] ([VisitID]) ON DELETE SET NULL",
                "Client", "Visit");

            migrationBuilder.SqlIfTablesExist(
                "ALTER TABLE [Client] ADD CONSTRAINT [FK_Client_Visit_User] FOREIGN KEY ([Visit_User]) REFERENCES [User] ([UserID]) ON DELETE SET NULL",
                "Client", "Visit");
        }
    }
}
