// Stand-in for System.Data.SqlClient.SqlException: a PostgreSQL error told in SQL Server's words where the data layer
// reads the text (a unique key violated, a database that can't be opened or reached, a full disk).
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    /// <summary>
    /// Carries only a message and an inner exception, with none of SqlClient's Number, Errors or
    /// Class properties.
    /// </summary>
    public sealed class SqlException : DbException
    {
        private SqlException(string message, Exception innerException) : base(message, innerException)
        {
        }

        internal static Exception From(Exception e, SqlConnection connection)
        {
            string database = connection == null ? String.Empty : connection.Database;
            PostgresException pg = e as PostgresException;
            if (pg != null)
            {
                switch (pg.SqlState)
                {
                    case PostgresErrorCodes.UniqueViolation:
                        return new SqlException("Violation of UNIQUE KEY constraint '" + pg.ConstraintName +
                            "'. Cannot insert duplicate key in object 'dbo." + pg.TableName + "'. " + pg.MessageText, e);
                    case PostgresErrorCodes.InvalidCatalogName:
                        return new SqlException("Cannot open database \"" + database + "\" requested by the login. The login failed. " + pg.MessageText, e);
                    case PostgresErrorCodes.DiskFull:
                    case PostgresErrorCodes.InsufficientResources:
                        return new SqlException("Could not allocate space for object in database '" + database +
                            "' because the filegroup is full. " + pg.MessageText, e);
                    default:
                        return new SqlException(pg.MessageText + " (" + pg.SqlState + ")", e);
                }
            }
            if (e is NpgsqlException || e is System.Net.Sockets.SocketException)
            {
                return new SqlException("A network-related or instance-specific error occurred while establishing a connection to SQL Server. " + e.Message, e);
            }
            // Errors that come neither from PostgreSQL, Npgsql nor sockets are returned as they
            // came, not as SqlException.
            return e;
        }
    }
}
