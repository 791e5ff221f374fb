/*
 * Adds a SQL CE parameter, substituting DBNull.Value when the value is null so that it is stored
 * as a database NULL.
 */
using System.Data.SqlServerCe;
using System;

namespace Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.Core
{
    public static class SqlCeCommandExtensions
    {
        public static void AddWithValueNullConv(this SqlCeParameterCollection parameters,string parameterName,Object val)
        {
            parameters.AddWithValue(parameterName, val ?? DBNull.Value);
        }
    }
}
