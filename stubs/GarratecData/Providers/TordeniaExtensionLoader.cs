// Stand-in for the warehouse add-on: loads the extension registered for an extension type.
using System;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers;

namespace Fensanix.Sbo.Garratec.Data.Providers
{
    public static class TordeniaExtensionLoader
    {
        /// <summary>
        /// An instance of the class registered (TORDENIA_EXT) for the extension type, by its stored
        /// type and assembly name; a provider gets the connection.
        /// </summary>
        public static T Create<T>(TordeniaDbConnection conn, string extensionTypeCode) where T : class
        {
            string typeName = Convert.ToString(conn.ExecuteScalar("SELECT [Type] FROM [TORDENIA_EXT] WHERE [ExtensionTypeCode] = @p0", extensionTypeCode));
            if (string.IsNullOrEmpty(typeName)) throw new FensanixException(string.Format("No extension is registered for '{0}'.", extensionTypeCode));

            object extension = Activator.CreateInstance(Type.GetType(typeName, true));
            var provider = extension as SboProvider;
            if (provider != null) provider.Connection = conn;
            return (T)extension;
        }
    }
}
