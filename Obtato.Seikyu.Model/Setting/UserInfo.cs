/*
 * Holds the company's own details as free-text strings and reports, through HasInput, whether any
 * of them has been filled in.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 自社情報
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>事業所名</summary>
        public string BusinessName { get; set; }

        /// <summary>郵便番号</summary>
        public string Zip { get; set; }

        /// <summary>住所1</summary>
        public string Address1 { get; set; }

        /// <summary>住所2</summary>
        public string Address2 { get; set; }

        /// <summary>電話番号</summary>
        public string Tel { get; set; }

        /// <summary>FAX番号</summary>
        public string Fax { get; set; }

        /// <summary>登録番号</summary>
        public string BusinessNumber { get; set; }

        /// <summary>どれかの項目が入力されているかどうか</summary>
        public bool HasInput
        {
            get
            {
                // This is true as soon as any one field is non-empty. Null and the empty string
                // both count as not entered, but a field holding only spaces counts as entered.
                // For example, setting only Tel gives true, and leaving all seven fields null
                // gives false.
                return !string.IsNullOrEmpty(BusinessName)
                    || !string.IsNullOrEmpty(Zip)
                    || !string.IsNullOrEmpty(Address1)
                    || !string.IsNullOrEmpty(Address2)
                    || !string.IsNullOrEmpty(Tel)
                    || !string.IsNullOrEmpty(Fax)
                    || !string.IsNullOrEmpty(BusinessNumber);
            }
        }
    }
}
