/*
 * Drops the ReductionType column from the ProductInfo table of the 19 database through the base
 * ExecuteNonQuery.
 */
using System;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To19
{
    class ConvertProductInfo : To19ConvertBasicBase
    {
        private const string DROP_REDUCTION_TYPE = 
        @"ALTER TABLE [ProductInfo] DROP COLUMN [ReductionType];";

        internal override void Convert()
        {
            // The SQL text has no placeholders, so string.Format returns it unchanged.
            base.ExecuteNonQuery(Seikyu19DBConnection, string.Format(
    DROP_REDUCTION_TYPE));
        }
    }
}
