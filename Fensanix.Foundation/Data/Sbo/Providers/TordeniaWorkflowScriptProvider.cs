/*
 * Creates, reads and updates workflow script rows, and checks a script's source by compiling it
 * before storing it. AddBO gives a new script its key, which GetBO and the compile-and-store step
 * then use to find the row. The compiled assembly serves only as that check and is not kept.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Text;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;
using Microsoft.CSharp;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Reads, writes and compiles workflow scripts (TORDENIA_WFSC).
    /// </summary>
    public class TordeniaWorkflowScriptProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaWorkflowScriptProvider));

        public TordeniaWorkflowScriptProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        public TordeniaWorkflowScript GetNewBO()
        {
            return new TordeniaWorkflowScript();
        }

        /// <summary>
        /// Inserts the script and sets its new InternalKey.
        /// </summary>
        public void AddBO(TordeniaWorkflowScript bo)
        {
            // The insert and the key query go in one command on the same connection, so
            // LAST_INSERT_ID returns the key of this insert.
            bo.InternalKey = Convert.ToInt32(Connection.ExecuteScalar(
                "INSERT INTO [TORDENIA_WFSC] ([Name], [ExecutionType], [Source]) VALUES (@p0, @p1, @p2); SELECT LAST_INSERT_ID()",
                bo.Name, bo.ExecutionType, bo.Source));
        }

        /// <summary>
        /// The script with the key, or null.
        /// </summary>
        public TordeniaWorkflowScript GetBO(int internalKey)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                "SELECT [InternalKey], [Name], [ExecutionType], [Source] FROM [TORDENIA_WFSC] WHERE [InternalKey] = @p0", Connection, internalKey))
            {
                if (rs.EoF) return null;
                return new TordeniaWorkflowScript
                {
                    InternalKey = rs.GetTypedValue<int>("InternalKey"),
                    Name = rs.GetTypedValue<string>("Name"),
                    ExecutionType = rs.GetTypedValue<string>("ExecutionType"),
                    Source = rs.GetTypedValue<string>("Source")
                };
            }
        }

        /// <summary>
        /// Reads the source file, compiles it with the C# compiler against the foundation library
        /// and stores source and execution type; a source that does not compile is refused with
        /// the compiler's errors.
        /// </summary>
        public void UpdateSourceFromFileAndCompile(TordeniaWorkflowScript bo, string sourceFilePath, TordeniaDbConnection conn)
        {
            string source = File.ReadAllText(sourceFilePath);
            // The foundation library is referenced by its file location so scripts can use its
            // types. GenerateInMemory keeps the compiled result out of a file on disk.
            var options = new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Data.dll", "System.Xml.dll", typeof(SboProvider).Assembly.Location })
            {
                GenerateInMemory = true
            };
            using (var compiler = new CSharpCodeProvider())
            {
                CompilerResults results = compiler.CompileAssemblyFromSource(options, source);
                // A failed compile throws before anything is written, so the stored source stays
                // as it was.
                if (results.Errors.HasErrors)
                {
                    var errors = new StringBuilder(string.Format("The workflow script '{0}' does not compile:", bo.Name));
                    foreach (CompilerError error in results.Errors)
                    {
                        // Warnings are skipped; each error becomes a line such as (12,5): error
                        // CS1002: ; expected.
                        if (!error.IsWarning) errors.AppendLine().AppendFormat("({0},{1}): error {2}: {3}", error.Line, error.Column, error.ErrorNumber, error.ErrorText);
                    }
                    throw new FensanixException(errors.ToString());
                }
            }

            // The update goes through the connection passed in, not the provider's Connection, and
            // matches by InternalKey. So bo must already be stored; a key with no row updates
            // nothing.
            bo.Source = source;
            conn.ExecuteNonQuery("UPDATE [TORDENIA_WFSC] SET [Source] = @p1, [ExecutionType] = @p2 WHERE [InternalKey] = @p0",
                bo.InternalKey, bo.Source, bo.ExecutionType);
        }
    }
}
