using System;

namespace Obtato.Seikyu.Model.Helpers
{
    /// <summary>
    /// 帳票の種類についての処理。
    /// </summary>
    public static class FormTypeHelper
    {
        /// <summary>
        /// 帳票の種類に合う空の帳票を作る。見積書と納品書・請求書は同じクラスで持つ。
        /// 宛名ラベル・合計請求書・未設定は帳票として作れないので NotSupportedException。
        /// </summary>
        public static FormBase CreateIForm(this FormType formType, Guid id)
        {
            switch (formType)
            {
                case FormType.Quote:
                case FormType.DeliveryInvoice:
                    return new FormQuoteDeliveryInvoice { ID = id, FormType = formType };
                case FormType.Detailed:
                    return new FormDetailed { ID = id, FormType = formType };
                case FormType.Receipt:
                    return new FormRecipt { ID = id, FormType = formType };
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
                case FormType.Receipt:
                    return "領収証";
                case FormType.AddressList6:
                    return "宛名ラベル";
                case FormType.集計表:
                    return "合計請求書";
                default:
                    throw new NotSupportedException(formType.ToString());
            }
        }
    }
}
