using System.Data.SqlClient;
using System.Text.Json;

namespace Procurement.Helpers
{
    public static class SqlHelper
    {
        /// <summary>
        /// One parameter per property of the posted JSON object: a string gives its text,
        /// null gives DBNull, any other value its raw JSON text.
        /// </summary>
        public static SqlParameter[] CreateSqlParameters(JsonElement jsonElement)
        {
            return jsonElement.EnumerateObject()
                .Select(property => new SqlParameter("@" + property.Name, property.Value.ValueKind switch
                {
                    JsonValueKind.String => property.Value.GetString(),
                    JsonValueKind.Null => DBNull.Value,
                    _ => property.Value.GetRawText()
                }))
                .ToArray();
        }
    }
}
