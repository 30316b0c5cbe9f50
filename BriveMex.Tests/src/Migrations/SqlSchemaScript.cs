/*
 * Rebuilds the schema a T-SQL script leaves, as plain dictionaries that can be compared. Play
 * normalises line ends, finds every recognised statement with one regex and hands each match, in
 * script order, to Apply. Apply changes Tables, Sequences or Errors, calling Rename for sp_rename
 * and Describe to reduce a column definition to its type, nullability and IDENTITY. Any other
 * text, such as keys, indexes or inserts, is passed over. Differences then lists, line by line,
 * where two played schemas disagree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BriveMex.Tests.Migrations
{
    /// <summary>
    /// Plays the table, column and sequence statements of a T-SQL script that EF's SQL Server
    /// provider wrote onto an empty schema, and keeps what they end with. A statement on a table or
    /// column that is not there (or already is) is recorded as an error, as a server would refuse it.
    /// Statements inside EXEC(N'...') strings run only under conditions and are not played.
    /// </summary>
    internal sealed class SqlSchemaScript
    {
        /// <summary>
        /// Matches an optional bracketed schema and then the bracketed name, so "[dbo].[Orders]"
        /// and "[Orders]" both capture "Orders"; the schema is dropped, so equal names in two
        /// schemas share one entry.
        /// </summary>
        private const string Name = @"(?:\[\w+\]\.)?\[(?<table>\w+)\]";

        /// <summary>
        /// Multiline anchors every alternative at a line start, and Singleline lets the lazy CREATE
        /// TABLE body run across lines up to the first line that begins with ");". Alternatives
        /// reuse group names, so Apply tells them apart by the match's leading text. CREATE
        /// SEQUENCE keeps only the word after AS, e.g. "bigint".
        /// </summary>
        private static readonly Regex Statement = new Regex(
            @"^CREATE TABLE " + Name + @" \((?<body>.*?)\n\);" +
            @"|^ALTER TABLE " + Name + @" ADD \[(?<column>\w+)\] (?<definition>[^;]+);" +
            @"|^ALTER TABLE " + Name + @" ALTER COLUMN \[(?<column>\w+)\] (?<definition>[^;]+);" +
            @"|^ALTER TABLE " + Name + @" DROP COLUMN \[(?<column>\w+)\];" +
            @"|^DROP TABLE " + Name + @";" +
            @"|^EXEC sp_rename N'(?<old>[^']+)', N'(?<new>[^']+)'(?:, '(?<kind>\w+)')?;" +
            @"|^CREATE SEQUENCE " + Name + @" AS (?<definition>\w+)" +
            @"|^DROP SEQUENCE " + Name + @";",
            RegexOptions.Multiline | RegexOptions.Singleline);

        /// <summary>
        /// A body line such as "    [Nr] int NOT NULL," gives "Nr" and "int NOT NULL" without the
        /// trailing comma; CONSTRAINT lines do not start with a bracket and are skipped.
        /// </summary>
        private static readonly Regex ColumnLine = new Regex(@"^\s*\[(\w+)\] (.+?),?$");

        /// <summary>Table name to its columns (name to "type NULL|NOT NULL [IDENTITY]").</summary>
        public Dictionary<string, Dictionary<string, string>> Tables { get; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Sequence name to its type.</summary>
        public Dictionary<string, string> Sequences { get; } = new Dictionary<string, string>();

        /// <summary>
        /// One entry per statement a server would refuse: the reason, then the statement text.
        /// </summary>
        public List<string> Errors { get; } = new List<string>();

        public static SqlSchemaScript Play(string script)
        {
            var schema = new SqlSchemaScript();
            // Removing the carriage returns first keeps "\r" out of the captured body lines and
            // definitions.
            foreach (Match m in Statement.Matches(script.Replace("\r\n", "\n")))
            {
                schema.Apply(m);
            }
            return schema;
        }

        private void Apply(Match m)
        {
            var text = m.Value;
            var table = m.Groups["table"].Value;
            if (text.StartsWith("CREATE TABLE"))
            {
                // The migrations history table is left out so that it never shows up as a
                // difference against a model schema.
                if (table == "__EFMigrationsHistory") return;
                // On a second CREATE of the same name, the first definition is kept.
                if (Tables.ContainsKey(table)) { Errors.Add("table exists: " + text); return; }
                // ToDictionary throws ArgumentException if one body names a column twice.
                Tables[table] = m.Groups["body"].Value.Split('\n')
                    .Select(l => ColumnLine.Match(l)).Where(c => c.Success)
                    .ToDictionary(c => c.Groups[1].Value, c => Describe(c.Groups[2].Value));
            }
            else if (text.StartsWith("DROP TABLE"))
            {
                if (!Tables.Remove(table)) Errors.Add("no table: " + text);
            }
            else if (text.StartsWith("ALTER TABLE"))
            {
                if (!Tables.TryGetValue(table, out var columns)) { Errors.Add("no table: " + text); return; }
                var column = m.Groups["column"].Value;
                var adds = text.Contains(" ADD [");
                // One test covers both refusals: ADD of a column that exists, or ALTER/DROP of one
                // that does not. E.g. DROP COLUMN [X] with no X gives adds false and ContainsKey
                // false, which are equal, so "no column".
                if (adds == columns.ContainsKey(column)) { Errors.Add((adds ? "column exists: " : "no column: ") + text); return; }
                // ALTER COLUMN takes the same path as ADD and replaces the stored description.
                if (text.Contains(" DROP COLUMN ")) columns.Remove(column);
                else columns[column] = Describe(m.Groups["definition"].Value);
            }
            else if (text.StartsWith("EXEC sp_rename"))
            {
                // An old name such as "[dbo].[Orders].[Nr]" loses its brackets and splits into
                // "dbo", "Orders" and "Nr"; the new name is used as written.
                Rename(text, m.Groups["old"].Value.Replace("[", "").Replace("]", "").Split('.'), m.Groups["new"].Value, m.Groups["kind"].Value);
            }
            else if (text.StartsWith("CREATE SEQUENCE"))
            {
                // The error is recorded, but unlike a table the sequence still takes the new type.
                if (Sequences.ContainsKey(table)) Errors.Add("sequence exists: " + text);
                Sequences[table] = m.Groups["definition"].Value;
            }
            else if (!Sequences.Remove(table))
            {
                // Only DROP SEQUENCE reaches this branch; removing a sequence that is not there is
                // the error.
                Errors.Add("no sequence: " + text);
            }
        }

        /// <summary>
        /// A COLUMN rename moves the definition to the new key within its table. Any other kind
        /// except INDEX renames a table when the last part names one. Index renames, and renames of
        /// names that are no table, change nothing and add no error.
        /// </summary>
        private void Rename(string text, string[] old, string newName, string kind)
        {
            var name = old[old.Length - 1];
            if (kind == "COLUMN")
            {
                // A COLUMN rename needs at least two name parts; a one-part name throws
                // IndexOutOfRangeException.
                var table = old[old.Length - 2];
                if (!Tables.TryGetValue(table, out var columns) || !columns.TryGetValue(name, out var definition) || columns.ContainsKey(newName))
                {
                    Errors.Add("cannot rename: " + text);
                    return;
                }
                columns.Remove(name);
                // The definition moves unchanged, so only the key differs after the rename.
                columns[newName] = definition;
            }
            else if (kind != "INDEX" && Tables.TryGetValue(name, out var renamed))
            {
                if (Tables.ContainsKey(newName)) { Errors.Add("table exists: " + text); return; }
                Tables.Remove(name);
                Tables[newName] = renamed;
            }
        }

        /// <summary>
        /// "nvarchar(255) NOT NULL DEFAULT N''" becomes "nvarchar(255) NOT NULL"; IDENTITY is kept.
        /// </summary>
        private static string Describe(string definition)
        {
            // The lazy type stops at the first " NULL" or " NOT NULL". E.g. "int NOT NULL
            // IDENTITY(1, 1)" gives type "int", null "NOT NULL" and a rest that holds IDENTITY.
            var m = Regex.Match(definition, @"^(?<type>.+?) (?<null>NOT NULL|NULL)(?<rest>.*)$");
            // A definition with no nullability, such as a sequence-less fragment, is kept whole,
            // only trimmed.
            if (!m.Success) return definition.Trim();
            return m.Groups["type"].Value + " " + m.Groups["null"].Value + (m.Groups["rest"].Value.Contains("IDENTITY") ? " IDENTITY" : "");
        }

        /// <summary>
        /// One line for each table, column or sequence that differs from the other schema.
        /// </summary>
        public List<string> Differences(SqlSchemaScript expected)
        {
            var differences = new List<string>();
            // Names from both sides are sorted ordinally so the output order is stable. A table
            // missing on either side gives one line, and its columns are not compared.
            foreach (var table in expected.Tables.Keys.Union(Tables.Keys).OrderBy(x => x, StringComparer.Ordinal))
            {
                expected.Tables.TryGetValue(table, out var wanted);
                Tables.TryGetValue(table, out var actual);
                if (wanted == null || actual == null)
                {
                    differences.Add($"table {table}: expected {(wanted == null ? "none" : "one")}, found {(actual == null ? "none" : "one")}");
                    continue;
                }
                foreach (var column in wanted.Keys.Union(actual.Keys).OrderBy(x => x, StringComparer.Ordinal))
                {
                    wanted.TryGetValue(column, out var w);
                    actual.TryGetValue(column, out var a);
                    // String comparison is by value, and a null on one side counts, e.g. "column
                    // Orders.Nr: expected int NOT NULL, found none".
                    if (w != a) differences.Add($"column {table}.{column}: expected {w ?? "none"}, found {a ?? "none"}");
                }
            }
            foreach (var sequence in expected.Sequences.Keys.Union(Sequences.Keys).OrderBy(x => x, StringComparer.Ordinal))
            {
                expected.Sequences.TryGetValue(sequence, out var w);
                Sequences.TryGetValue(sequence, out var a);
                // Sequences are compared by the type word Play kept for them.
                if (w != a) differences.Add($"sequence {sequence}: expected {w ?? "none"}, found {a ?? "none"}");
            }
            return differences;
        }
    }
}
