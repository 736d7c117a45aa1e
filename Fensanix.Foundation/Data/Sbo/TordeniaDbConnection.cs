using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Transactions;
using Fensanix.Foundation.Diagnostics;
using MySqlConnector;

namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// The method that InvokeMethodInTransactionWithRetries runs inside its transaction.
    /// </summary>
    public delegate T TransactionMethod<T>(TordeniaDbConnection connection, object[] parameters);

    /// <summary>
    /// A connection to the company database, built from the suite's connection string
    /// (Server=;CompanyDB=;DbUserName=;DbPassword=;...;DBCultureInfo=).
    /// </summary>
    public abstract class TordeniaDbConnection : IDisposable
    {
        private static readonly ILog s_log = LogProvider.GetLogger(typeof(TordeniaDbConnection));
        private const int MaxTransactionAttempts = 3;

        private readonly MySqlConnection m_connection;
        private Transaction m_enlistedTransaction;

        protected TordeniaDbConnection(string connectionString)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string part in connectionString.Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0) settings[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim();
            }

            string value;
            DbCultureInfo = CultureInfo.GetCultureInfo(settings.TryGetValue("DBCultureInfo", out value) ? value : "en-US");
            var builder = new MySqlConnectionStringBuilder
            {
                Server = settings["Server"],
                Database = settings["CompanyDB"],
                UserID = settings.TryGetValue("DbUserName", out value) ? value : "sa",
                Password = settings.TryGetValue("DbPassword", out value) ? value : "",
                UseXaTransactions = false,
                AllowUserVariables = true
            };
            if (settings.TryGetValue("Pooling", out value)) builder.Pooling = bool.Parse(value);
            if (settings.TryGetValue("MinPoolSize", out value)) builder.MinimumPoolSize = uint.Parse(value, CultureInfo.InvariantCulture);
            if (settings.TryGetValue("MaxPoolSize", out value)) builder.MaximumPoolSize = uint.Parse(value, CultureInfo.InvariantCulture);
            m_connection = new MySqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// The culture the database formats its values in.
        /// </summary>
        public CultureInfo DbCultureInfo { get; private set; }

        /// <summary>
        /// Opens the connection; inside a transaction scope it joins the ambient transaction.
        /// </summary>
        public void Open()
        {
            m_connection.Open();
            m_enlistedTransaction = Transaction.Current;
        }

        public void Dispose()
        {
            m_connection.Dispose();
        }

        /// <summary>
        /// A scope that joins the ambient transaction or starts a read-committed one.
        /// </summary>
        public static TransactionScope GetNewTransactionScope()
        {
            return new TransactionScope(TransactionScopeOption.Required,
                new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted, Timeout = TimeSpan.FromMinutes(10) });
        }

        /// <summary>
        /// Lets the work on this already open connection take part in the transaction.
        /// </summary>
        public void EnlistTransaction(Transaction transaction)
        {
            if (transaction == null || transaction == m_enlistedTransaction) return;
            m_connection.EnlistTransaction(transaction);
            m_enlistedTransaction = transaction;
        }

        /// <summary>
        /// Runs the method in a transaction of its own that commits when it returns; a deadlock or
        /// lock time-out rolls it back and runs the method again, up to three times in all.
        /// </summary>
        public T InvokeMethodInTransactionWithRetries<T>(TransactionMethod<T> method, params object[] parameters)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    using (TransactionScope scope = GetNewTransactionScope())
                    {
                        EnlistTransaction(Transaction.Current);
                        T result = method(this, parameters);
                        scope.Complete();
                        return result;
                    }
                }
                catch (Exception ex) when (attempt < MaxTransactionAttempts && IsDeadlockOrLockTimeout(ex))
                {
                    s_log.Warn(string.Format("Transaction attempt {0} ran into a lock and is retried", attempt), ex);
                }
            }
        }

        private static bool IsDeadlockOrLockTimeout(Exception exception)
        {
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                var sqlException = ex as MySqlException;
                if (sqlException != null && (sqlException.ErrorCode == MySqlErrorCode.LockDeadlock || sqlException.ErrorCode == MySqlErrorCode.LockWaitTimeout))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A command on this connection whose values @p0, @p1, ... are the given parameters.
        /// </summary>
        public DbCommand CreateCommand(string sql, params object[] parameters)
        {
            var command = m_connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
            }
            return command;
        }

        public int ExecuteNonQuery(string sql, params object[] parameters)
        {
            using (DbCommand command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row, or null.
        /// </summary>
        public object ExecuteScalar(string sql, params object[] parameters)
        {
            using (DbCommand command = CreateCommand(sql, parameters))
            {
                object value = command.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            }
        }
    }
}
