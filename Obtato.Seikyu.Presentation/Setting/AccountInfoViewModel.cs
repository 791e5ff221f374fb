/*
 * Edits the bank account settings. The constructor copies the given AccountInfo into ten string
 * properties, and GetData copies them back into that same instance and returns it, so the caller's
 * object changes. A null account shows empty fields, and GetData then returns a fresh AccountInfo
 * and drops any edits.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 設定画面「振込先口座」のビューモデル
    /// </summary>
    public class AccountInfoViewModel : UCSettingViewModelBase<AccountInfo>
    {
        private const string DISPLAY_NAME = "振込先口座";

        private AccountInfo _accountInfo;

        public AccountInfoViewModel(AccountInfo accountInfo)
        {
            _accountInfo = accountInfo;
            // InitialLoad must run after _accountInfo is assigned, because it copies from that
            // field.
            InitialLoad();
        }

        /// <summary>
        /// These are plain auto-properties that raise no PropertyChanged; bindings write into them
        /// and GetData reads them back.
        /// </summary>
        public string BankName { get; set; }
        public string BankKana { get; set; }
        public string BankCode { get; set; }
        public string BranchName { get; set; }
        public string BranchKana { get; set; }
        public string BranchCode { get; set; }
        public string AccountType { get; set; }
        public string AccountNumber { get; set; }
        public string AccountName { get; set; }
        public string AccountKana { get; set; }

        public override AccountInfo GetData()
        {
            if (_accountInfo == null)
            {
                return new AccountInfo();
            }

            // Edits reach the held AccountInfo only here, so reading it before GetData still shows
            // the loaded values.
            ConvertViewToData();
            return _accountInfo;
        }

        protected override void InitialLoad()
        {
            DisplayName = DISPLAY_NAME;
            ConvertDataToView();
        }

        protected override void ConvertDataToView()
        {
            if (_accountInfo == null)
            {
                return;
            }

            BankName = _accountInfo.BankName;
            BankKana = _accountInfo.BankKana;
            BankCode = _accountInfo.BankCode;
            BranchName = _accountInfo.BranchName;
            BranchKana = _accountInfo.BranchKana;
            BranchCode = _accountInfo.BranchCode;
            AccountType = _accountInfo.AccountType;
            AccountNumber = _accountInfo.AccountNumber;
            AccountName = _accountInfo.AccountName;
            AccountKana = _accountInfo.AccountKana;
        }

        /// <summary>
        /// This method has no null check of its own; GetData calls it only after checking
        /// _accountInfo.
        /// </summary>
        protected override void ConvertViewToData()
        {
            _accountInfo.BankName = BankName;
            _accountInfo.BankKana = BankKana;
            _accountInfo.BankCode = BankCode;
            _accountInfo.BranchName = BranchName;
            _accountInfo.BranchKana = BranchKana;
            _accountInfo.BranchCode = BranchCode;
            _accountInfo.AccountType = AccountType;
            _accountInfo.AccountNumber = AccountNumber;
            _accountInfo.AccountName = AccountName;
            _accountInfo.AccountKana = AccountKana;
        }
    }
}
