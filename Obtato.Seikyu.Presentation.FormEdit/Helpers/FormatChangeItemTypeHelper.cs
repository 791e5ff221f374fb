/*
 * Maps FormatChangeItemType values to Japanese display labels, one fixed string per listed value.
 */
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Helpers
{
    public static class FormatChangeItemTypeHelper
    {
        public static string ToDisplayString(this FormatChangeItemType formatChangeItemType)
        {
            switch (formatChangeItemType)
            {
                case FormatChangeItemType.CustomerCode:
                    return "得意先コード";
                case FormatChangeItemType.CustomerDepartment:
                    return "得意先担当者部署";
                case FormatChangeItemType.CustomerPosition:
                    return "得意先担当者役職";
                case FormatChangeItemType.CustomerTitle:
                    return "得意先担当者敬称";
                case FormatChangeItemType.CustomerTel:
                    return "得意先TEL";
                case FormatChangeItemType.CustomerFax:
                    return "得意先FAX";
                case FormatChangeItemType.ProductCode:
                    return "商品コード";
                case FormatChangeItemType.TaxTypeString:
                    return "課税区分";
                case FormatChangeItemType.PageIndex:
                    return "ページ番号";
                case FormatChangeItemType.MailingHouse:
                    return "自社宛名";
                case FormatChangeItemType.ConsumptionTax:
                    return "消費税";
                // TotalWithoutTax uses the same label as ItemFooterType.TotalWdTax in
                // ItemFooterTypeHelper.
                case FormatChangeItemType.TotalWithoutTax:
                    return "税抜額";
                case FormatChangeItemType.RecieptIncludedTax:
                    return "内消費税";
                // A value without a case gives null rather than an exception, unlike
                // ItemFooterTypeHelper, so callers must handle a missing label.
                default:
                    return null;
            }
        }
    }
}
