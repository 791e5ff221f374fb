/*
 * Adds a SQL Server Compact parameter by value, substituting DBNull.Value for a C# null so the
 * database receives NULL.
 */
namespace Obtato.Seikyu.Converter.Seikyu18.Data.DataSource.Core
{
    using System.Data.SqlServerCe;

    public static class SqlCeCommandExtensions
    {
        public static void AddWithValueNullConv(this SqlCeParameterCollection parameters, string parameterName, object val)
        {
            parameters.AddWithValue(parameterName, val ?? System.DBNull.Value);
        }
    }
}
