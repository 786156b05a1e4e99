/*
 * Runs stored procedures and other SQL commands for the repositories over one SqlConnection,
 * created from the connection string and opened by CreateCommandAsync before the first command.
 * Both public runners build their command through CreateCommandAsync, then either load the result
 * set into a new DataTable of type T or run the command and read its return value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DAL.Models
{
    /// <summary>
    /// The shared context: one SQL Server connection on which the repositories run their
    /// commands.
    /// </summary>
    public class DbContext
    {
        /// <summary>
        /// Shared by every command; once opened it stays open and is reused by later calls.
        /// </summary>
        private readonly SqlConnection connection;

        public DbContext(string connectionString)
        {
            connection = new SqlConnection(connectionString);
        }

        public SqlConnection GetConnection()
        {
            return connection;
        }

        /// <summary>
        /// Runs the command and returns its result set as a filled table.
        /// </summary>
        public async Task<T> GetTabularResultAsync<T>(CommandType commandType, string commandText, List<Parameter> parameters) where T : DataTable, new()
        {
            // Disposing the command and the reader leaves the shared connection open.
            using (SqlCommand command = await CreateCommandAsync(commandType, commandText, parameters))
            using (SqlDataReader reader = await command.ExecuteReaderAsync())
            {
                var table = new T();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// Runs the command and returns the value that comes back in its ReturnValue parameter.
        /// </summary>
        public async Task<int> GetResultFromReturnParameterAsync(string commandText, List<Parameter> parameters, CommandType commandType)
        {
            using (SqlCommand command = await CreateCommandAsync(commandType, commandText, parameters))
            {
                await command.ExecuteNonQueryAsync();
                // The caller must pass a Parameter whose Direction is ReturnValue, or Last throws
                // InvalidOperationException.
                SqlParameter returnParameter = command.Parameters.Cast<SqlParameter>().Last(p => p.Direction == ParameterDirection.ReturnValue);
                return Convert.ToInt32(returnParameter.Value);
            }
        }

        private async Task<SqlCommand> CreateCommandAsync(CommandType commandType, string commandText, List<Parameter> parameters)
        {
            // Opens the connection only when it is not already open, so the first call pays for
            // the open.
            if (connection.State != ConnectionState.Open)
                await connection.OpenAsync();

            var command = new SqlCommand(commandText, connection) { CommandType = commandType };
            foreach (Parameter parameter in parameters)
            {
                // A null Value is sent as DBNull.Value so the procedure gets SQL NULL rather than
                // treating the parameter as not supplied.
                command.Parameters.Add(new SqlParameter(parameter.ParameterName, parameter.Value ?? DBNull.Value)
                {
                    Direction = parameter.Direction
                });
            }
            return command;
        }
    }
}
