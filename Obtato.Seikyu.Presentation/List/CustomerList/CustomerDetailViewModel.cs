/*
 * Backs the detail panel for one customer record. SetDetailData copies a Customer into bindable
 * string and rating properties, and the view edits those copies, not the model. On save, the
 * values are written back into the selected model after a snapshot of it is taken, and SaveEvent
 * subscribers receive that model; if a subscriber throws, the snapshot is written back. Setters
 * raise change notification only on a real change, while the focus flags fire once and fall back
 * to false so they can be raised again. ZipService is supplied by the Unity container through
 * property injection, and a zip-code lost-focus command uses it to offer an address for the first
 * address line.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    /// <summary>
    /// 得意先台帳データ詳細画面ViewModel
    /// </summary>
    public class CustomerDetailViewModel : ListDetailViewModelBase<Customer>
    {
        #region startup
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="customer">得意先台帳データ</param>
        /// <param name="isEdit">編集</param>
        public CustomerDetailViewModel(Customer customer, bool isEdit)
        {
            // A null customer is replaced with an empty one, so SetDetailData never receives null
            // from this path and the new-record flag stays false here.
            Customer m = customer;
            if (m == null)
            {
                m = new Customer();
            }

            // The base Initialize runs here and again at the end of SetDetailData, both times with
            // the same customer and edit flag.
            Initialize(m, isEdit);
            SetDetailData(m, isEdit);
        }

        /// <summary>
        /// 得意先台帳データ設定
        /// </summary>
        /// <param name="customer">得意先台帳データ</param>
        /// <param name="isEdit">編集</param>
        public override void SetDetailData(Customer customer, bool isEdit)
        {
            // _isNewMode is reset on every call and becomes true only when null is passed in. Save
            // and SaveCommandClick then put a null view model into their event arguments to mark a
            // new record.
            Customer m = customer;
            _isNewMode = false;
            if (m == null)
            {
                m = new Customer();
                _isNewMode = true;
            }

            // Each model value goes through its property setter, so bound controls are notified
            // only for values that differ from what is currently shown.
            CustomerCode = m.CustomerCode;
            CustomerName = m.CustomerName;
            // Names differ between layers: CustomerKana feeds CustomerNameKana, and further down
            // ContactPerson feeds CustomerSalesPeople; GetInputData maps them back the same way.
            CustomerNameKana = m.CustomerKana;
            CustomerZip = m.Zip;
            CustomerAddress1 = m.Address1;
            CustomerAddress2 = m.Address2;
            CustomerTel = m.Tel;
            CustomerFax = m.Fax;
            CustomerDepartment = m.Department;
            CustomerPosition = m.Position;
            CustomerSalesPeople = m.ContactPerson;
            CustomerTitle = m.Title;
            // A new rating object is built on every call. The third argument is the negation of
            // UserDefined, the same sense GetInputData reverses through IsAutoRating when it
            // writes back.
            CustomerRating = new ListDetailPartsRatingProperty(m.Rating, isEdit, !m.UserDefined, m.FrecencyScore);
            CustomerMemo = m.Memo;
            // The invariant culture and the custom pattern give a fixed year/month/day layout with
            // an unpadded 24-hour hour, for example 9:05 rather than 09:05.
            CustomerUpdateDate = m.DateUpdated.ToString("yyyy/MM/dd H:mm", CultureInfo.InvariantCulture);
            CustomerCreateDate = m.DateCreated.ToString("yyyy/MM/dd H:mm", CultureInfo.InvariantCulture);

            // A customer without a name counts as not yet registered, so both timestamps are
            // cleared instead of showing whatever dates the empty model carries.
            if (string.IsNullOrEmpty(m.CustomerName))
            {
                CustomerCreateDate = string.Empty;
                CustomerUpdateDate = string.Empty;
            }

            // IsEditMode is assigned only after CustomerRating has been replaced, so
            // OnIsEditModeChanged, if this assignment raises it, reaches the rating object just
            // created.
            Initialize(m, isEdit);
            IsEditMode = isEdit;
        }

        /// <summary>
        /// サービスagent層InversionOfControl用プロパティ
        /// </summary>
        [Dependency]
        public IZipService ZipService { get; set; }
        #endregion

        #region binding property

        #region string CustomerCode
        /// <summary>
        /// 得意先コードプロパティ
        /// </summary>
        /// <value>得意先コード</value>
        public string CustomerCode
        {
            get { return _customerCode; }
            set
            {
                // Setters compare with the current value first, so assigning the same string,
                // including null over null, returns without raising PropertyChanged.
                if (CustomerCode == value)
                {
                    return;
                }

                _customerCode = value;
                // The static event-args instance is created once for the class and reused for
                // every notification of this property, on every instance.
                NotifyPropertyChanged(_customerCodeChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先コードフィールド
        /// </summary>
        private string _customerCode;

        /// <summary>
        /// 得意先コードプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerCodeChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerCode);
        #endregion

        #region string CustomerName
        /// <summary>
        /// 得意先名プロパティ
        /// </summary>
        /// <value>得意先名</value>
        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                // This property is what IsRequiredDataValid checks. The model's CustomerName,
                // which it mirrors, is what SetDetailData and CancelCommandClick test to tell an
                // unregistered record from a saved one.
                if (CustomerName == value)
                {
                    return;
                }

                _customerName = value;
                NotifyPropertyChanged(_customerNameChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先名フィールド
        /// </summary>
        private string _customerName;

        /// <summary>
        /// 得意先名プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerNameChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerName);
        #endregion

        #region string CustomerNameKana
        /// <summary>
        /// 得意先名フリガナプロパティ
        /// </summary>
        /// <value>得意先名フリガナ</value>
        public string CustomerNameKana
        {
            get { return _customerNameKana; }
            set
            {
                if (CustomerNameKana == value)
                {
                    return;
                }

                _customerNameKana = value;
                NotifyPropertyChanged(_customerNameKanaChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先名フリガナフィールド
        /// </summary>
        private string _customerNameKana;

        /// <summary>
        /// 得意先名フリガナプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerNameKanaChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerNameKana);
        #endregion

        #region string CustomerZip
        /// <summary>
        /// 得意先郵便番号プロパティ
        /// </summary>
        /// <value>得意先郵便番号</value>
        public string CustomerZip
        {
            get { return _customerZip; }
            set
            {
                // CustomerZip is the key OnCustomerZipLostFocusCommand passes to ZipService.
                // Setting it here does not start a lookup; only LostFocusZipCommand does.
                if (CustomerZip == value)
                {
                    return;
                }

                _customerZip = value;
                NotifyPropertyChanged(_customerZipChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先郵便番号フィールド
        /// </summary>
        private string _customerZip;

        /// <summary>
        /// 得意先郵便番号プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerZipChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerZip);
        #endregion

        #region string CustomerAddress1
        /// <summary>
        /// 得意先住所1プロパティ
        /// </summary>
        /// <value>得意先住所1</value>
        public string CustomerAddress1
        {
            get { return _customerAddress1; }
            set
            {
                // CustomerAddress1 is the only address field the zip lookup can overwrite;
                // CustomerAddress2 is never touched by it.
                if (CustomerAddress1 == value)
                {
                    return;
                }

                _customerAddress1 = value;
                NotifyPropertyChanged(_customerAddress1ChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先住所1フィールド
        /// </summary>
        private string _customerAddress1;

        /// <summary>
        /// 得意先住所1プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerAddress1ChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerAddress1);
        #endregion

        #region string CustomerAddress2
        /// <summary>
        /// 得意先住所2プロパティ
        /// </summary>
        /// <value>得意先住所2</value>
        public string CustomerAddress2
        {
            get { return _customerAddress2; }
            set
            {
                if (CustomerAddress2 == value)
                {
                    return;
                }

                _customerAddress2 = value;
                NotifyPropertyChanged(_customerAddress2ChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先住所2フィールド
        /// </summary>
        private string _customerAddress2;

        /// <summary>
        /// 得意先住所2プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerAddress2ChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerAddress2);
        #endregion

        #region string CustomerTel
        /// <summary>
        /// 得意先TELプロパティ
        /// </summary>
        /// <value>得意先TEL</value>
        public string CustomerTel
        {
            get { return _customerTel; }
            set
            {
                if (CustomerTel == value)
                {
                    return;
                }

                _customerTel = value;
                NotifyPropertyChanged(_customerTelChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先TELフィールド
        /// </summary>
        private string _customerTel;

        /// <summary>
        /// 得意先TELプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerTelChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerTel);
        #endregion

        #region string CustomerFax
        /// <summary>
        /// 得意先FAXプロパティ
        /// </summary>
        /// <value>得意先FAX</value>
        public string CustomerFax
        {
            get { return _customerFax; }
            set
            {
                if (CustomerFax == value)
                {
                    return;
                }

                _customerFax = value;
                NotifyPropertyChanged(_customerFaxChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先FAXフィールド
        /// </summary>
        private string _customerFax;

        /// <summary>
        /// 得意先FAXプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerFaxChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerFax);
        #endregion

        #region string CustomerDepartment
        /// <summary>
        /// 得意先部署プロパティ
        /// </summary>
        /// <value>得意先部署</value>
        public string CustomerDepartment
        {
            get { return _customerDepartment; }
            set
            {
                if (CustomerDepartment == value)
                {
                    return;
                }

                _customerDepartment = value;
                NotifyPropertyChanged(_customerDepartmentChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先部署フィールド
        /// </summary>
        private string _customerDepartment;

        /// <summary>
        /// 得意先部署プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerDepartmentChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerDepartment);
        #endregion

        #region string CustomerPosition
        /// <summary>
        /// 得意先職位プロパティ
        /// </summary>
        /// <value>得意先職位</value>
        public string CustomerPosition
        {
            get { return _customerPosition; }
            set
            {
                if (CustomerPosition == value)
                {
                    return;
                }

                _customerPosition = value;
                NotifyPropertyChanged(_customerPositionChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先職位フィールド
        /// </summary>
        private string _customerPosition;

        /// <summary>
        /// 得意先職位プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerPositionChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerPosition);
        #endregion

        #region string CustomerSalesPeople
        /// <summary>
        /// 得意先担当プロパティ
        /// </summary>
        /// <value>得意先担当</value>
        public string CustomerSalesPeople
        {
            get { return _customerSalesPeople; }
            set
            {
                if (CustomerSalesPeople == value)
                {
                    return;
                }

                _customerSalesPeople = value;
                NotifyPropertyChanged(_customerSalesPeopleChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先担当フィールド
        /// </summary>
        private string _customerSalesPeople;

        /// <summary>
        /// 得意先担当プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerSalesPeopleChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerSalesPeople);
        #endregion

        #region string CustomerTitle
        /// <summary>
        /// 得意先肩書きプロパティ
        /// </summary>
        /// <value>得意先肩書き</value>
        public string CustomerTitle
        {
            get { return _customerTitle; }
            set
            {
                if (CustomerTitle == value)
                {
                    return;
                }

                _customerTitle = value;
                NotifyPropertyChanged(_customerTitleChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先肩書きフィールド
        /// </summary>
        private string _customerTitle;

        /// <summary>
        /// 得意先肩書きプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerTitleChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerTitle);
        #endregion

        #region ListDetailPartsRatingProperty CustomerRating
        /// <summary>
        /// 得意先評価プロパティ
        /// </summary>
        /// <value>得意先評価</value>
        public ListDetailPartsRatingProperty CustomerRating
        {
            get { return _customerRating; }
            set
            {
                // SetDetailData assigns a newly constructed rating object here on each call.
                // Unless that type defines == otherwise, the comparison fails and the binding is
                // notified every time, even when the values match.
                if (_customerRating == value)
                {
                    return;
                }

                _customerRating = value;
                NotifyPropertyChanged(_customerRatingChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先評価フィールド
        /// </summary>
        private ListDetailPartsRatingProperty _customerRating;

        /// <summary>
        /// 得意先評価プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerRatingChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerRating);
        #endregion

        #region string CustomerMemo
        /// <summary>
        /// 得意先備考プロパティ
        /// </summary>
        /// <value>得意先備考</value>
        public string CustomerMemo
        {
            get { return _customerMemo; }
            set
            {
                if (CustomerMemo == value)
                {
                    return;
                }

                _customerMemo = value;
                NotifyPropertyChanged(_customerMemoChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先備考フィールド
        /// </summary>
        private string _customerMemo;

        /// <summary>
        /// 得意先備考プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerMemoChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerMemo);
        #endregion

        #region string CustomerUpdateDate
        /// <summary>
        /// 得意先更新日付プロパティ
        /// </summary>
        /// <value>得意先更新日付</value>
        public string CustomerUpdateDate
        {
            get { return _customerUpdateDate; }
            set
            {
                // The date properties hold preformatted text, not DateTime values. Only
                // SetDetailData writes them, and GetInputData does not copy them back to the
                // model.
                if (CustomerUpdateDate == value)
                {
                    return;
                }

                _customerUpdateDate = value;
                NotifyPropertyChanged(_customerUpdateDateChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先更新日付フィールド
        /// </summary>
        private string _customerUpdateDate;

        /// <summary>
        /// 得意先更新日付プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerUpdateDateChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerUpdateDate);
        #endregion

        #region string CustomerCreateDate
        /// <summary>
        /// 得意先登録日付プロパティ
        /// </summary>
        /// <value>得意先登録日付</value>
        public string CustomerCreateDate
        {
            get { return _customerCreateDate; }
            set
            {
                if (CustomerCreateDate == value)
                {
                    return;
                }

                _customerCreateDate = value;
                NotifyPropertyChanged(_customerCreateDateChangedArgs);
            }
        }

        /// <summary>
        /// クライアント側得意先登録日付フィールド
        /// </summary>
        private string _customerCreateDate;

        /// <summary>
        /// 得意先登録日付プロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerCreateDateChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerCreateDate);
        #endregion

        #region bool CustomerCodeFocus
        /// <summary>
        /// 得意先コードフォーカスプロパティ
        /// </summary>
        public bool CustomerCodeFocus
        {
            get { return _customerCodeFocus; }
            set
            {
                if (CustomerCodeFocus == value)
                {
                    return;
                }

                // Focus flags act as one-shot triggers: the field holds true only while
                // PropertyChanged is raised, so a binding that reads the getter at that moment
                // sees true.
                _customerCodeFocus = value;
                NotifyPropertyChanged(_customerCodeFocusChangedArgs);
                // Resetting to false after notifying lets the next true pass the equality check
                // again. True is stored, notified and cleared; a later true compares against false
                // and fires once more, while assigning false returns early.
                _customerCodeFocus = false;
            }
        }

        /// <summary>
        /// 得意先コードのフォーカスフィールド
        /// </summary>
        private bool _customerCodeFocus;

        /// <summary>
        /// 得意先コードフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerCodeFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerCodeFocus);
        #endregion

        #region bool CustomerNameFocus
        /// <summary>
        /// 得意先名フォーカスプロパティ
        /// </summary>
        public bool CustomerNameFocus
        {
            get { return _customerNameFocus; }
            set
            {
                if (CustomerNameFocus == value)
                {
                    return;
                }

                // SaveCommandClick raises this when the required name is missing, to move the
                // cursor back to the name box.
                _customerNameFocus = value;
                NotifyPropertyChanged(_customerNameFocusChangedArgs);
                _customerNameFocus = false;
            }
        }

        /// <summary>
        /// 得意先名のフォーカスフィールド
        /// </summary>
        private bool _customerNameFocus;

        /// <summary>
        /// 得意先名フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerNameFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerNameFocus);
        #endregion

        #region bool CustomerNameKanaFocus
        /// <summary>
        /// 得意先名フリガナフォーカスプロパティ
        /// </summary>
        public bool CustomerNameKanaFocus
        {
            get { return _customerNameKanaFocus; }
            set
            {
                if (CustomerNameKanaFocus == value)
                {
                    return;
                }

                // ChangeEditCommandExecute raises this when the clicked element's parameter is
                // "CustomerNameKana"; the other field focus flags follow the same pattern.
                _customerNameKanaFocus = value;
                NotifyPropertyChanged(_customerNameKanaFocusChangedArgs);
                _customerNameKanaFocus = false;
            }
        }

        /// <summary>
        /// 得意先名フリガナのフォーカスフィールド
        /// </summary>
        private bool _customerNameKanaFocus;

        /// <summary>
        /// 得意先名フリガナフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerNameKanaFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerNameKanaFocus);
        #endregion

        #region bool CustomerZipFocus
        /// <summary>
        /// 得意先郵便番号フォーカスプロパティ
        /// </summary>
        public bool CustomerZipFocus
        {
            get { return _customerZipFocus; }
            set
            {
                if (CustomerZipFocus == value)
                {
                    return;
                }

                _customerZipFocus = value;
                NotifyPropertyChanged(_customerZipFocusChangedArgs);
                _customerZipFocus = false;
            }
        }

        /// <summary>
        /// 得意先郵便番号のフォーカスフィールド
        /// </summary>
        private bool _customerZipFocus;

        /// <summary>
        /// 得意先郵便番号フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerZipFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerZipFocus);
        #endregion

        #region bool CustomerAddress1Focus
        /// <summary>
        /// 得意先住所1フォーカスプロパティ
        /// </summary>
        public bool CustomerAddress1Focus
        {
            get { return _customerAddress1Focus; }
            set
            {
                if (CustomerAddress1Focus == value)
                {
                    return;
                }

                _customerAddress1Focus = value;
                NotifyPropertyChanged(_customerAddress1FocusChangedArgs);
                _customerAddress1Focus = false;
            }
        }

        /// <summary>
        /// 得意先住所1のフォーカスフィールド
        /// </summary>
        private bool _customerAddress1Focus;

        /// <summary>
        /// 得意先住所1フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerAddress1FocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerAddress1Focus);
        #endregion

        #region bool CustomerAddress2Focus
        /// <summary>
        /// 得意先住所2フォーカスプロパティ
        /// </summary>
        public bool CustomerAddress2Focus
        {
            get { return _customerAddress2Focus; }
            set
            {
                if (CustomerAddress2Focus == value)
                {
                    return;
                }

                _customerAddress2Focus = value;
                NotifyPropertyChanged(_customerAddress2FocusChangedArgs);
                _customerAddress2Focus = false;
            }
        }

        /// <summary>
        /// 得意先住所2のフォーカスフィールド
        /// </summary>
        private bool _customerAddress2Focus;

        /// <summary>
        /// 得意先住所2フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerAddress2FocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerAddress2Focus);
        #endregion

        #region bool CustomerTelFocus
        /// <summary>
        /// 得意先TELフォーカスプロパティ
        /// </summary>
        public bool CustomerTelFocus
        {
            get { return _customerTelFocus; }
            set
            {
                if (CustomerTelFocus == value)
                {
                    return;
                }

                _customerTelFocus = value;
                NotifyPropertyChanged(_customerTelFocusChangedArgs);
                _customerTelFocus = false;
            }
        }

        /// <summary>
        /// 得意先TELのフォーカスフィールド
        /// </summary>
        private bool _customerTelFocus;

        /// <summary>
        /// 得意先TELフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerTelFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerTelFocus);
        #endregion

        #region bool CustomerFaxFocus
        /// <summary>
        /// 得意先FAXフォーカスプロパティ
        /// </summary>
        public bool CustomerFaxFocus
        {
            get { return _customerFaxFocus; }
            set
            {
                if (CustomerFaxFocus == value)
                {
                    return;
                }

                _customerFaxFocus = value;
                NotifyPropertyChanged(_customerFaxFocusChangedArgs);
                _customerFaxFocus = false;
            }
        }

        /// <summary>
        /// 得意先FAXのフォーカスフィールド
        /// </summary>
        private bool _customerFaxFocus;

        /// <summary>
        /// 得意先FAXフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerFaxFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerFaxFocus);
        #endregion

        #region bool CustomerDepartmentFocus
        /// <summary>
        /// 得意先部署フォーカスプロパティ
        /// </summary>
        public bool CustomerDepartmentFocus
        {
            get { return _customerDepartmentFocus; }
            set
            {
                if (CustomerDepartmentFocus == value)
                {
                    return;
                }

                _customerDepartmentFocus = value;
                NotifyPropertyChanged(_customerDepartmentFocusChangedArgs);
                _customerDepartmentFocus = false;
            }
        }

        /// <summary>
        /// 得意先部署のフォーカスフィールド
        /// </summary>
        private bool _customerDepartmentFocus;

        /// <summary>
        /// 得意先部署フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerDepartmentFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerDepartmentFocus);
        #endregion

        #region bool CustomerPositionFocus
        /// <summary>
        /// 得意先職位フォーカスプロパティ
        /// </summary>
        public bool CustomerPositionFocus
        {
            get { return _customerPositionFocus; }
            set
            {
                if (CustomerPositionFocus == value)
                {
                    return;
                }

                _customerPositionFocus = value;
                NotifyPropertyChanged(_customerPositionFocusChangedArgs);
                _customerPositionFocus = false;
            }
        }

        /// <summary>
        /// 得意先職位のフォーカスフィールド
        /// </summary>
        private bool _customerPositionFocus;

        /// <summary>
        /// 得意先職位フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerPositionFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerPositionFocus);
        #endregion

        #region bool CustomerSalesPeopleFocus
        /// <summary>
        /// 得意先担当フォーカスプロパティ
        /// </summary>
        public bool CustomerSalesPeopleFocus
        {
            get { return _customerSalesPeopleFocus; }
            set
            {
                if (CustomerSalesPeopleFocus == value)
                {
                    return;
                }

                _customerSalesPeopleFocus = value;
                NotifyPropertyChanged(_customerSalesPeopleFocusChangedArgs);
                _customerSalesPeopleFocus = false;
            }
        }

        /// <summary>
        /// 得意先担当のフォーカスフィールド
        /// </summary>
        private bool _customerSalesPeopleFocus;

        /// <summary>
        /// 得意先担当フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerSalesPeopleFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerSalesPeopleFocus);
        #endregion

        #region bool CustomerTitleFocus
        /// <summary>
        /// 得意先肩書きフォーカスプロパティ
        /// </summary>
        public bool CustomerTitleFocus
        {
            get { return _customerTitleFocus; }
            set
            {
                if (CustomerTitleFocus == value)
                {
                    return;
                }

                _customerTitleFocus = value;
                NotifyPropertyChanged(_customerTitleFocusChangedArgs);
                _customerTitleFocus = false;
            }
        }

        /// <summary>
        /// 得意先肩書きのフォーカスフィールド
        /// </summary>
        private bool _customerTitleFocus;

        /// <summary>
        /// 得意先肩書きフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerTitleFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerTitleFocus);
        #endregion

        #region bool CustomerMemoFocus
        /// <summary>
        /// 得意先備考フォーカスプロパティ
        /// </summary>
        public bool CustomerMemoFocus
        {
            get { return _customerMemoFocus; }
            set
            {
                if (CustomerMemoFocus == value)
                {
                    return;
                }

                _customerMemoFocus = value;
                NotifyPropertyChanged(_customerMemoFocusChangedArgs);
                _customerMemoFocus = false;
            }
        }

        /// <summary>
        /// 得意先備考のフォーカスフィールド
        /// </summary>
        private bool _customerMemoFocus;

        /// <summary>
        /// 得意先備考フォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _customerMemoFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CustomerMemoFocus);
        #endregion

        #region bool CancelFocus
        /// <summary>
        /// キャンセルボタンフォーカスプロパティ
        /// </summary>
        public bool CancelFocus
        {
            get { return _cancelFocus; }
            set
            {
                if (CancelFocus == value)
                {
                    return;
                }

                // ChangeEditCommandExecute raises CancelFocus once it gets past its first
                // edit-mode check, before any field-specific focus.
                _cancelFocus = value;
                NotifyPropertyChanged(_cancelFocusChangedArgs);
                _cancelFocus = false;
            }
        }

        /// <summary>
        /// キャンセルボタンのフォーカスフィールド
        /// </summary>
        private bool _cancelFocus;

        /// <summary>
        /// キャンセルボタンフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _cancelFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.CancelFocus);
        #endregion

        #region bool SaveFocus
        /// <summary>
        /// 保存ボタンフォーカスプロパティ
        /// </summary>
        public bool SaveFocus
        {
            get { return _saveFocus; }
            set
            {
                if (SaveFocus == value)
                {
                    return;
                }

                // SaveFocus is raised only after validation has passed in SaveCommandClick.
                _saveFocus = value;
                NotifyPropertyChanged(_saveFocusChangedArgs);
                _saveFocus = false;
            }
        }

        /// <summary>
        /// 保存ボタンのフォーカスフィールド
        /// </summary>
        private bool _saveFocus;

        /// <summary>
        /// 保存ボタンフォーカスプロパティ変更通知引数
        /// </summary>
        private static PropertyChangedEventArgs _saveFocusChangedArgs = ObservableHelper.CreateArgs<CustomerDetailViewModel>(x => x.SaveFocus);
        #endregion

        #region CustomerViewModel SelectedViewModel
        /// <summary>
        /// 選択データViewModelプロパティ
        /// </summary>
        /// <value>選択データViewModel</value>
        public CustomerViewModel SelectedViewModel
        {
            get { return _selectedViewModel; }
            set
            {
                // The handler is detached from the previous model before switching, so a model
                // that is no longer selected stops updating this panel's rating.
                if (SelectedModel != null)
                {
                    SelectedModel.PropertyChanged -= SelectedModel_PropertyChanged;
                }

                // There is no equality check: assigning the same view model detaches and
                // reattaches the handler, which leaves exactly one subscription.
                _selectedViewModel = value;
                // SelectedModel, the object the save, backup and restore methods act on, is taken
                // from the view model's Model here.
                SelectedModel = _selectedViewModel.Model;
                SelectedModel.PropertyChanged += SelectedModel_PropertyChanged;
            }
        }

        /// <summary>
        /// クライアント側選択データViewModelフィールド
        /// </summary>
        private CustomerViewModel _selectedViewModel;

        /// <summary>
        /// 選択データModelプロパティ変更時の処理
        /// </summary>
        private void SelectedModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // In edit mode the rating control holds the user's unsaved choice, so changes on the
            // model side are not drawn over it.
            if (IsEditMode)
            {
                return;
            }

            // Only Rating and UserDefined affect the rating display. UserDefined true means a
            // manual rating, hence the negation passed as the automatic flag.
            if (e.PropertyName == "Rating" ||
                e.PropertyName == "UserDefined")
            {
                CustomerRating.UpdateRatingDisplay(SelectedModel.Rating, !SelectedModel.UserDefined);
            }
        }
        #endregion

        #region SimpleCommand<object, object> LostFocusZipCommand
        /// <summary>
        /// 得意先郵便番号Lost Focusでの辞書サーチコマンド
        /// </summary>
        public SimpleCommand<object, object> LostFocusZipCommand
        {
            get
            {
                // The command is created on first read and cached, so every read returns the same
                // command instance.
                if (_lostFocusZipCommand != null)
                {
                    return _lostFocusZipCommand;
                }

                _lostFocusZipCommand = new SimpleCommand<object, object>(OnCustomerZipLostFocusCommand);
                return _lostFocusZipCommand;
            }
        }
        #endregion

        #region DetailPanelEditEventArgs<CustomerViewModel> SaveEvent
        /// <summary>
        /// 新規登録、編集保存切替完了通知イベントハンドリングメソッド
        /// </summary>
        public event EventHandler<DetailPanelEditEventArgs<CustomerViewModel>> SaveEvent;
        #endregion

        #endregion

        #region public override method
        /// <summary>
        /// 必須データ入力確認
        /// </summary>
        /// <returns>入力済みであればtrueを返す</returns>
        public override bool IsRequiredDataValid()
        {
            // Trim makes a name of only spaces count as missing; for example "  " gives false.
            return !string.IsNullOrEmpty(CustomerName.Trim());
        }

        /// <summary>
        /// 詳細データ保存
        /// </summary>
        /// <returns>処理に成功した場合はtrueを返す</returns>
        public override bool Save()
        {
            // This path does not check IsRequiredDataValid and does not change IsEditMode; it
            // reports failure only through its return value.
            Logger.Info("得意先台帳 詳細保存");

            // バックアップ
            CreateBackup();

            // 入力値の正規化(得意先)
            GetInputData();

            // With no subscriber, nothing is called and Save still returns true.
            if (SaveEvent != null)
            {
                // A new record is signalled by a null view model plus the new flag; otherwise the
                // selected view model goes along with the model.
                DetailPanelEditEventArgs<CustomerViewModel> args = new DetailPanelEditEventArgs<CustomerViewModel>(
                    _isNewMode ? null : SelectedViewModel,
                    _isNewMode);

                try
                {
                    // GetInputData has already updated the model when subscribers run. Any
                    // exception they throw is swallowed here, after Restore rolls the model back
                    // to the snapshot.
                    SaveEvent(SelectedModel, args);
                }
                catch
                {
                    Restore();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 保存コマンド処理
        /// </summary>
        /// <param name="sender">決定コマンドパラメータ</param>
        protected override void SaveCommandClick(object sender)
        {
            // Validation comes first, so nothing is backed up or written when the name is blank.
            // The dialog is told which field is missing, and the cursor returns to that field.
            if (!IsRequiredDataValid())
            {
                DialogService.ShowG906("得意先名");
                CustomerNameFocus = true;
                return;
            }

            SaveFocus = true;
            Logger.Info("詳細保存");

            // The arguments depend only on _isNewMode and SelectedViewModel, and the following
            // steps change neither, so building them before the backup gives the same result as
            // building them after.
            DetailPanelEditEventArgs<CustomerViewModel> args = new DetailPanelEditEventArgs<CustomerViewModel>(
                _isNewMode ? null : SelectedViewModel,
                _isNewMode);

            // バックアップ
            CreateBackup();

            // Form values overwrite the model only after CreateBackup has captured its previous
            // state, which Restore needs if a subscriber fails.
            GetInputData();

            // isSave stays false when there is no subscriber, so the panel then remains in edit
            // mode.
            bool isSave = false;
            if (SaveEvent != null)
            {
                try
                {
                    SaveEvent(SelectedModel, args);
                    isSave = true;
                }
                catch
                {
                    isSave = false;
                    Restore();
                }
            }

            // Edit mode is left only after a successful handler, so on failure the user's input
            // stays on screen for another try.
            if (isSave)
            {
                IsEditMode = false;
            }
        }

        /// <summary>
        /// キャンセルコマンド処理
        /// </summary>
        /// <param name="sender">決定コマンドパラメータ</param>
        protected override void CancelCommandClick(object sender)
        {
            // The base cancel logic runs first. Afterwards the new-record flag is cleared, so a
            // later save from this panel counts as an edit unless SetDetailData is called with
            // null again.
            base.CancelCommandClick(sender);

            _isNewMode = false;
            // A selected model with no name was never registered. Instead of returning to its
            // empty details, the panel leaves edit mode and sets IsCountView and IsAllCount.
            if (string.IsNullOrEmpty(SelectedModel.CustomerName))
            {
                IsEditMode = false;
                IsCountView = true;
                IsAllCount = true;
            }
        }

        /// <summary>
        /// 保存コマンド実行可能判定処理
        /// </summary>
        /// <param name="sender">決定コマンドパラメータ</param>
        /// <returns>保存コマンドを実行してよい場合はtrueを返す</returns>
        protected override bool IsEnableExecuteSave(object sender)
        {
            // Without a selected model there is nothing for GetInputData to write into, so saving
            // is disabled.
            if (SelectedModel == null)
            {
                return false;
            }

            // Save stays disabled while the form is wholly at its default: every text field empty
            // after trimming and the rating automatic. For example, a memo of only spaces with an
            // automatic rating still counts as default, while any non-blank character or a manual
            // rating enables saving.
            bool isDefaultValue =
                string.IsNullOrEmpty(CustomerCode.Trim()) &&
                string.IsNullOrEmpty(CustomerName.Trim()) &&
                string.IsNullOrEmpty(CustomerNameKana.Trim()) &&
                string.IsNullOrEmpty(CustomerZip.Trim()) &&
                string.IsNullOrEmpty(CustomerAddress1.Trim()) &&
                string.IsNullOrEmpty(CustomerAddress2.Trim()) &&
                string.IsNullOrEmpty(CustomerTel.Trim()) &&
                string.IsNullOrEmpty(CustomerFax.Trim()) &&
                string.IsNullOrEmpty(CustomerDepartment.Trim()) &&
                string.IsNullOrEmpty(CustomerPosition.Trim()) &&
                string.IsNullOrEmpty(CustomerSalesPeople.Trim()) &&
                string.IsNullOrEmpty(CustomerTitle.Trim()) &&
                CustomerRating.IsAutoRating &&
                string.IsNullOrEmpty(CustomerMemo.Trim());

            return !isDefaultValue;
        }

        /// <summary>
        /// 画面の入力値を正規化する
        /// </summary>
        protected override void GetInputData()
        {
            // 得意先台帳
            SelectedModel.CustomerCode = CustomerCode;
            // Every editable property is written into the shared model object in place, which is
            // why both save paths call CreateBackup first. The displayed dates and DateUpdated are
            // not written here.
            SelectedModel.CustomerName = CustomerName;
            SelectedModel.CustomerKana = CustomerNameKana;
            SelectedModel.Zip = CustomerZip;
            SelectedModel.Address1 = CustomerAddress1;
            SelectedModel.Address2 = CustomerAddress2;
            SelectedModel.Tel = CustomerTel;
            SelectedModel.Fax = CustomerFax;
            SelectedModel.Department = CustomerDepartment;
            SelectedModel.Position = CustomerPosition;
            SelectedModel.ContactPerson = CustomerSalesPeople;
            SelectedModel.Title = CustomerTitle;
            // The rating value and its manual/automatic flag are written as a pair, with
            // UserDefined the inverse of IsAutoRating, matching how SetDetailData and
            // SelectedModel_PropertyChanged read them.
            SelectedModel.Rating = CustomerRating.Value;
            SelectedModel.UserDefined = !CustomerRating.IsAutoRating;
            SelectedModel.Memo = CustomerMemo;
        }
        #endregion

        #region protected override method
        /// <summary>
        /// 編集モードが変更されたときの処理を実行する
        /// </summary>
        /// <param name="newValue">変更先の値</param>
        protected override void OnIsEditModeChanged(bool newValue)
        {
            // This keeps the rating control's own edit state in step with the panel, since
            // SetDetailData passes the edit flag to its constructor only once.
            CustomerRating.IsEditMode = newValue;
        }

        /// <summary>
        /// 編集ボタンクリックコマンド
        /// </summary>
        /// <param name="param">パラメータ</param>
        protected override void ChangeEditCommandExecute(object param)
        {
            // A click while already editing is ignored, so focus is not pulled away from the field
            // being edited.
            if (IsEditMode)
            {
                return;
            }

            // The base method decides whether edit mode is actually entered; the later check stops
            // here if it was not.
            base.ChangeEditCommandExecute(param);

            // The command parameter names the element that was clicked. It is read before the mode
            // check but used only after it.
            string cp = (param as EventToCommandArgs).CommandParameter as string;

            // Cancel focus is raised before the mode check, so it fires even when edit mode was
            // not entered.
            CancelFocus = true;

            // 作業編集モードになっていなかったらここまで
            if (!IsEditMode)
            {
                return;
            }

            // Each parameter name moves focus to the matching input. The rating has no focus flag
            // of its own and sends focus to the customer code box, and an unknown or null name
            // leaves only the cancel focus raised.
            switch (cp)
            {
                case "CustomerCode":
                case "CustomerRating":
                    CustomerCodeFocus = true;
                    break;
                case "CustomerName":
                    CustomerNameFocus = true;
                    break;
                case "CustomerNameKana":
                    CustomerNameKanaFocus = true;
                    break;
                case "CustomerZip":
                    CustomerZipFocus = true;
                    break;
                case "CustomerAddress1":
                    CustomerAddress1Focus = true;
                    break;
                case "CustomerAddress2":
                    CustomerAddress2Focus = true;
                    break;
                case "CustomerTel":
                    CustomerTelFocus = true;
                    break;
                case "CustomerFax":
                    CustomerFaxFocus = true;
                    break;
                case "CustomerDepartment":
                    CustomerDepartmentFocus = true;
                    break;
                case "CustomerPosition":
                    CustomerPositionFocus = true;
                    break;
                case "CustomerSalesPeople":
                    CustomerSalesPeopleFocus = true;
                    break;
                case "CustomerTitle":
                    CustomerTitleFocus = true;
                    break;
                case "CustomerMemo":
                    CustomerMemoFocus = true;
                    break;
            }
        }
        #endregion

        #region event method
        /// <summary>
        /// 得意先郵便番号lost focus処理
        /// </summary>
        /// <param name="param">コマンドパラメータ</param>
        private void OnCustomerZipLostFocusCommand(object param)
        {
            // The lookup runs only for a non-empty zip and only in edit mode, so leaving the field
            // blank or in view mode does nothing.
            if (string.IsNullOrEmpty(CustomerZip))
            {
                return;
            }

            if (!IsEditMode)
            {
                return;
            }

            Logger.Info("郵便番号辞書検索");

            string findAddress = string.Empty;
            // When TryGetAddress returns false, the address fields are left as they are.
            if (!ZipService.TryGetAddress(CustomerZip, out findAddress))
            {
                return;
            }

            // There are three outcomes. An empty first address line is filled without asking; a
            // line that already begins with the found text, such as the found text followed by a
            // street number, is kept; anything else is replaced only after confirmation.
            if (string.IsNullOrEmpty(CustomerAddress1))
            {
                CustomerAddress1 = findAddress;
                NotifyPropertyChanged(_customerAddress1ChangedArgs);
            }
            else if (CustomerAddress1.StartsWith(findAddress))
            {
                return;
            }
            else if (DialogService.ShowG913("住所1") == System.Windows.MessageBoxResult.Yes)
            {
                // Replacing needs an explicit Yes; any other dialog answer keeps the existing
                // text.
                CustomerAddress1 = findAddress;
                NotifyPropertyChanged(_customerAddress1ChangedArgs);
            }
            return;
        }
        #endregion

        #region private method
        /// <summary>
        /// 選択データのバックアップを作成する
        /// </summary>
        private void CreateBackup()
        {
            // Snapshots every model value GetInputData can overwrite, plus DateUpdated, so Restore
            // can undo a failed save; each call replaces the previous snapshot.
            _backupCustomerCode = SelectedModel.CustomerCode;
            _backupCustomerName = SelectedModel.CustomerName;
            _backupCustomerKana = SelectedModel.CustomerKana;
            _backupZip = SelectedModel.Zip;
            _backupAddress1 = SelectedModel.Address1;
            _backupAddress2 = SelectedModel.Address2;
            _backupTel = SelectedModel.Tel;
            _backupFax = SelectedModel.Fax;
            _backupPosition = SelectedModel.Position;
            _backupDepartment = SelectedModel.Department;
            _backupContactPerson = SelectedModel.ContactPerson;
            _backupTitle = SelectedModel.Title;
            _backupMemo = SelectedModel.Memo;
            _backupRating = SelectedModel.Rating;
            _backupUserDefined = SelectedModel.UserDefined;
            _backupDateUpdated = SelectedModel.DateUpdated;
        }

        /// <summary>
        /// ReStore this instance.
        /// </summary>
        private void Restore()
        {
            // Writes the snapshot back into the same model object field by field, so it only makes
            // sense after CreateBackup on the same SelectedModel. The panel's bound properties are
            // not refreshed from it, so the user's input stays on screen.
            SelectedModel.CustomerCode = _backupCustomerCode;
            SelectedModel.CustomerName = _backupCustomerName;
            SelectedModel.CustomerKana = _backupCustomerKana;
            SelectedModel.Zip = _backupZip;
            SelectedModel.Address1 = _backupAddress1;
            SelectedModel.Address2 = _backupAddress2;
            SelectedModel.Tel = _backupTel;
            SelectedModel.Fax = _backupFax;
            SelectedModel.Position = _backupPosition;
            SelectedModel.Department = _backupDepartment;
            SelectedModel.ContactPerson = _backupContactPerson;
            SelectedModel.Title = _backupTitle;
            SelectedModel.Memo = _backupMemo;
            SelectedModel.Rating = _backupRating;
            SelectedModel.UserDefined = _backupUserDefined;
            // DateUpdated is restored even though GetInputData never sets it, so a change a
            // SaveEvent subscriber made before throwing is also undone.
            SelectedModel.DateUpdated = _backupDateUpdated;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// クライアント側得意先郵便番号Lost FocusでのCommandフィールド
        /// </summary>
        private SimpleCommand<object, object> _lostFocusZipCommand;

        /// <summary>
        /// 新規データフラグ
        /// </summary>
        private bool _isNewMode;

        /// <summary>
        /// バックアップ用の評価を格納する
        /// </summary>
        private int _backupRating;

        /// <summary>
        /// バックアップ用のユーザー定義を格納する
        /// </summary>
        private bool _backupUserDefined;

        /// <summary>
        /// バックアップ用の最終更日付を格納する
        /// </summary>
        private DateTime _backupDateUpdated;

        /// <summary>
        /// バックアップ用の得意先番号を格納する
        /// </summary>
        private string _backupCustomerCode = string.Empty;

        /// <summary>
        /// バックアップ用の得意先名を格納する
        /// </summary>
        private string _backupCustomerName = string.Empty;

        /// <summary>
        /// バックアップ用の得意先名フリガナを格納する
        /// </summary>
        private string _backupCustomerKana = string.Empty;

        /// <summary>
        /// バックアップ用の郵便番号を格納する
        /// </summary>
        private string _backupZip = string.Empty;

        /// <summary>
        /// バックアップ用の住所１を格納する
        /// </summary>
        private string _backupAddress1 = string.Empty;

        /// <summary>
        /// バックアップ用の住所２を格納する
        /// </summary>
        private string _backupAddress2 = string.Empty;

        /// <summary>
        /// バックアップ用のTELを格納する
        /// </summary>
        private string _backupTel = string.Empty;

        /// <summary>
        /// バックアップ用のFAXを格納する
        /// </summary>
        private string _backupFax = string.Empty;

        /// <summary>
        /// バックアップ用の職位を格納する
        /// </summary>
        private string _backupPosition = string.Empty;

        /// <summary>
        /// バックアップ用の部署を格納する
        /// </summary>
        private string _backupDepartment = string.Empty;

        /// <summary>
        /// バックアップ用の担当指名を格納する
        /// </summary>
        private string _backupContactPerson = string.Empty;

        /// <summary>
        /// バックアップ用の肩書を格納する
        /// </summary>
        private string _backupTitle = string.Empty;

        /// <summary>
        /// バックアップ用のメモを格納する
        /// </summary>
        private string _backupMemo = string.Empty;
        #endregion
    }
}
