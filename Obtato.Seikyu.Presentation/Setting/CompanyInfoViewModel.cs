/*
 * Lets the user edit their own company's details (name, postal code, addresses, phone, fax and
 * registration number) in a settings panel. The constructor copies the given UserInfo into the
 * properties, and GetData writes the properties back into that same object and returns it. When
 * the postal code field loses focus, the address is looked up through a container-resolved
 * IZipService and placed in Address1. Address1 is filled directly if empty, or overwritten only
 * after the user confirms. When the registration number field loses focus, it is checked for the
 * form T plus 13 digits. A failure shows an error and sends the user back to this panel through
 * SettingViewModel, which must be set before that command runs.
 */
using Unity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Obtato.Seikyu.BizLogic.Data;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Converter;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Logic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// 自社情報をデータ化するViewModel
    /// </summary>
    public class CompanyInfoViewModel : UCSettingViewModelBase<UserInfo>
    {
        /// <summary>
        /// 表示名
        /// </summary>
        private const string DISPLAY_NAME = "自社情報の編集";

        /// <summary>
        /// The record passed to the constructor; GetData mutates and returns this same instance, so
        /// edits land in the caller's object.
        /// </summary>
        private UserInfo _userInfo;

        public string BusinessName { get; set; }

        /// <summary>
        /// Cached once and reused by every Address1 change; Address1 raises a notification so that
        /// an address filled in by the postal code lookup shows in the view.
        /// </summary>
        private static PropertyChangedEventArgs _address1ChangeArgs = ObservableHelper.CreateArgs<CompanyInfoViewModel>(x => x.Address1);
        private SimpleCommand<object, object> _lostFocusZipCommand;
        /// <summary>
        /// Created on first read and reused afterwards; it runs the address lookup when the postal
        /// code field loses focus.
        /// </summary>
        public SimpleCommand<object, object> LostFocusZipCommand
        {
            get
            {
                if (_lostFocusZipCommand != null)
                { return _lostFocusZipCommand; }

                _lostFocusZipCommand = new SimpleCommand<object, object>(this.OnLostFocusZip);
                return _lostFocusZipCommand;
            }
        }

        string _zip;
        /// <summary>
        /// The setter raises no notification; the lookup runs only when the field loses focus, not
        /// on each keystroke.
        /// </summary>
        public string Zip
        {
            get { return _zip; }
            set
            {
                _zip = value;
            }
        }

        string _address1;
        public string Address1
        {
            get { return _address1; }
            set
            {
                _address1 = value;
                NotifyPropertyChanged(_address1ChangeArgs);
            }
        }

        public string Address2 { get; set; }

        public string Tel { get; set; }

        public string Fax { get; set; }

        string _businessNumber;
        /// <summary>
        /// The value is validated only when the field loses focus, through
        /// LostFocusBusinessNumberCommand.
        /// </summary>
        public string BusinessNumber 
        {
            get { return _businessNumber; }
            set
            {
                _businessNumber = value;
            }
        }

        private SimpleCommand<object, object> _lostFocusBusinessNumberCommand;
        public SimpleCommand<object, object> LostFocusBusinessNumberCommand
        {
            get
            {
                if (_lostFocusBusinessNumberCommand != null)
                { return _lostFocusBusinessNumberCommand; }

                _lostFocusBusinessNumberCommand = new SimpleCommand<object, object>(this.OnLostFocusBusinessNumber);
                return _lostFocusBusinessNumberCommand;
            }
        }

        private bool _isBusinessNumberForcus;
        private static PropertyChangedEventArgs _isBusinessNumberForcusChangeArgs = ObservableHelper.CreateArgs<CompanyInfoViewModel>(x => x.IsBusinessNumberForcus);
        /// <summary>
        /// Set to true after a failed registration number check so the view can move focus back to
        /// that field; the setter raises a notification every time, even when the value is
        /// unchanged.
        /// </summary>
        public bool IsBusinessNumberForcus
        {
            get { return _isBusinessNumberForcus; }
            set
            {
                _isBusinessNumberForcus = value;
                NotifyPropertyChanged(_isBusinessNumberForcusChangeArgs);
            }
        }

        /// <summary>
        /// Read for IsCancel and written through IsCompanyInfoSelected when the registration number
        /// field loses focus.
        /// </summary>
        public SettingViewModel SettingViewModel { get; set; }
        /// <summary>
        /// 適格請求書発行事業者登録番号 整合性チェック OKかどうか
        /// trueの場合に整合性のあるデータで更新ボタンを押された場合のみ
        /// メッセージボックスを表示する
        /// </summary>
        public bool IsCheckedBusinessNumber { get; set; }

        public CompanyInfoViewModel(UserInfo userInfo)
        {
            _userInfo = userInfo;

            Logger = UnitySingleton.Instance.Container.Resolve<ElvevioLogger>();
            InitialLoad();

            // Set after loading, so a stored number counts as passing until its first focus-loss
            // check, whatever its format.
            IsCheckedBusinessNumber = true;
        }

        protected override void InitialLoad()
        {
            DisplayName = DISPLAY_NAME;
            ConvertDataToView();            
        }

        /// <summary>
        /// データを取得する
        /// </summary>
        /// <returns>取得したデータ</returns>
        public override UserInfo GetData()
        {
            // With no record, a fresh empty UserInfo is returned and the edits are dropped; this
            // also keeps ConvertViewToData from dereferencing a null record.
            if (_userInfo == null)
            {
                return new UserInfo();
            }

            ConvertViewToData();
            return _userInfo;
        }

        protected override void ConvertDataToView()
        {
            if (_userInfo == null)
            {
                return;
            }

            BusinessName = _userInfo.BusinessName;
            // Writing the backing fields directly means no Address1 notification fires during
            // load.
            _zip = _userInfo.Zip;
            _address1 = _userInfo.Address1;
            Address2 = _userInfo.Address2;
            Tel = _userInfo.Tel;
            Fax = _userInfo.Fax;
            BusinessNumber = _userInfo.BusinessNumber;
        }

        protected override void ConvertViewToData()
        {
            // Every field is copied back as is; BusinessNumber is copied whether or not the last
            // check passed.
            _userInfo.BusinessName = this.BusinessName;
            _userInfo.Zip = this.Zip;
            _userInfo.Address1 = this.Address1;
            _userInfo.Address2 = this.Address2;
            _userInfo.Tel = this.Tel;
            _userInfo.Fax = this.Fax;
            _userInfo.BusinessNumber = this.BusinessNumber;
        }

        private void OnLostFocusZip(object parameter)
        {
            // An empty postal code skips the lookup and leaves Address1 as it is.
            if (string.IsNullOrEmpty(Zip))
            {
                return;
            }

            string address1 = string.Empty;
            // On failure Address1 is left unchanged; the reason has already been logged by
            // GetAddress1FromZip.
            if (!GetAddress1FromZip(Zip, out address1))
            {
                return;
            }

            SetAddress1FromZip(address1);
        }

        /// <summary>
        /// 郵便番号→住所検索
        /// </summary>
        /// <param name="zip">郵便番号</param>
        /// <param name="address">住所</param>
        /// <returns>成功した場合true</returns>
        private bool GetAddress1FromZip(string zip, out string address)
        {
            Logger.Info("住所の取得");

            bool isSuccess = false;
            //住所→郵便番号サービスを生成
            IZipService zipService = UnitySingleton.Instance.Container.Resolve<IZipService>();

            // If the service cannot start, the error is logged and false is returned with an empty
            // address, and no dialog is shown to the user.
            try
            {
                zipService.Initialize();
            }
            catch (Exception ex)
            {
                address = string.Empty;
                Logger.Error(ex, "住所検索に失敗しました");
                return isSuccess;
            }

            //サービスから住所を取得
            isSuccess = zipService.TryGetAddress(zip, out address);
            // An empty address counts as failure even when TryGetAddress returned true, so a true
            // result from this method always comes with a non-empty address.
            if (string.IsNullOrEmpty(address))
            {
                Logger.Error(string.Format("郵便番号{0}の住所検索に失敗しました", zip));
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// 郵便番号から取得した住所をセットする
        /// </summary>
        /// <param name="address">住所</param>
        private void SetAddress1FromZip(string address)
        {
            //発行元の住所1をセットする
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            // There are three cases: if Address1 is empty it is filled, if it already matches
            // nothing happens, otherwise the user is asked. For example, Address1 "A" and a lookup
            // result of "B" show the overwrite prompt, and "B" is applied only on Yes.
            if (string.IsNullOrEmpty(Address1))
            {
                //空のときは上書き
                this.Address1 = address;
            }
            else if (address == Address1)
            {
                return;
            }
            else
            {
                //メッセージＧ９１３　自社情報1の上書き                    
                IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                MessageBoxResult result = dialogService.ShowG913("自社住所1");
                if (result == MessageBoxResult.Yes)
                {
                    this.Address1 = address;
                }
            }
        }

        /// <summary>
        /// 自社登録番号にフォーカスが外れた場合、処理
        /// </summary>
        /// <param name="parameter"></param>
        private void OnLostFocusBusinessNumber(object parameter)
        {
            // While the parent is cancelling, validation is skipped so no error dialog appears as
            // the user leaves.
            if (SettingViewModel.IsCancel)
            {
                return;
            }

            // This runs on every focus loss, so correcting the number resets the flag to true.
            IsCheckedBusinessNumber = CheckBusinessNumber();

            //エラー表示し、フォーカスを設定画面へ
            if (!IsCheckedBusinessNumber &&
                System.Windows.Application.Current != null)
            {
                //呼出し元が再びフォーカスを戻すため、エラー表示中に元へ戻したい
                Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;

                // メッセージボックス
                Action action = () =>
                {
                    IDialogService service = UnitySingleton.Instance.Container.Resolve<IDialogService>();                    
                    service.Show(Resources.Message007_M905, MessageBoxButton.OK, MessageBoxImage.Hand);

                    //設定ビューへ戻す
                    this.SettingViewModel.IsCompanyInfoSelected = true;

                    IsBusinessNumberForcus = true;
                };
                // BeginInvoke queues the dialog, panel reselection and focus request to run after
                // this handler returns, instead of inside the focus change that triggered it.
                dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// 適格請求書発行事業者登録番号　整合性チェック
        /// </summary>
        /// <returns>OKならTrue</returns>
        private bool CheckBusinessNumber()
        {
            bool result = false;

            if (string.IsNullOrEmpty(BusinessNumber))
            {
                // An empty number passes the check.
                return true;//未入力はOK
            }

            //先頭T + 数字13の形式か
            if (BusinessNumber.Length == 14 && BusinessNumber[0] == 'T')
            {
                result = BusinessNumber.Substring(1, 13).All(char.IsDigit);
            }
            return result;
        }
    }
}
