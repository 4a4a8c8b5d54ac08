/*
 * Runs stored procedures against the "Default" connection string, opening and disposing a fresh
 * connection, command and reader inside every call. Each public method builds its command through
 * CreateCommand, which marks it as a stored procedure and attaches the caller's parameters. The
 * two reading methods turn rows into column-name dictionaries through ReadRowsAsync and differ
 * only in whether they move past the first result set.
 */
using System.Data;
using System.Data.SqlClient;

namespace Procurement.EntityFrameworkCore.SqlRepositories
{
    public class SqlRepository : ISqlRepository
    {
        private readonly string _connectionString;

        public SqlRepository(IConfiguration configuration)
        {
            _connectionString = configuration.GetConnectionString("Default");
        }

        public async Task<List<List<Dictionary<string, object>>>> GetListByProcAsync(string proc, SqlParameter[] parameters)
        {
            var lists = new List<List<Dictionary<string, object>>>();
            using var connection = new SqlConnection(_connectionString);
            using var command = CreateCommand(connection, proc, parameters);
            await connection.OpenAsync();
            using var reader = await command.ExecuteReaderAsync();
            // The first result set is read before NextResultAsync is asked, so a procedure that
            // selects nothing still yields one empty list rather than an empty outer list.
            do
            {
                lists.Add(await ReadRowsAsync(reader));
            } while (await reader.NextResultAsync());
            return lists;
        }

        public async Task<List<Dictionary<string, object>>> GetSingleListByProcAsync(string proc, SqlParameter[] parameters)
        {
            using var connection = new SqlConnection(_connectionString);
            using var command = CreateCommand(connection, proc, parameters);
            await connection.OpenAsync();
            using var reader = await command.ExecuteReaderAsync();
            // Result sets after the first are never read; disposing the reader discards them.
            return await ReadRowsAsync(reader);
        }

        public async Task<(bool success, string msg)> GetResultByProcAsync(string proc, SqlParameter[] parameters)
        {
            try
            {
                using var connection = new SqlConnection(_connectionString);
                using var command = CreateCommand(connection, proc, parameters);
                await connection.OpenAsync();
                await command.ExecuteNonQueryAsync();
                return (true, "0");
            }
            catch (SqlException ex)
            {
                // Only a SqlException becomes a (false, message) pair; any other exception still
                // reaches the caller.
                return (false, ex.Message);
            }
        }

        private static SqlCommand CreateCommand(SqlConnection connection, string proc, SqlParameter[] parameters)
        {
            var command = new SqlCommand(proc, connection) { CommandType = CommandType.StoredProcedure };
            command.Parameters.AddRange(parameters);
            return command;
        }

        private static async Task<List<Dictionary<string, object>>> ReadRowsAsync(SqlDataReader reader)
        {
            var rows = new List<Dictionary<string, object>>();
            while (await reader.ReadAsync())
            {
                var row = new Dictionary<string, object>();
                for (var i = 0; i < reader.FieldCount; i++)
                {
                    // DBNull becomes null, and because the indexer assigns, a repeated column name
                    // keeps the last value: SELECT 1 AS Id, 2 AS Id gives one entry, Id = 2.
                    row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                rows.Add(row);
            }
            return rows;
        }
    }
}
