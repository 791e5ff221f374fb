/*
 * Turns a FormType into a new form object of the matching class and into its Japanese display
 * name; both methods throw NotSupportedException carrying the enum name for values they do not
 * handle.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;

namespace Obtato.Seikyu.Converter.Seikyu18.Model.Helpers
{
    public static class FormTypeHelper
    {
        public static FormBase CreateIForm(this FormType formType, Guid id)
        {
            switch (formType)
            {
                case FormType.Quote:
                case FormType.DeliveryInvoice:
                    // Quote and DeliveryInvoice share one class, so setting FormType on the new
                    // object is what tells them apart.
                    return new FormQuoteDeliveryInvoice(id) { FormType = formType };
                case FormType.Detailed:
                    return new FormDetailed(id) { FormType = formType };
                case FormType.Reciept:
                    return new FormRecipt(id) { FormType = formType };
                default:
                    throw new NotSupportedException(formType.ToString());
            }
        }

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
                // AddressLabel and Total have display names here, but CreateIForm throws for them.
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
