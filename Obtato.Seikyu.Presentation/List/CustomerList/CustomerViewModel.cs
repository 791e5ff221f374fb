/*
 * Presents one customer record as a row of bindable properties, copying values between the
 * Customer model and observable properties in both directions. SetBindingProperty(Customer) fills
 * every property from the model, and the per-name overload refreshes only the property that
 * matches a changed model member. CreateBackup captures the model's fields and Restore writes them
 * back before rebinding, while GetBindingProperty pushes the edited values into the model.
 * BeginEdit, CancelEdit and EndEdit toggle _isEditMode, and each setter that changes a value
 * records _isPropertyChanged only while that flag is set. The rating is held as a
 * ListDetailPartsRatingProperty object, whose RatingChanged event is routed to OnRatingChanged.
 */
using System;
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.List.CustomerList
{
    /// <summary>
    /// 得意先マスタデータのビューモデル(得意先一覧の 1 行)。
    /// </summary>
    public class CustomerViewModel : ListItemViewModelBase<Customer>
    {
        /// <summary>
        /// Nothing is set up here; the string fields start from their initializers, and the rating
        /// stays null until SetBindingProperty(Customer) runs.
        /// </summary>
        public CustomerViewModel()
        {
        }

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// 郵便番号サービス
        /// </summary>
        public IZipService ZipService { get; set; }

        /// <summary>
        /// The backing strings start as string.Empty rather than null, so before the first load a
        /// setter given "" returns early and raises no notification.
        /// </summary>
        private string _customerCode = string.Empty;
        /// <summary>
        /// The event args are static, built once per class from the property expression and shared
        /// by every row, so no allocation happens per change.
        /// </summary>
        private static PropertyChangedEventArgs _customerCodeChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerCode);
        /// <summary>
        /// 得意先コード
        /// </summary>
        public string CustomerCode
        {
            get { return _customerCode; }
            set
            {
                // string == compares by value, so assigning "A" twice in a row raises one
                // notification and marks the row changed only once.
                if (_customerCode == value)
                {
                    return;
                }
                _customerCode = value;
                // OnPropertyChanged runs before NotifyPropertyChanged, so the edit flag is already
                // set by the time listeners react to the change.
                OnPropertyChanged();
                NotifyPropertyChanged(_customerCodeChangeArgs);
            }
        }

        private string _customerName = string.Empty;
        private static PropertyChangedEventArgs _customerNameChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerName);
        /// <summary>
        /// 得意先名
        /// </summary>
        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                if (_customerName == value)
                {
                    return;
                }
                _customerName = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerNameChangeArgs);
            }
        }

        private string _customerKana = string.Empty;
        private static PropertyChangedEventArgs _customerKanaChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerKana);
        /// <summary>
        /// 得意先名かな
        /// </summary>
        public string CustomerKana
        {
            get { return _customerKana; }
            set
            {
                if (_customerKana == value)
                {
                    return;
                }
                _customerKana = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerKanaChangeArgs);
            }
        }

        /// <summary>
        /// CustomerZip is paired with the model's Zip member, so the per-name SetBindingProperty
        /// keys on "Zip", not "CustomerZip".
        /// </summary>
        private string _customerZip = string.Empty;
        private static PropertyChangedEventArgs _customerZipChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerZip);
        /// <summary>
        /// 郵便番号
        /// </summary>
        public string CustomerZip
        {
            get { return _customerZip; }
            set
            {
                if (_customerZip == value)
                {
                    return;
                }
                _customerZip = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerZipChangeArgs);
            }
        }

        /// <summary>
        /// Both address lines map to the model's Address1 and Address2 members, matched by those
        /// names in the per-name switch.
        /// </summary>
        private string _customerAddress1 = string.Empty;
        private static PropertyChangedEventArgs _customerAddress1ChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerAddress1);
        /// <summary>
        /// 住所1
        /// </summary>
        public string CustomerAddress1
        {
            get { return _customerAddress1; }
            set
            {
                if (_customerAddress1 == value)
                {
                    return;
                }
                _customerAddress1 = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerAddress1ChangeArgs);
            }
        }

        private string _customerAddress2 = string.Empty;
        private static PropertyChangedEventArgs _customerAddress2ChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerAddress2);
        /// <summary>
        /// 住所2
        /// </summary>
        public string CustomerAddress2
        {
            get { return _customerAddress2; }
            set
            {
                if (_customerAddress2 == value)
                {
                    return;
                }
                _customerAddress2 = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerAddress2ChangeArgs);
            }
        }

        private string _customerTel = string.Empty;
        private static PropertyChangedEventArgs _customerTelChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerTel);
        /// <summary>
        /// 電話番号
        /// </summary>
        public string CustomerTel
        {
            get { return _customerTel; }
            set
            {
                if (_customerTel == value)
                {
                    return;
                }
                _customerTel = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerTelChangeArgs);
            }
        }

        private string _customerFax = string.Empty;
        private static PropertyChangedEventArgs _customerFaxChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerFax);
        /// <summary>
        /// FAX番号
        /// </summary>
        public string CustomerFax
        {
            get { return _customerFax; }
            set
            {
                if (_customerFax == value)
                {
                    return;
                }
                _customerFax = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerFaxChangeArgs);
            }
        }

        private string _customerDepartment = string.Empty;
        private static PropertyChangedEventArgs _customerDepartmentChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerDepartment);
        /// <summary>
        /// 部署
        /// </summary>
        public string CustomerDepartment
        {
            get { return _customerDepartment; }
            set
            {
                if (_customerDepartment == value)
                {
                    return;
                }
                _customerDepartment = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerDepartmentChangeArgs);
            }
        }

        private string _customerPosition = string.Empty;
        private static PropertyChangedEventArgs _customerPositionChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerPosition);
        /// <summary>
        /// 役職
        /// </summary>
        public string CustomerPosition
        {
            get { return _customerPosition; }
            set
            {
                if (_customerPosition == value)
                {
                    return;
                }
                _customerPosition = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerPositionChangeArgs);
            }
        }

        /// <summary>
        /// CustomerContactPerson maps to the model's ContactPerson; the rest of the contact fields
        /// follow the same setter pattern.
        /// </summary>
        private string _customerContactPerson = string.Empty;
        private static PropertyChangedEventArgs _customerContactPersonChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerContactPerson);
        /// <summary>
        /// 担当者
        /// </summary>
        public string CustomerContactPerson
        {
            get { return _customerContactPerson; }
            set
            {
                if (_customerContactPerson == value)
                {
                    return;
                }
                _customerContactPerson = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerContactPersonChangeArgs);
            }
        }

        private string _customerTitle = string.Empty;
        private static PropertyChangedEventArgs _customerTitleChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerTitle);
        /// <summary>
        /// 敬称
        /// </summary>
        public string CustomerTitle
        {
            get { return _customerTitle; }
            set
            {
                if (_customerTitle == value)
                {
                    return;
                }
                _customerTitle = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerTitleChangeArgs);
            }
        }

        private string _customerMemo = string.Empty;
        private static PropertyChangedEventArgs _customerMemoChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerMemo);
        /// <summary>
        /// メモ
        /// </summary>
        public string CustomerMemo
        {
            get { return _customerMemo; }
            set
            {
                if (_customerMemo == value)
                {
                    return;
                }
                _customerMemo = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerMemoChangeArgs);
            }
        }

        /// <summary>
        /// Unlike the strings, the rating starts as null, so any code reading CustomerRating.Value
        /// before SetBindingProperty(Customer) has run gets no object.
        /// </summary>
        private ListDetailPartsRatingProperty _customerRating;
        private static PropertyChangedEventArgs _customerRatingChangeArgs = ObservableHelper.CreateArgs<CustomerViewModel>(x => x.CustomerRating);
        /// <summary>
        /// 評価
        /// </summary>
        public ListDetailPartsRatingProperty CustomerRating
        {
            get { return _customerRating; }
            set
            {
                // Only assigning a different object passes this check; changes inside the existing
                // rating object (Value, IsAutoRating, FrecencyScore) bypass this setter entirely.
                if (_customerRating == value)
                {
                    return;
                }
                _customerRating = value;
                OnPropertyChanged();
                NotifyPropertyChanged(_customerRatingChangeArgs);
            }
        }
        /// <summary>
        /// These fields are filled from the model by CreateBackup and written back by Restore;
        /// DateUpdated is included here, although GetBindingProperty never writes it.
        /// </summary>
        private string _backupCustomerCode;
        private string _backupCustomerName;
        private string _backupCustomerKana;
        private string _backupCustomerZip;
        private string _backupCustomerAddress1;
        private string _backupCustomerAddress2;
        private string _backupCustomerTel;
        private string _backupCustomerFax;
        private string _backupCustomerDepartment;
        private string _backupCustomerPosition;
        private string _backupCustomerContactPerson;
        private string _backupCustomerTitle;
        private string _backupCustomerMemo;
        private int _backupRating;
        private bool _backupUserDefined;
        private DateTime _backupDateTimeUpdate;

        /// <summary>
        /// データ編集モードかどうか
        /// </summary>
        private bool _isEditMode;

        /// <summary>
        /// 編集開始
        /// </summary>
        public override void BeginEdit()
        {
            // base.BeginEdit runs before the flag is set, so when the row was not already editing,
            // setter calls made inside base.BeginEdit are not recorded as changes.
            base.BeginEdit();
            _isEditMode = true;
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public override void CancelEdit()
        {
            // base.CancelEdit runs while _isEditMode is still true, so any setter calls it
            // triggers still set _isPropertyChanged before the flag is cleared.
            base.CancelEdit();
            _isEditMode = false;
        }

        /// <summary>
        /// 編集終了
        /// </summary>
        public override void EndEdit()
        {
            // As in CancelEdit, the flag is cleared only after base.EndEdit has finished, so
            // changes made inside it still count as edits.
            base.EndEdit();
            _isEditMode = false;
        }

        /// <summary>
        /// Each assignment goes through the property setter, so only values that differ from the
        /// current ones raise notifications, and in edit mode they also mark the row changed.
        /// </summary>
        protected override void SetBindingProperty(Customer customer)
        {
            CustomerCode = customer.CustomerCode;
            CustomerName = customer.CustomerName;
            CustomerKana = customer.CustomerKana;
            CustomerZip = customer.Zip;
            CustomerAddress1 = customer.Address1;
            CustomerAddress2 = customer.Address2;
            CustomerTel = customer.Tel;
            CustomerFax = customer.Fax;
            CustomerDepartment = customer.Department;
            CustomerPosition = customer.Position;
            CustomerContactPerson = customer.ContactPerson;
            CustomerTitle = customer.Title;
            CustomerMemo = customer.Memo;
            // 利用者が評価を付けていなければ自動評価。
            CustomerRating = new ListDetailPartsRatingProperty(customer.Rating, true, !customer.UserDefined, customer.FrecencyScore);
            // The handler is attached after the new object is assigned, so it listens to the
            // rating object that this load created.
            CustomerRating.RatingChanged += EventHandlerUtils.MakeWeak<EventArgs>(OnRatingChanged, eh => CustomerRating.RatingChanged -= eh);
        }

        /// <summary>
        /// propertyName is the name of the changed model member; any name not listed here is
        /// ignored. For example, a change reported as "Zip" updates only CustomerZip.
        /// </summary>
        protected override void SetBindingProperty(Customer model, string propertyName)
        {
            switch (propertyName)
            {
                case "CustomerCode":
                    CustomerCode = model.CustomerCode;
                    break;
                case "CustomerName":
                    CustomerName = model.CustomerName;
                    break;
                case "CustomerKana":
                    CustomerKana = model.CustomerKana;
                    break;
                case "Zip":
                    CustomerZip = model.Zip;
                    break;
                case "Address1":
                    CustomerAddress1 = model.Address1;
                    break;
                case "Address2":
                    CustomerAddress2 = model.Address2;
                    break;
                case "Tel":
                    CustomerTel = model.Tel;
                    break;
                case "Fax":
                    CustomerFax = model.Fax;
                    break;
                case "Department":
                    CustomerDepartment = model.Department;
                    break;
                case "Position":
                    CustomerPosition = model.Position;
                    break;
                case "ContactPerson":
                    CustomerContactPerson = model.ContactPerson;
                    break;
                case "Title":
                    CustomerTitle = model.Title;
                    break;
                case "Memo":
                    CustomerMemo = model.Memo;
                    break;
                case "Rating":
                    // Value is set on the existing rating object, which bypasses the
                    // CustomerRating setter, so the notification has to be raised explicitly here.
                    CustomerRating.Value = model.Rating;
                    NotifyPropertyChanged(_customerRatingChangeArgs);
                    break;
                case "UserDefined":
                    // IsAutoRating is the inverse of UserDefined, the same mapping used in the
                    // full load and reversed in GetBindingProperty.
                    CustomerRating.IsAutoRating = !model.UserDefined;
                    NotifyPropertyChanged(_customerRatingChangeArgs);
                    break;
                case "FrecencyScore":
                    // No CustomerRating notification is raised for a frecency change, unlike the
                    // Rating and UserDefined cases above.
                    CustomerRating.FrecencyScore = model.FrecencyScore;
                    break;
            }
        }

        /// <summary>
        /// For example, a CustomerName cleared to "" gives false, and the property is reset to the
        /// model's stored name; that reset raises a notification and, in edit mode, marks the row
        /// changed.
        /// </summary>
        protected override bool IsRequiredCheckData()
        {
            // 得意先名が空なら、モデルの得意先名に戻して不可とする。
            bool isState = !string.IsNullOrEmpty(CustomerName);
            if (!isState)
            {
                CustomerName = this.Model.CustomerName;
            }
            return isState;
        }

        /// <summary>
        /// The values are read from the Model, not from the bound properties, so unsaved edits in
        /// the properties are not part of the backup; FrecencyScore is not backed up.
        /// </summary>
        protected override void CreateBackup()
        {
            _backupCustomerCode = this.Model.CustomerCode;
            _backupCustomerName = this.Model.CustomerName;
            _backupCustomerKana = this.Model.CustomerKana;
            _backupCustomerZip = this.Model.Zip;
            _backupCustomerAddress1 = this.Model.Address1;
            _backupCustomerAddress2 = this.Model.Address2;
            _backupCustomerTel = this.Model.Tel;
            _backupCustomerFax = this.Model.Fax;
            _backupCustomerDepartment = this.Model.Department;
            _backupCustomerPosition = this.Model.Position;
            _backupCustomerContactPerson = this.Model.ContactPerson;
            _backupCustomerTitle = this.Model.Title;
            _backupCustomerMemo = this.Model.Memo;
            _backupRating = this.Model.Rating;
            _backupUserDefined = this.Model.UserDefined;
            _backupDateTimeUpdate = this.Model.DateUpdated;
        }

        /// <summary>
        /// The model fields are written first and the bindings refreshed afterwards, so the
        /// properties show the restored values rather than the edited ones.
        /// </summary>
        protected override void Restore()
        {
            this.Model.CustomerCode = _backupCustomerCode;
            this.Model.CustomerName = _backupCustomerName;
            this.Model.CustomerKana = _backupCustomerKana;
            this.Model.Zip = _backupCustomerZip;
            this.Model.Address1 = _backupCustomerAddress1;
            this.Model.Address2 = _backupCustomerAddress2;
            this.Model.Tel = _backupCustomerTel;
            this.Model.Fax = _backupCustomerFax;
            this.Model.Department = _backupCustomerDepartment;
            this.Model.Position = _backupCustomerPosition;
            this.Model.ContactPerson = _backupCustomerContactPerson;
            this.Model.Title = _backupCustomerTitle;
            this.Model.Memo = _backupCustomerMemo;
            this.Model.Rating = _backupRating;
            this.Model.UserDefined = _backupUserDefined;
            this.Model.DateUpdated = _backupDateTimeUpdate;
            // This full rebind also replaces CustomerRating with a new object and attaches a
            // handler to it.
            SetBindingProperty(this.Model);
        }

        /// <summary>
        /// DateUpdated and FrecencyScore are not written back here; only the bound text fields and
        /// the two rating values reach the model.
        /// </summary>
        protected override void GetBindingProperty()
        {
            this.Model.CustomerCode = CustomerCode;
            this.Model.CustomerName = CustomerName;
            this.Model.CustomerKana = CustomerKana;
            this.Model.Zip = CustomerZip;
            this.Model.Address1 = CustomerAddress1;
            this.Model.Address2 = CustomerAddress2;
            this.Model.Tel = CustomerTel;
            this.Model.Fax = CustomerFax;
            this.Model.Department = CustomerDepartment;
            this.Model.Position = CustomerPosition;
            this.Model.ContactPerson = CustomerContactPerson;
            this.Model.Title = CustomerTitle;
            this.Model.Memo = CustomerMemo;
            this.Model.Rating = CustomerRating.Value;
            // UserDefined is stored as the inverse of IsAutoRating, matching the !UserDefined
            // mapping used when the rating object is built.
            this.Model.UserDefined = !CustomerRating.IsAutoRating;
        }

        /// <summary>
        /// Changes made outside edit mode, such as those from loading the model, are not recorded;
        /// this method only ever sets the flag and never clears it.
        /// </summary>
        private void OnPropertyChanged()
        {
            if (_isEditMode)
            {
                _isPropertyChanged = true;
            }
        }
    }
}
