namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// The connection to the SAP Business One company.
    /// </summary>
    public class SboConnection : TordeniaDbConnection
    {
        public SboConnection(string connectionString)
            : base(connectionString)
        {
        }
    }
}
