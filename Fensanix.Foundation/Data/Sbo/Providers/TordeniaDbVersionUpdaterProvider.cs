/*
 * Writes extension and extension parameter records by code. It inserts when no record with the
 * code exists and updates otherwise, so a setup program can run the same calls again.
 */
using System;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Reflection;

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Registers extensions and their parameters for setup programs; each call adds the record or
    /// updates the one with the same code.
    /// </summary>
    public class TordeniaDbVersionUpdaterProvider : SboProvider
    {
        public TordeniaDbVersionUpdaterProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        public void AddUpdateExtension(string code, string name, Type type, string extensionTypeCode)
        {
            var provider = new TordeniaExtensionProvider(Connection);
            // This is null when the code is new, and that decides between insert and update below.
            TordeniaExtension existing = provider.GetBO(code);
            using (TordeniaExtension extension = existing ?? provider.GetNewBO())
            {
                extension.Code = code;
                extension.Name = name;
                extension.ExtensionTypeCode = extensionTypeCode;
                // The type is stored as the name string built by ReflectionHelper, which the
                // add-on loads the class from.
                extension.Type = ReflectionHelper.GetTypeAndAssemblyName(type);
                if (existing == null) provider.AddBO(extension);
                else provider.UpdateBO(extension, false, false);
            }
        }

        /// <summary>
        /// A value already set for the parameter is kept; the other fields are written.
        /// </summary>
        public void AddUpdateExtensionParameter(string code, string name, string extensionCode, string convertorCode, string defaultValue, string key)
        {
            // The lookup by code chooses the statement. Neither statement names the Value column,
            // so a value set for an existing parameter survives a rerun.
            if (Connection.ExecuteScalar("SELECT [Code] FROM [TORDENIA_EXTP] WHERE [Code] = @p0", code) == null)
            {
                // Parameters bind by position as @p0 to @p5, so the argument order must match the
                // column list.
                Connection.ExecuteNonQuery("INSERT INTO [TORDENIA_EXTP] ([Code], [Name], [ExtensionCode], [ConvertorCode], [DefaultValue], [ParamKey]) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                    code, name, extensionCode, convertorCode, defaultValue, key);
            }
            else
            {
                Connection.ExecuteNonQuery("UPDATE [TORDENIA_EXTP] SET [Name] = @p1, [ExtensionCode] = @p2, [ConvertorCode] = @p3, [DefaultValue] = @p4, [ParamKey] = @p5 WHERE [Code] = @p0",
                    code, name, extensionCode, convertorCode, defaultValue, key);
            }
        }
    }
}
