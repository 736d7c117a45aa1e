namespace Fensanix.Foundation.Data.Sbo.Providers
{
    /// <summary>
    /// Base of the classes that work on the company database through a connection.
    /// </summary>
    public class SboProvider
    {
        public SboProvider()
        {
        }

        public SboProvider(TordeniaDbConnection connection)
        {
            Connection = connection;
        }

        public TordeniaDbConnection Connection { get; set; }

        public SboConnection SboConnection
        {
            get { return Connection as SboConnection; }
        }
    }
}
