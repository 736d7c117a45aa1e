/*
 * Gives each test a database of its own. The constructor creates one under a random name through a
 * connection to the server's mysql database, then runs schema.sql and, when asked, sample.sql on
 * it; Dispose drops it. Root is found once by walking up from the test binaries to the folder
 * holding Enterprise.sln, and the scripts are read from beneath it.
 */
using System;
using System.IO;
using Fensanix.Foundation.Data.Sbo;

namespace Enterprise.Tests
{
    /// <summary>
    /// A company database of its own for one test, made from the stand-in's schema.sql (and
    /// sample.sql when asked) on the running stand-in, dropped afterwards.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public static readonly string Root = FindRoot();

        public TestDatabase(bool withSample = false)
        {
            // Twelve hex digits of a new GUID keep the databases of concurrent tests apart.
            Name = "test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            ConnectionString = ConnectionStringFor(Name);
            // The new database does not exist yet, so it is created from a connection to mysql.
            using (var conn = new TordeniaDbConnectionSql(ConnectionStringFor("mysql")))
            {
                conn.Open();
                conn.ExecuteNonQuery("CREATE DATABASE " + Name);
            }
            Run("schema.sql");
            if (withSample) Run("sample.sql");
        }

        public string Name { get; private set; }

        public string ConnectionString { get; private set; }

        public SboConnection Open()
        {
            var conn = new SboConnection(ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Runs a script of the stand-in: statements end with ';' at a line's end.
        /// </summary>
        public void Run(string scriptName)
        {
            string script = File.ReadAllText(Path.Combine(Root, "stubs", "SqlServer", scriptName));
            using (var conn = Open())
            {
                // Splitting only where ';' ends a line leaves semicolons inside a line alone; a
                // final statement with no line break after it keeps its ';'.
                foreach (string statement in script.Split(new[] { ";\n", ";\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (statement.Replace("\n", " ").Trim().Length > 0 && !IsComment(statement)) conn.ExecuteNonQuery(statement);
                }
            }
        }

        public void Dispose()
        {
            using (var conn = new TordeniaDbConnectionSql(ConnectionStringFor("mysql")))
            {
                conn.Open();
                conn.ExecuteNonQuery("DROP DATABASE IF EXISTS " + Name);
            }
        }

        private static bool IsComment(string statement)
        {
            foreach (string line in statement.Split('\n'))
            {
                // A chunk counts as a statement as soon as one of its lines is neither blank nor a
                // -- comment.
                if (line.Trim().Length > 0 && !line.Trim().StartsWith("--")) return false;
            }
            return true;
        }

        private static string ConnectionStringFor(string database)
        {
            return "Server=localhost;CompanyDB=" + database + ";DbUserName=sa;DbPassword=test;Pooling=False;DBCultureInfo=en-US";
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Enterprise.sln"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }
    }
}
