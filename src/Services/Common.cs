/*
 * Fetches a list for a domain and type, filtered by two keywords, by calling pr_WMS_GetCommonList
 * and returning only its first result set, each row as a column-name dictionary.
 */
using System.Data;
using System.Data.SqlClient;
using Procurement.EntityFrameworkCore.SqlRepositories;

namespace Procurement.Services
{
    public class Common
    {
        private readonly ISqlRepository _repository;

        public Common(ISqlRepository sqlRepository)
        {
            _repository = sqlRepository;
        }

        /// <summary>
        /// 通用下拉列表
        /// </summary>
        public async Task<List<Dictionary<string, object>>> GetCommonItems(string domain, string type, string keyword, string keyword2)
        {
            // A null argument leaves Value null rather than DBNull.Value, so SqlClient sends no
            // value and the procedure either uses its default or reports the parameter as missing.
            SqlParameter[] parameters = {
                new SqlParameter(){ParameterName="@Domain",Value= domain,SqlDbType=SqlDbType.VarChar },
                new SqlParameter(){ParameterName="@Type",Value= type,SqlDbType=SqlDbType.VarChar },
                new SqlParameter(){ParameterName="@KeyWord",Value= keyword,SqlDbType=SqlDbType.VarChar },
                new SqlParameter(){ParameterName="@KeyWord2",Value= keyword2,SqlDbType=SqlDbType.VarChar }
            };
            return await _repository.GetSingleListByProcAsync("pr_WMS_GetCommonList", parameters);
        }
    }
}
