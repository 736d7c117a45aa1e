namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// A plain SQL connection to the company database.
    /// </summary>
    public class TordeniaDbConnectionSql : TordeniaDbConnection
    {
        public TordeniaDbConnectionSql(string connectionString)
            : base(connectionString)
        {
        }
    }
}
