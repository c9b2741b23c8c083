/*
 * Builds an in-memory SQLite database from src/Office365Checker.sql and checks the schema and seed
 * rows against what the application code expects: column positions, service keys, localized area
 * names, image files and the setting names read through App.Settings.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Office365Checker.Properties;
using Xunit;

namespace Office365Checker.Tests
{
    public class SchemaTests
    {
        /// <summary>
        /// Each test gets its own connection; the database lives only while that connection is
        /// open, so disposing it discards everything.
        /// </summary>
        static SqliteConnection NewDatabase()
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            new SqliteCommand(File.ReadAllText(TestPaths.Src("Office365Checker.sql")), db).ExecuteNonQuery();
            return db;
        }

        static List<string> Column(SqliteConnection db, string sql)
        {
            var list = new List<string>();
            using (var rdr = new SqliteCommand(sql, db).ExecuteReader())
                while (rdr.Read()) list.Add(rdr.IsDBNull(0) ? null : rdr.GetValue(0).ToString());
            return list;
        }

        [Fact]
        public void TheShippedSchemaPutsTheColumnsWhereTheReadersReadThem()
        {
            using (var db = NewDatabase())
            {
                List<string> Columns(string table) => Column(db, "SELECT name FROM pragma_table_info('" + table + "') ORDER BY cid");
                Assert.Equal(new[] { "GUID", "TemplateId", "RunDate", "Result", "Comment", "Export", "Print", "Baseline" }, Columns("Reports"));
                // Only the order from the third column on is pinned; the first two may be
                // anything.
                Assert.Equal(new[] { "key", "subkey", "objectType", "JSON" }, Columns("Data").Skip(2));
                Assert.Equal(new[] { "Id", "key", "subkey", "name", "picture", "name_en" }, Columns("Services").Take(6));
                Assert.Equal(new[] { "Type", "Value" }, Columns("Settings").Skip(1).Take(2));
                Assert.Equal(new[] { "Id", "Name", "Description", "Active" }, Columns("Templates").Take(4));
                Assert.Contains("ServiceId", Columns("Template_config"));
            }
        }

        [Fact]
        public void TheSeedMeetsTheTemplateTreeAndTheCompareView()
        {
            using (var db = NewDatabase())
            {
                Assert.Equal(new[] { "200/30", "200/50", "10/0" }, Column(db, "SELECT [key] || '/' || subkey FROM Services WHERE Id IN (8, 10, 17) ORDER BY Id"));
                // Any key without a subkey-0 row would show up here, so every key must have one.
                Assert.Empty(Column(db, "SELECT DISTINCT [key] FROM Services WHERE [key] NOT IN (SELECT [key] FROM Services WHERE subkey=0)"));
                // view_Compare holds 55 areas: the services a template can select and a collector fills
                Assert.True(Column(db, "SELECT Id FROM Services WHERE Id NOT IN (8, 10) AND [key] NOT IN (10, 300)").Count <= 55);
                // the root cascade of the template tree leaves these areas out by their names
                Assert.Equal(new[] { Language.str_OrgSettings, Language.str_OrgSettings }, Column(db, "SELECT name FROM Services WHERE [key]=50 AND subkey=0 UNION ALL SELECT name_en FROM Services WHERE [key]=50 AND subkey=0"));
                // Both name and name_en of key 30 must equal Language.str_MSCommerce, since the
                // template tree leaves this area out by its name.
                Assert.Equal(new[] { Language.str_MSCommerce, Language.str_MSCommerce }, Column(db, "SELECT name FROM Services WHERE [key]=30 AND subkey=0 UNION ALL SELECT name_en FROM Services WHERE [key]=30 AND subkey=0"));
                foreach (var picture in Column(db, "SELECT picture FROM Services"))
                    Assert.True(File.Exists(TestPaths.Src(Path.Combine("Images", picture))), picture);
            }
        }

        [Fact]
        public void EverySettingTheCodeReadsHasItsRow()
        {
            using (var db = NewDatabase())
            {
                var rows = Column(db, "SELECT Type FROM Settings");
                // Only .cs files directly in src are scanned, not subfolders; each literal key
                // used as App.Settings["..."] must exist as a Type row.
                var read = Directory.GetFiles(Path.GetDirectoryName(TestPaths.Src("App.xaml")), "*.cs")
                    .SelectMany(f => Regex.Matches(File.ReadAllText(f), "App\\.Settings\\[\"(\\w+)\"\\]").Select(m => m.Groups[1].Value))
                    .Distinct();
                Assert.Empty(read.Except(rows));
                // Both rows exist with an empty string, not NULL, which Column would return as
                // null.
                Assert.Equal(new[] { "", "" }, Column(db, "SELECT Value FROM Settings WHERE Type IN ('DBID', 'installDate')"));
            }
        }
    }
}
