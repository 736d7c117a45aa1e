using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Reads and writes the registered extensions (TORDENIA_EXT).
    /// </summary>
    public class TordeniaExtensionProvider : SboProvider
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaExtensionProvider));

        public TordeniaExtensionProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The extension with the code, or null.
        /// </summary>
        public TordeniaExtension GetBO(string code)
        {
            using (ISboRecordset rs = SboRecordsetHelper.RunQuery(s_log,
                "SELECT [Code], [Name], [ExtensionTypeCode], [Type] FROM [TORDENIA_EXT] WHERE [Code] = @p0", Connection, code))
            {
                if (rs.EoF) return null;
                return new TordeniaExtension
                {
                    Code = rs.GetTypedValue<string>("Code"),
                    Name = rs.GetTypedValue<string>("Name"),
                    ExtensionTypeCode = rs.GetTypedValue<string>("ExtensionTypeCode"),
                    Type = rs.GetTypedValue<string>("Type")
                };
            }
        }

        public TordeniaExtension GetNewBO()
        {
            return new TordeniaExtension();
        }

        public void AddBO(TordeniaExtension bo)
        {
            Connection.ExecuteNonQuery("INSERT INTO [TORDENIA_EXT] ([Code], [Name], [ExtensionTypeCode], [Type]) VALUES (@p0, @p1, @p2, @p3)",
                bo.Code, bo.Name, bo.ExtensionTypeCode, bo.Type);
        }

        /// <summary>
        /// Writes all fields of the extension; the flags are the add-on's update options, which
        /// a single table row does not need.
        /// </summary>
        public void UpdateBO(TordeniaExtension bo, bool updateChildren, bool checkConcurrency)
        {
            Connection.ExecuteNonQuery("UPDATE [TORDENIA_EXT] SET [Name] = @p1, [ExtensionTypeCode] = @p2, [Type] = @p3 WHERE [Code] = @p0",
                bo.Code, bo.Name, bo.ExtensionTypeCode, bo.Type);
        }
    }
}
