/*
 * Backs one row of a form list and exposes the fields of a FormInfo held in ListFormProxy. Most
 * properties read and write straight through to that proxy. The getters wrapped in try/catch
 * return a fallback and mark Parent invalid when the read throws. Printed, paid state and memo are
 * copied once into local fields and served from there. SetData clears their load flags so they are
 * read again from the new proxy, while UpdateValue pushes the proxy's values through the setters.
 * The two converters turn a FormType into an icon image and a DisplayPaidState into a three-state
 * bool? for bindings.
 */
using System;
using log4net;
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Converter;
using System.Linq.Expressions;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormList.Common
{
    /// <summary>
    /// 一覧の各行に対応するVMです。
    /// </summary>
    public class FormItemViewModel : ViewModelBaseEX
    {
        /// <summary>
        /// Unlike most of the event args below, this one and _formProxyChangeArgs are per instance
        /// and are filled in the instance constructor. The rest are shared and are built once in
        /// the static constructor.
        /// </summary>
        private PropertyChangedEventArgs _idChangeArgs;
        private static PropertyChangedEventArgs _customerNameChangeArgs;
        private static PropertyChangedEventArgs _contactPersonChangeArgs;
        private static PropertyChangedEventArgs _formDateChangeArgs;
        private static PropertyChangedEventArgs _formNumberChangeArgs;
        private static PropertyChangedEventArgs _totalChangeArgs;
        private static PropertyChangedEventArgs _listFormTypeChangeArgs;
        private static PropertyChangedEventArgs _modifyDateChangeArgs;
        private static PropertyChangedEventArgs _createDateChangeArgs;

        /// <summary>
        /// Local copy of the printed flag that the row serves and edits. It is valid only while
        /// _isLoadedPrinted is true.
        /// </summary>
        private bool _isPrinted;
        private static PropertyChangedEventArgs _isPrintedChangeArgs;
        /// <summary>
        /// While false, the next get or set of IsPrinted first copies ListFormProxy.Printed.
        /// SetData clears it and UpdateValue sets it.
        /// </summary>
        private bool _isLoadedPrinted; // 印刷を編集可能にしたのは2012/8以降なので、古いデータには初期値が与えられないことがある。

        /// <summary>
        /// Cached display state for payment. It starts as NotIntended and is replaced by the first
        /// GetPaidState result after each SetData.
        /// </summary>
        private DisplayPaidState _listPaidState;
        private static PropertyChangedEventArgs _listPaidStateChangeArgs;
        private bool _isLoadedPaid; // 入入金を編集可能にしたのは2012/8以降なので、古いデータには初期値が与えられないことがある。

        private static PropertyChangedEventArgs _layoutChangeArgs;

        private string _memo;
        private static PropertyChangedEventArgs _memoChangeArgs;
        private bool _isLoadedMemo;// メモを編集可能にしたのは2012/8以降なので、古いデータには初期値が与えられないことがある。

        /// <summary>
        /// Backing field for ListFormProxy. Almost every property dereferences it, so it must be
        /// set before bindings read the row.
        /// </summary>
        private FormInfo _formProxy;
        private PropertyChangedEventArgs _formProxyChangeArgs;

        public FormItemViewModel()
        {
            // Each CreateArgs call takes a selector lambda for the property, so the property is
            // named by a compiler-checked expression instead of a literal string.
            _idChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.ID);

            // Keeps ListPaidState at NotIntended while no proxy is set, because GetPaidState
            // returns null for a null proxy and this value is then returned unchanged.
            _listPaidState = DisplayPaidState.NotIntended;

            _formProxyChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.ListFormProxy);
        }

        /// <summary>
        /// The static constructor runs once, before the type is first used, so every instance
        /// shares these event-args objects.
        /// </summary>
        static FormItemViewModel()
        {
            _customerNameChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.CustomerName);
            _contactPersonChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.ContactPerson);
            _formDateChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.FormDate);
            _formNumberChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.FormNumber);
            _totalChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.Total);
            _listFormTypeChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.ListFormType);
            _modifyDateChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.ModifyDate);
            _createDateChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.CreateDate);

            _isPrintedChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.IsPrinted);
            _listPaidStateChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.ListPaidState);

            _layoutChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.Layout);

            _memoChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(x => x.Memo);
        }

        /// <summary>
        /// 親行です。
        /// </summary>
        public FormListItemViewModel Parent
        {
            get;
            set;
        }

        #region プロパティ

        /// <summary>
        /// Has no setter and no change notification of its own. When reading the proxy throws, for
        /// example because ListFormProxy is null, it returns Quote and flags the parent row.
        /// </summary>
        public FormType IconFormType
        {
            get
            {
                try
                {
                    return ListFormProxy.FormType;
                }
                catch (System.Exception)
                {
                    // Parent must be non-null when this catch runs, or the handler itself throws a
                    // NullReferenceException.
                    Parent.IsInvalid = true;
                    return FormType.Quote;
                }
            }
        }

        public Guid ID
        {
            get
            {
                try
                {
                    return ListFormProxy.ID;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return Guid.Empty;
                }
            }
            set
            {
                // Unlike the getter, the setter has no try/catch, so it needs a non-null
                // ListFormProxy. Change notification is raised only when the value actually
                // differs.
                if (ListFormProxy.ID != value)
                {
                    ListFormProxy.ID = value;
                    NotifyPropertyChanged(_idChangeArgs);
                }
            }
        }

        /// <summary>
        /// 顧客名です
        /// </summary>
        public string CustomerName
        {
            get
            {
                try
                {
                    return ListFormProxy.CustomerName;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                if (ListFormProxy.CustomerName != value)
                {
                    ListFormProxy.CustomerName = value;
                    NotifyPropertyChanged(_customerNameChangeArgs);
                }
            }
        }

        /// <summary>
        /// 担当者名です。
        /// </summary>
        public string ContactPerson
        {
            get
            {
                try
                {
                    // Maps onto the proxy's CustomerContactPerson field.
                    return ListFormProxy.CustomerContactPerson;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                if (ListFormProxy.CustomerContactPerson != value)
                {
                    ListFormProxy.CustomerContactPerson = value;
                    NotifyPropertyChanged(_contactPersonChangeArgs);
                }
            }
        }

        /// <summary>
        /// 日付です
        /// </summary>
        public DateTime? FormDate
        {
            get
            {
                try
                {
                    return ListFormProxy.FormDate;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                // Lifted comparison on DateTime?: null against null counts as equal, and null
                // against a date counts as different, so clearing a set date still notifies.
                if (ListFormProxy.FormDate != value)
                {
                ListFormProxy.FormDate = value;
                    NotifyPropertyChanged(_formDateChangeArgs);
                }
            }
        }
        /// <summary>
        /// 日付です
        /// </summary>
        public DateTime? FormDateForGrouping
        {
            // Same value as FormDate but without the try/catch. Any exception from the proxy goes
            // to the caller instead of marking Parent invalid, and no change notification belongs
            // to this property.
            get
            {
                return ListFormProxy.FormDate;
            }
        }

        /// <summary>
        /// 番号です。
        /// </summary>
        public int? FormNumber
        {
            get
            {
                try
                {
                    return ListFormProxy.FormNo;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                if (ListFormProxy.FormNo != value)
                {
                    ListFormProxy.FormNo = value;
                    NotifyPropertyChanged(_formNumberChangeArgs);
                }
            }
        }

        /// <summary>
        /// 合計です。
        /// </summary>
        public decimal? Total
        {
            get
            {
                // No try/catch here either.
                return ListFormProxy.Total;
            }
            set
            {
                // Assigns and notifies on every set, even when the value is unchanged.
                ListFormProxy.Total = value;
                NotifyPropertyChanged(_totalChangeArgs);
            }
        }

        /// <summary>
        /// 帳票種別です。
        /// </summary>
        public FormType ListFormType
        {
            get
            {
                try
                {
                    return ListFormProxy.FormType;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return FormType.Quote;
                }
            }
            set
            {
                if (ListFormProxy.FormType != value)
                {
                    ListFormProxy.FormType = value;
                    NotifyPropertyChanged(_listFormTypeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 最終更新日時です。
        /// </summary>
        public DateTime? ModifyDate
        {
            get
            {
                try
                {
                    return ListFormProxy.DateUpdated;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                if (ListFormProxy.DateUpdated != value)
                {
                    // The cast needs a non-null value, because casting a null DateTime? throws
                    // InvalidOperationException. A date must therefore always be supplied.
                    ListFormProxy.DateUpdated = (DateTime)value;
                    NotifyPropertyChanged(_modifyDateChangeArgs);
                }
            }
        }
        /// <summary>
        /// 最終更新日時です。
        /// </summary>
        public DateTime? ModifyDateForGrouping
        {
            get
            {
                return ListFormProxy.DateUpdated;
            }
        }

        /// <summary>
        /// 作成日時です。
        /// </summary>
        public DateTime? CreateDate
        {
            get
            {
                try
                {
                    return ListFormProxy.DateCreated;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                if (ListFormProxy.DateCreated != value)
                {
                    // Same rule as ModifyDate: assigning null throws at this cast when it differs
                    // from the stored creation date.
                    ListFormProxy.DateCreated = (DateTime)value;
                    NotifyPropertyChanged(_createDateChangeArgs);
                }
            }
        }
        /// <summary>
        /// 作成日時です。
        /// </summary>
        public DateTime? CreateDateForGrouping
        {
            get
            {
                return ListFormProxy.DateCreated;
            }
        }

        /// <summary>
        /// 印刷フラグです。
        /// </summary>
        public bool IsPrinted
        {
            get
            {
                // Lazy first load: the proxy's Printed flag is read only once per SetData, and
                // later reads return the local copy even if the proxy changes.
                if (!_isLoadedPrinted)
                {
                    _isPrinted = ListFormProxy.Printed;
                    _isLoadedPrinted = true;
                }
                return _isPrinted;
            }
            set
            {
                // 初期ロード処理
				if (!_isLoadedPrinted)
				{
					// Loading before comparing makes the check below test against the proxy's
					// value and not the default false. For example, if the proxy says printed and
					// the first set is true, no notification is raised.
					_isPrinted = ListFormProxy.Printed;
					_isLoadedPrinted = true;
				}

                if (_isPrinted != value)
                {
                    _isPrinted = value;
                    NotifyPropertyChanged(_isPrintedChangeArgs);
                }
            }
        }

        /// <summary>
        /// 入入金状態です。
        /// </summary>
        public DisplayPaidState ListPaidState
        {
            get
            {
                // A non-null result only comes on the first access after SetData (with a proxy
                // present). Every later access returns the cached _listPaidState.
                var state = GetPaidState(ListFormProxy, ref _isLoadedPaid);
                if (state != null) _listPaidState = (DisplayPaidState)state;
                return _listPaidState;
            }
            set
            {
                // Performs the same pending first load as the getter, so the comparison below uses
                // the proxy-derived state.
                var state = GetPaidState(ListFormProxy, ref _isLoadedPaid);
                if (state != null) _listPaidState = null == state ? DisplayPaidState.NotIntended : (DisplayPaidState)state;
                if (_listPaidState != value)
                {
                    _listPaidState = value;
                    NotifyPropertyChanged(_listPaidStateChangeArgs);
                }
            }
        }
        /// <summary>
        /// Returns null when the state has already been loaded or no proxy exists. Otherwise it
        /// marks the state as loaded through the ref flag and derives the state: Receipt is always
        /// Hide, otherwise Paid null gives NotIntended, true gives Paid and false gives UnPaid. For
        /// example, a DeliveryInvoice with Paid false yields UnPaid. A null proxy leaves the flag
        /// false, so a later call can still load.
        /// </summary>
        private static DisplayPaidState? GetPaidState(FormInfo proxy, ref bool isLoadedPaid)
        {
            if (isLoadedPaid || proxy == null) return null;
            isLoadedPaid = true;
            if (proxy.FormType == FormType.Receipt) return DisplayPaidState.Hide;
            return proxy.Paid == null ? DisplayPaidState.NotIntended : 
                                     ((bool)proxy.Paid ? DisplayPaidState.Paid : DisplayPaidState.UnPaid);
        }


        /// <summary>
        /// レイアウトです。
        /// </summary>
        public string Layout
        {
            get
            {
                try
                {
                    // Maps onto the proxy's LayoutName field.
                    return ListFormProxy.LayoutName;
                }
                catch (System.Exception ex)
                {
                    Parent.IsInvalid = true;
                    return null;
                }
            }
            set
            {
                if (ListFormProxy.LayoutName != value)
                {
                    ListFormProxy.LayoutName = value;
                    NotifyPropertyChanged(_layoutChangeArgs);
                }
            }
        }

        /// <summary>
        /// メモです。
        /// </summary>
        public string Memo
        {
            get
            {
                // Same once-per-SetData lazy copy as IsPrinted, so edits stay in _memo and are not
                // written back to the proxy by this property.
                if (!_isLoadedMemo)
                {
                    _memo = ListFormProxy.Memo;
                    _isLoadedMemo = true;
                }
                return _memo;
            }
            set
            {
                // 初期ロード処理
				if (!_isLoadedMemo)
				{
					// Loads before comparing so that setting the proxy's own memo as the first
					// write raises no notification.
					_memo = ListFormProxy.Memo;
					_isLoadedMemo = true;
				}

                if (_memo != value)
                {
                    _memo = value;
                    NotifyPropertyChanged(_memoChangeArgs);
                }
            }
        }

        /// <summary>
        /// 親からのデータです。
        /// </summary>
        public FormInfo ListFormProxy
        {
            // Replacing the proxy re-announces the proxy itself and ID, CustomerName,
            // ContactPerson, FormDate, FormNumber, Total, ListFormType, ModifyDate, CreateDate and
            // Layout. IsPrinted, ListPaidState, Memo, IconFormType and the grouping properties are
            // not raised here.
            get
            {
                return _formProxy;
            }
            set
            {
                // If the same proxy is assigned again, nothing is raised.
                if (_formProxy != value)
                {
                    _formProxy = value;

                    NotifyPropertyChanged(_formProxyChangeArgs);

                    NotifyPropertyChanged(_idChangeArgs);
                    NotifyPropertyChanged(_customerNameChangeArgs);
                    NotifyPropertyChanged(_contactPersonChangeArgs);
                    NotifyPropertyChanged(_formDateChangeArgs);
                    NotifyPropertyChanged(_formNumberChangeArgs);
                    NotifyPropertyChanged(_totalChangeArgs);
                    NotifyPropertyChanged(_listFormTypeChangeArgs);
                    NotifyPropertyChanged(_modifyDateChangeArgs);
                    NotifyPropertyChanged(_createDateChangeArgs);

                    NotifyPropertyChanged(_layoutChangeArgs);
                }
            }
        }

        #endregion

        /// <summary>
        /// データを設定します(編集できないフィールド)
        /// </summary>
        public void SetData(FormInfo proxy)
        {
            // Assigns the proxy and then clears the three load flags, so the next access to
            // IsPrinted, ListPaidState or Memo re-reads the new proxy. No notification is raised
            // for those three here.
            ListFormProxy = proxy;

            _isLoadedPrinted = false;
            _isLoadedPaid = false;

            _isLoadedMemo = false;
        }
        /// <summary>
        /// データを更新します(編集できるフィールド)
        /// </summary>
        public void UpdateValue(FormInfo proxy)
        {
            // proxy must be non-null, because its fields are read directly below.
            ListFormProxy = proxy;

            // The flags are set before the setters run so that the setters skip their first-load
            // step. Each one then compares against the current cached value and notifies only on a
            // real difference. For example, a cached memo "a" and a proxy memo "b" raise one Memo
            // notification.
            _isLoadedPrinted = true;
            _isLoadedPaid = true;

            _isLoadedMemo = true;

            IsPrinted = proxy.Printed;
            Memo = proxy.Memo;
            // Applies the same Paid mapping as GetPaidState, since loading is switched off at this
            // point.
            if (proxy.Paid == null)
                ListPaidState = DisplayPaidState.NotIntended;
            else
                ListPaidState = (bool)proxy.Paid ? DisplayPaidState.Paid : DisplayPaidState.UnPaid;

            // The Receipt override comes after the Paid mapping. A receipt with Paid true and
            // cached NotIntended therefore notifies twice: first for Paid, then for Hide.
            if (proxy.FormType == FormType.Receipt)
                ListPaidState = DisplayPaidState.Hide;
        }
    }

    /// <summary>
    /// 帳票種別を絵に変換します。
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(FormType), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public class FormTypeToIconConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>
        /// Returns null for a null value and for any FormType not listed in the switch. The value
        /// is unboxed as FormType, so a value of another type throws InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var formType = (FormType)value;
            string iconFile = null;

            switch (formType)
            {
                case FormType.Quote:
                    {
                        iconFile = "ContentsViewQuote.ico";
                        break;
                    }
                case FormType.DeliveryInvoice:
                    {
                        iconFile = "ContentsViewInvoice.ico";
                        break;
                    }
                case FormType.Detailed:
                    {
                        iconFile = "ContentsViewDetailed.ico";
                        break;
                    }
                case FormType.Receipt:
                    {
                        iconFile = "ContentsViewReceipt.ico";
                        break;
                    }
            }

            if (iconFile != null)
            {
                // Builds a relative URI from the folder path plus the chosen file name, for
                // example "/FormList/Resources/Images/ContentsViewQuote.ico".
                var uriString = "/FormList/Resources/Images/";
                uriString += iconFile;

                // A new BitmapImage is created for each conversion. Its UriSource has to be set
                // between BeginInit and EndInit for the image to initialise from it.
                var source = new System.Windows.Media.Imaging.BitmapImage();
                source.BeginInit();
                source.UriSource = new Uri(uriString, System.UriKind.RelativeOrAbsolute);
                source.EndInit();

                return source;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Icon-to-type conversion is not supported, so bindings that use this converter must be
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// 入金状態を3状態bool変換します。
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(DisplayPaidState), typeof(bool?))]
    public class PaiedStateToThreeStateConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter メンバ

        /// <summary>
        /// Paid becomes true and UnPaid becomes false. NotIntended, Hide and any other value become
        /// null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? state = null;

            if (value == null)
            {
                return state;
            }
            // The as-cast yields null for a value that is not a DisplayPaidState, so such input
            // returns null instead of throwing.
            var paid = value as DisplayPaidState?;
            if (paid == null) return state;

            switch ((DisplayPaidState)paid)
            {
                case DisplayPaidState.Paid:
                    state = true;
                    break;
                case DisplayPaidState.UnPaid:
                    state = false;
                    break;
                case DisplayPaidState.NotIntended:
                case DisplayPaidState.Hide:
                default:
                    state = null;
                    break;
            }

            return state;
        }

        /// <summary>
        /// A null bool? maps back to NotIntended, so Hide cannot round-trip: Hide converts to null
        /// and comes back as NotIntended.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var state = value as bool?;
            if (state == null) return DisplayPaidState.NotIntended;
            return (bool)state ? DisplayPaidState.Paid : DisplayPaidState.UnPaid;
        }

        #endregion
    }
}
