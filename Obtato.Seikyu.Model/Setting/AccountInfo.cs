/*
 * Holds the bank account that payments are sent to as plain serializable strings, with HasInput
 * reporting whether any field has been filled in.
 */
using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 振込先口座
    /// </summary>
    [Serializable]
    public class AccountInfo
    {
        /// <summary>銀行名</summary>
        public string BankName { get; set; }

        /// <summary>銀行名のフリガナ</summary>
        public string BankKana { get; set; }

        /// <summary>銀行コード</summary>
        public string BankCode { get; set; }

        /// <summary>支店名</summary>
        public string BranchName { get; set; }

        /// <summary>支店名のフリガナ</summary>
        public string BranchKana { get; set; }

        /// <summary>支店コード</summary>
        public string BranchCode { get; set; }

        /// <summary>口座種別(普通、当座など)</summary>
        public string AccountType { get; set; }

        /// <summary>口座番号</summary>
        public string AccountNumber { get; set; }

        /// <summary>口座名義</summary>
        public string AccountName { get; set; }

        /// <summary>口座名義のフリガナ</summary>
        public string AccountKana { get; set; }

        /// <summary>どれかの項目が入力されているかどうか</summary>
        public bool HasInput
        {
            get
            {
                // Null and empty both count as not entered, but a whitespace-only value counts as
                // input; one filled field is enough to make this true, so a new instance with
                // every field null gives false.
                return !string.IsNullOrEmpty(BankName)
                    || !string.IsNullOrEmpty(BankKana)
                    || !string.IsNullOrEmpty(BankCode)
                    || !string.IsNullOrEmpty(BranchName)
                    || !string.IsNullOrEmpty(BranchKana)
                    || !string.IsNullOrEmpty(BranchCode)
                    || !string.IsNullOrEmpty(AccountType)
                    || !string.IsNullOrEmpty(AccountNumber)
                    || !string.IsNullOrEmpty(AccountName)
                    || !string.IsNullOrEmpty(AccountKana);
            }
        }
    }
}
