/*
 * Holds the customer fields of a customer form as eleven string value wrappers and connects them
 * to the text boxes on the form's single page. When the model changes to a Customer, its fields
 * are copied into the wrappers, the layout is taken from Founder, and a format is loaded. When the
 * layout changes, one page is built from it and made the only entry in Pages. Each text box whose
 * layout control type names a customer field then receives that field's wrapper as its data.
 * Controls and view model therefore hold the same wrapper objects, not copies of their strings.
 */
using Unity;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// 顧客用帳票の編集画面の ViewModel クラスです。
    /// </summary>
    public class CustomerViewModel : MainContentViewModel
    {
        /// <summary>
        /// 顧客コードの設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerCode
        {
            get
            {
                return _customerCode;
            }
            set
            {
                // The comparison is on the wrapper, not on its Value, so writing
                // CustomerCode.Value never passes through this setter and raises no notification
                // here.
                if (_customerCode != value)
                {
                    _customerCode = value;
                    // Reuses the static event args cached for this property instead of allocating
                    // new ones on each change.
                    NotifyPropertyChanged(_customerCodeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 得意先名の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerName
        {
            get
            {
                return _customerName;
            }
            set
            {
                // Controls bound in SyncModelData were given the wrapper object itself, so
                // assigning a new wrapper here leaves them holding the old instance until
                // SyncModelData runs again.
                if (_customerName != value)
                {
                    _customerName = value;
                    NotifyPropertyChanged(_customerNameChangeArgs);
                }
            }
        }

        /// <summary>
        /// 郵便番号の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerZip
        {
            get
            {
                return _customerZip;
            }
            set
            {
                if (_customerZip != value)
                {
                    _customerZip = value;
                    NotifyPropertyChanged(_customerZipChangeArgs);
                }
            }
        }

        /// <summary>
        /// 住所1の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerAddress1
        {
            get
            {
                return _customerAddress1;
            }
            set
            {
                if (_customerAddress1 != value)
                {
                    _customerAddress1 = value;
                    NotifyPropertyChanged(_customerAddress1ChangeArgs);
                }
            }
        }

        /// <summary>
        /// 住所2の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerAddress2
        {
            get
            {
                return _customerAddress2;
            }
            set
            {
                if (_customerAddress2 != value)
                {
                    _customerAddress2 = value;
                    NotifyPropertyChanged(_customerAddress2ChangeArgs);
                }
            }
        }

        /// <summary>
        /// 電話の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerTel
        {
            get
            {
                return _customerTel;
            }
            set
            {
                if (_customerTel != value)
                {
                    _customerTel = value;
                    NotifyPropertyChanged(_customerTelChangeArgs);
                }
            }
        }

        /// <summary>
        /// FAXの設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerFax
        {
            get
            {
                return _customerFax;
            }
            set
            {
                if (_customerFax != value)
                {
                    _customerFax = value;
                    NotifyPropertyChanged(_customerFaxChangeArgs);
                }
            }
        }

        /// <summary>
        /// 役職の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerPosition
        {
            get
            {
                return _customerPosition;
            }
            set
            {
                if (_customerPosition != value)
                {
                    _customerPosition = value;
                    NotifyPropertyChanged(_customerPositionChangeArgs);
                }
            }
        }

        /// <summary>
        /// 部署の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerDepartment
        {
            get
            {
                return _customerDepartment;
            }
            set
            {
                if (_customerDepartment != value)
                {
                    _customerDepartment = value;
                    NotifyPropertyChanged(_customerDepartmentChangeArgs);
                }
            }
        }

        /// <summary>
        /// 得意先担当者名の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerContactPerson
        {
            get
            {
                return _customerContactPerson;
            }
            set
            {
                if (_customerContactPerson != value)
                {
                    _customerContactPerson = value;
                    NotifyPropertyChanged(_customerContactPersonChangeArgs);
                }
            }
        }

        /// <summary>
        /// 敬称の設定値を表す値ラッパです。
        /// </summary>
        public ValueWrapper<string> CustomerTitle
        {
            get
            {
                return _customerTitle;
            }
            set
            {
                if (_customerTitle != value)
                {
                    _customerTitle = value;
                    NotifyPropertyChanged(_customerTitleChangeArgs);
                }
            }
        }

        /// <summary>
        /// Model 変更時に顧客情報とレイアウトを読み込みます。
        /// </summary>
        protected override void OnModelChanged()
        {
            // Base handling runs first. The rest is skipped when Model is null or not a Customer,
            // which leaves the wrappers holding their earlier values and Layout unchanged.
            base.OnModelChanged();
            // 初期化
            Customer c = Model as Customer;
            if (c == null) { return; }

            // Model 内 Data 加工版
            LoadCustomerModel(c);
            
            // The layout comes from Founder, not from the Customer. LoadLayoutFormat then receives
            // a freshly constructed Format each time the model changes.
            Layout = Founder.Layout;
            // Layout 内 Data 加工版 LayoutData
            LoadLayoutFormat(new Format());

            
            
        }
        /// <summary>
        /// Layout 変更時にページを構築し、モデルデータと連携します。
        /// </summary>
        protected override void OnLayoutChanged()
        {
            // Layout must be non-null here, because its FormType is read to choose the page type
            // and the page then builds its controls from it.
            base.OnLayoutChanged();

            // ページ構築
            CurrentPage = CreatePage(Layout.FormType);
            // A customer form is shown as exactly one page, so that page is always index 0.
            CurrentPage.PageIndex = 0;
            // ラベルの生成
            CurrentPage.LoadLayout(Layout);

            // ページ数制御
            Pages = new System.Collections.ObjectModel.ObservableCollection<PageViewModel>();
            // Pages is replaced rather than cleared, so any pages from an earlier layout are
            // dropped and the collection holds only CurrentPage.
            Pages.Add(CurrentPage);
            // PageCount is fixed at 1 to match Pages. SyncModelData must come after LoadLayout,
            // because it binds to the controls that LoadLayout created; calling it earlier would
            // find none.
            PageCount = 1;

            // レイアウトの __値取得__ と モデルデータ (ここでは CustomerCode こういうの）の __同期__ 
            SyncModelData(CurrentPage);
        }
        /// <summary>
        /// Model の顧客情報をデータに変換して保存します。
        /// </summary>
        /// <param name="customer">対象の顧客情報。</param>
        private void LoadCustomerModel(Customer customer)
        {  
            // Only Value is written, so each wrapper keeps its identity and any controls already
            // bound to it see the new customer data. Model members map by name, except Zip, which
            // goes to CustomerZip.
            CustomerCode.Value = customer.CustomerCode;
            CustomerName.Value = customer.CustomerName;
            CustomerZip.Value = customer.Zip;
            CustomerAddress1.Value = customer.Address1;
            CustomerAddress2.Value = customer.Address2;
            CustomerTel.Value = customer.Tel;
            CustomerFax.Value = customer.Fax;
            CustomerPosition.Value = customer.Position;
            CustomerDepartment.Value = customer.Department;
            CustomerContactPerson.Value = customer.ContactPerson;
            CustomerTitle.Value = customer.Title;
        }
        /// <summary>
        /// レイアウト情報とモデル情報との連携を行います。
        /// </summary>
        /// <param name="page">ビューモデルのページオブジェクト。</param>
        private void SyncModelData(PageViewModel page)
        {
            // データ連携                
            var ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerCode);

            // Each query walks the whole control tree again and keeps only
            // StringBindTextBoxViewModel controls of one layout control type. With no match the
            // loop does nothing. With several matches, all of them get the same wrapper instance
            // and so share one value. Controls of other classes or types keep their Data
            // untouched.
            foreach (var ctl in ctls)
            {
                // Assigns the wrapper object, not its current string, so a later write to
                // CustomerCode.Value is visible through each bound control's Data.
                ctl.Data = CustomerCode;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerName);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerName;
            }
            // The layout type CustomerPostCode maps to the CustomerZip wrapper, even though the
            // names differ.
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerPostCode);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerZip;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerAddress1);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerAddress1;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerAddress2);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerAddress2;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerTel);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerTel;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerFax);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerFax;
            }
            // From here the layout types use SalesPerson names while the wrappers do not.
            // SalesPersonTitle goes to CustomerPosition, SalesPersonDept to CustomerDepartment,
            // SalesPerson to CustomerContactPerson, and SalesPersonHonor to CustomerTitle.
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPersonTitle);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerPosition;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPersonDept);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerDepartment;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPerson);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerContactPerson;
            }
            ctls = page.GetControlsAllWithRecursive().OfType<StringBindTextBoxViewModel>().Where(s => s.LayoutControlType == LayoutControlType.CustomerSalesPersonHonor);

            foreach (var ctl in ctls)
            {
                ctl.Data = CustomerTitle;
            }
        }
        #region プロパティ変更に使用

        /// <summary>
        /// These args are built once per class and reused by every instance on every notification.
        /// Each comes from a lambda over the property rather than a string literal, so a renamed
        /// property is checked by the compiler.
        /// </summary>
        private static PropertyChangedEventArgs _customerCodeChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerCode);
        private static PropertyChangedEventArgs _customerNameChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerName);
        private static PropertyChangedEventArgs _customerZipChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerZip);
        private static PropertyChangedEventArgs _customerAddress1ChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerAddress1);
        private static PropertyChangedEventArgs _customerAddress2ChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerAddress2);
        private static PropertyChangedEventArgs _customerTelChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerTel);
        private static PropertyChangedEventArgs _customerFaxChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerFax);
        private static PropertyChangedEventArgs _customerPositionChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerPosition);
        private static PropertyChangedEventArgs _customerDepartmentChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerDepartment);
        private static PropertyChangedEventArgs _customerContactPersonChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerContactPerson);
        private static PropertyChangedEventArgs _customerTitleChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerTitle);
        #endregion

        #region 値ラッパ
        /// <summary>
        /// Every wrapper exists from construction, so the properties are non-null unless a caller
        /// assigns null. This lets LoadCustomerModel write Value without checks.
        /// </summary>
        private ValueWrapper<string> _customerCode = new ValueWrapper<string>();
        private ValueWrapper<string> _customerName = new ValueWrapper<string>();
        private ValueWrapper<string> _customerZip = new ValueWrapper<string>();
        private ValueWrapper<string> _customerAddress1 = new ValueWrapper<string>();
        private ValueWrapper<string> _customerAddress2 = new ValueWrapper<string>();
        private ValueWrapper<string> _customerTel = new ValueWrapper<string>();
        private ValueWrapper<string> _customerFax = new ValueWrapper<string>();
        private ValueWrapper<string> _customerPosition = new ValueWrapper<string>();
        private ValueWrapper<string> _customerDepartment = new ValueWrapper<string>();
        private ValueWrapper<string> _customerContactPerson = new ValueWrapper<string>();
        private ValueWrapper<string> _customerTitle = new ValueWrapper<string>();
        #endregion

    }
}
