namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// Hands out open connections to the company that the program was configured for.
    /// </summary>
    public class TordeniaDbConnectionMgr
    {
        private static readonly TordeniaDbConnectionMgr s_instance = new TordeniaDbConnectionMgr();
        private string m_connectionString;

        public static TordeniaDbConnectionMgr GI
        {
            get { return s_instance; }
        }

        public void SetConnectionSource(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public SboConnection GetOpenSboConnection()
        {
            var connection = new SboConnection(m_connectionString);
            connection.Open();
            return connection;
        }
    }
}
