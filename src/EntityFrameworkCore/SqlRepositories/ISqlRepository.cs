using System.Data.SqlClient;

namespace Procurement.EntityFrameworkCore.SqlRepositories
{
    public interface ISqlRepository
    {
        /// <summary>
        /// Every result set the procedure selects, in order; a row is column name -> value.
        /// </summary>
        Task<List<List<Dictionary<string, object>>>> GetListByProcAsync(string proc, SqlParameter[] parameters);

        /// <summary>
        /// The first result set the procedure selects.
        /// </summary>
        Task<List<Dictionary<string, object>>> GetSingleListByProcAsync(string proc, SqlParameter[] parameters);

        /// <summary>
        /// Runs the procedure: (true, "0") when it completes, (false, the error's message) when the database raises one.
        /// </summary>
        Task<(bool success, string msg)> GetResultByProcAsync(string proc, SqlParameter[] parameters);
    }
}
