/*
 * Helpers for EF Core migrations that emit SQL Server statements which do nothing when an object
 * is already gone or a table is absent. Names are written into the SQL text after escaping: quotes
 * are doubled inside string literals, and closing brackets are doubled inside bracketed
 * identifiers.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore.Migrations;

namespace BriveMex.DataModel.Migrations
{
    public static class MigrationExtensions
    {
        public static void DropForeignKeyIfExists(this MigrationBuilder migrationBuilder, string table,
            string foreignKey)
        {
            // Looks the key up by name on the dbo table before running ALTER TABLE, so a rerun or
            // an absent key does nothing.
            migrationBuilder.Sql($"IF EXISTS (SELECT * " +
                $"\r\n  FROM sys.foreign_keys " +
                $"\r\n   WHERE name = N'{EscapeLiteral(foreignKey)}'" +
                $"\r\n   AND parent_object_id = OBJECT_ID(N'dbo.{EscapeLiteral(table)}')" +
                $"\r\n)" +
                $"\r\n  ALTER TABLE [{EscapeIdentifier(table)}] DROP CONSTRAINT [{EscapeIdentifier(foreignKey)}]");
        }

        public static void DropIndexIfExists(this MigrationBuilder migrationBuilder, string table, string index)
        {
            migrationBuilder.Sql($@"DROP INDEX IF EXISTS [{EscapeIdentifier(table)}].[{EscapeIdentifier(index)}]");
        }

        /// <summary>
        /// Runs the statement only where every named table exists in dbo, so a migration can keep a
        /// step on tables that a database may lack; elsewhere it does nothing.
        /// </summary>
        public static void SqlIfTablesExist(this MigrationBuilder migrationBuilder, string sql, params string[] tables)
        {
            // Tables are joined with AND; for example, ("A", "B") gives OBJECT_ID(N'dbo.A') IS NOT
            // NULL AND OBJECT_ID(N'dbo.B') IS NOT NULL.
            var condition = string.Join(" AND ", tables.Select(t => $"OBJECT_ID(N'dbo.{EscapeLiteral(t)}') IS NOT NULL"));
            // Wrapping the statement in EXEC makes SQL Server compile it only when the condition
            // holds, so it may name tables that do not exist.
            migrationBuilder.Sql($"IF {condition}" +
                $"\r\n  EXEC(N'{EscapeLiteral(sql)}')");
        }

        private static string EscapeLiteral(string value)
        {
            // Null passes through as null.
            return value?.Replace("'", "''");
        }

        private static string EscapeIdentifier(string value)
        {
            return value?.Replace("]", "]]");
        }
    }
}
