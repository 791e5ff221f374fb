/*
 * Maps form types to new form objects and to Japanese display labels. Each switch throws
 * NotSupportedException for a type it does not handle.
 */
namespace Obtato.Seikyu.Converter.Seikyu20.Model.Helpers
{
    using System;

    /// <summary>
    /// 請求フォーム
    /// </summary>
    public static class FormTypeHelper
    {
        /// <summary>
        /// Quote and DeliveryInvoice share the FormQuoteDeliveryInvoice class, and FormType keeps
        /// them apart. AddressLabel and Total have labels in ToDisplayString but cannot be created
        /// here, so they throw.
        /// </summary>
        public static FormBase CreateIForm(this FormType formType, Guid id)
        {
            switch (formType)
            {
                case FormType.Quote:
                case FormType.DeliveryInvoice:
                    return new FormQuoteDeliveryInvoice(id) { FormType = formType };
                case FormType.Detailed:
                    return new FormDetailed(id) { FormType = formType };
                case FormType.Reciept:
                    return new FormRecipt(id) { FormType = formType };
                default:
                    throw new NotSupportedException(formType.ToString());
            }
        }

        /// <summary>
        /// Covers every type that CreateIForm handles, plus AddressLabel and Total.
        /// </summary>
        public static string ToDisplayString(this FormType formType)
        {
            switch (formType)
            {
                case FormType.Quote:
                    return "見積書";
                case FormType.DeliveryInvoice:
                    return "納品書・請求書";
                case FormType.Detailed:
                    return "請求明細書";
                case FormType.Reciept:
                    return "領収証";
                case FormType.AddressLabel:
                    return "宛名ラベル";
                case FormType.Total:
                    return "合計請求書";
                default:
                    throw new NotSupportedException(formType.ToString());
            }
        }
    }
}
