/*
 * Backs the main editing area of a form: it holds the edited model and layout, the page view
 * models built from them, a zoom scale, and a set of field-visibility flags that LoadLayoutFormat
 * and SaveLayoutFormat copy from and back to a Format. Error messages go through
 * DisplayErrorPopup, which shows one popup at a time and queues the others in PopupErrorList.
 * Hiding the popup through the IsDisplayErrorPopup setter schedules the next queued error on the
 * dispatcher. The fit and zoom commands compute Scale from ControlSize, which the Loaded and
 * SizeChanged commands record, and OnScaleChanged pulls values outside 0.1–4.0 back into range.
 * Derived classes add behavior by overriding the empty change hooks, and they use CreatePage and
 * SaveLayoutControls to move controls between pages and the layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.PresentationCore.Commands;
using System.Threading;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// Shared state and commands for a form's editing surface. Every virtual hook is empty here, so
    /// any reaction to a changed flag, model or layout must come from a derived class.
    /// </summary>
    public class MainContentViewModel : FormEditChildViewModel
    {
        #region Constants

        /// <summary>
        /// OnScaleChanged enforces the scale bounds only after a value has been stored. ADJUSTMENT
        /// is subtracted from each dimension of ControlSize in the fit commands, before the
        /// scrollbar size is taken off.
        /// </summary>
        private const double MAX_SCALE = 4.0;
        private const double MIN_SCALE = 0.1;
        private const double ADJUSTMENT = 6.0;

        #endregion

        #region Fields

        private bool _isLoading;
        /// <summary>
        /// Each property gets one static PropertyChangedEventArgs, built once from its lambda.
        /// Every setter passes these cached arguments to NotifyPropertyChanged instead of creating
        /// new ones on each change.
        /// </summary>
        private static PropertyChangedEventArgs _isLoadingChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsLoading);

        /// <summary>
        ///     The model.
        /// </summary>
        private object _model;
        private static PropertyChangedEventArgs _modelChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.Model);

        /// <summary>
        ///     The layout.
        /// </summary>
        private LayoutBase _layout;
        private static PropertyChangedEventArgs _layoutChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.Layout);

        /// <summary>
        ///     The pages.
        /// </summary>
        private ObservableCollection<PageViewModel> _pages;
        private static PropertyChangedEventArgs _pagesChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.Pages);

        /// <summary>
        ///     The current page.
        /// </summary>
        private PageViewModel _currentPage;
        private static PropertyChangedEventArgs _currentPageChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.CurrentPage);
        /// <summary>
        /// Holds the errors that wait while a popup is open, oldest first. The IsDisplayErrorPopup
        /// setter takes entries from the front, and AddPopupError keeps at most one entry per error
        /// type.
        /// </summary>
        private readonly List<PopupError> _popupErrorList = new List<PopupError>();

        /// <summary>
        /// 拡大縮小率
        /// </summary>
        private double _scale = 1.0;

        /// <summary>
        ///     The page count.
        /// </summary>
        private int _pageCount;
        private static PropertyChangedEventArgs _pageCountChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.PageCount);

        private static PropertyChangedEventArgs _scaleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.Scale);
        /// <summary>
        /// Visibility flags for parts of the form. LoadLayoutFormat and SaveLayoutFormat copy these
        /// to and from a Format, but neither method reads or writes _isTaxTypeStringEnabled.
        /// </summary>
        private bool _isCustomerCodeVisible;
        private static PropertyChangedEventArgs _isCustomerCodeVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsCustomerCodeVisible);
        private bool _isCustomerDepartmentVisible;
        private static PropertyChangedEventArgs _isCustomerDepartmentVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsCustomerDepartmentVisible);
        private bool _isCustomerPositionVisible;
        private static PropertyChangedEventArgs _isCustomerPositionVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsCustomerPositionVisible);
        private bool _isCustomerTitleVisible;
        private static PropertyChangedEventArgs _isCustomerTitleVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsCustomerTitleVisible);
        private bool _isCustomerTelVisible;
        private static PropertyChangedEventArgs _isCustomerTelVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsCustomerTelVisible);
        private bool _isCustomerFaxVisible;
        private static PropertyChangedEventArgs _isCustomerFaxVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsCustomerFaxVisible);
        private bool _isProductCodeVisible;
        private static PropertyChangedEventArgs _isProductCodeVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsProductCodeVisible);
        private bool _isTaxTypeStringVisible;
        private static PropertyChangedEventArgs _isTaxTypeStringVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsTaxTypeStringVisible);
        private bool _isTaxTypeStringEnabled;
        private static PropertyChangedEventArgs _isTaxTypeStringEnabledChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsTaxTypeStringEnabled);
        private bool _isPageIndexVisible;
        private static PropertyChangedEventArgs _isPageIndexVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsPageIndexVisible);
        private bool _isMailingHouseVisible;
        private static PropertyChangedEventArgs _isMailingHouseVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsMailingHouseVisible);
        private bool _isConsumptionTaxVisible;
        private static PropertyChangedEventArgs _isConsumptionTaxVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsConsumptionTaxVisible);
        private bool _isTotalWithoutTaxVisible;
        private static PropertyChangedEventArgs _isTotalWithoutTaxVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsTotalWithoutTaxVisible);
        private bool _isRecieptIncludedTaxVisible;
        private static PropertyChangedEventArgs _isRecieptIncludedTaxVisibleChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsRecieptIncludedTaxVisible);
        private string _formEditErrorMessage;
        private static PropertyChangedEventArgs _formEditErrorMessageChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.FormEditErrorMessage);
        /// <summary>
        /// Records whether a popup is open. _isTaxWarning records whether the open popup is the
        /// Shouhizei kind, and DisplayErrorPopup and CloseErrorPopup compare an incoming error type
        /// against this pair.
        /// </summary>
        private bool _isDisplayErrorPopup;
        private static PropertyChangedEventArgs _IsDisplayErrorPopupChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsDisplayErrorPopup);

        private bool _isTaxWarning;
        private static PropertyChangedEventArgs _isTaxWarningChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.IsTaxWarning);

        /// <summary>
        /// Fed by the mediator message through UpdateDisableTaxWaring. While it is true,
        /// DisplayErrorPopup drops every Shouhizei error, and CloseErrorPopup lets
        /// SaveShowTaxWarning persist the choice.
        /// </summary>
        private bool _disableTaxWaring;
        private static PropertyChangedEventArgs _disableTaxWaringChangeArgs = ObservableHelper.CreateArgs<MainContentViewModel>(x => x.DisableTaxWaring);
        #endregion

        #region Constructors

        public MainContentViewModel()
        {
            // Builds every ICommand property, so none of them is null once construction ends.
            InitializeCommandFunction();
            // The "UpdateShowTaxWarning" handler receives a show flag, and UpdateDisableTaxWaring
            // stores it inverted.
            Mediator.Instance.RegisterHandler("UpdateShowTaxWarning", new Action<bool>( UpdateDisableTaxWaring));
        }
        #endregion

        #region Properties

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // While IsLoading is true, SaveShowTaxWarning writes nothing, so a popup closed
                // during loading leaves the stored setting alone.
                if (_isLoading != value)
                {
                    _isLoading = value;
                    NotifyPropertyChanged(_isLoadingChangeArgs);
                }
            }
        }

        /// <summary>
        ///     モデルを取得する、又は設定します。
        /// </summary>
        public object Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    // Stores the value returned by DeepCopyHelper.DeepCopy rather than the
                    // argument itself. OnModelChanged runs before listeners are notified, so
                    // whatever an override does is finished before bindings re-read Model.
                    _model = DeepCopyHelper.DeepCopy(value);
                    OnModelChanged();
                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        /// <summary>
        ///     The layout.
        /// </summary>
        public LayoutBase Layout
        {
            get { return _layout; }
            set
            {
                if (_layout != value)
                {
                    // Layout follows the same order. GetSortedChildControls and SaveLayoutControls
                    // work on this stored value, not on the object the caller passed.
                    _layout = DeepCopyHelper.DeepCopy(value);
                    OnLayoutChanged();
                    NotifyPropertyChanged(_layoutChangeArgs);
                }
            }
        }

        /// <summary>
        ///     The pages.
        /// </summary>
        public ObservableCollection<PageViewModel> Pages
        {
            get { return _pages; }
            set
            {
                if (_pages != value)
                {
                    // The collection is replaced as a whole. For a SectionLayout,
                    // GetSortedChildControls and SaveLayoutControls read Pages[0] as the first
                    // page and Pages[1] as the rest page.
                    _pages = value;
                    NotifyPropertyChanged(_pagesChangeArgs);
                }
            }
        }

        /// <summary>
        ///     The current page.
        /// </summary>
        public PageViewModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                    NotifyPropertyChanged(_currentPageChangeArgs);
                }
            }
        }

        /// <summary>
        ///     The page count.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set
            {
                if (_pageCount != value)
                {
                    _pageCount = value;
                    NotifyPropertyChanged(_pageCountChangeArgs);
                }
            }
        }

        /// <summary>
        ///     The scale.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                // Compares the doubles exactly. OnScaleChanged runs before the notification, so a
                // value outside 0.1–4.0 is first published as it is, and a later dispatcher
                // callback corrects it.
                if (_scale != value)
                {
                    _scale = value;
                    OnScaleChanged();
                    NotifyPropertyChanged(_scaleChangeArgs);
                }
            }
        }

        public bool IsCustomerCodeVisible
        {
            get
            {
                return _isCustomerCodeVisible;
            }
            set
            {
                // These visibility setters have no equality check. Every assignment, even of the
                // same value, runs the matching hook and raises PropertyChanged.
                _isCustomerCodeVisible = value;
                OnIsCustomerCodeVisibleChanged();
                NotifyPropertyChanged(_isCustomerCodeVisibleChangeArgs);
            }
        }

        public bool IsCustomerDepartmentVisible
        {
            get
            {
                return _isCustomerDepartmentVisible;
            }
            set
            {
                _isCustomerDepartmentVisible = value;
                OnIsCustomerDepartmentVisibleChanged();
                NotifyPropertyChanged(_isCustomerDepartmentVisibleChangeArgs);
            }
        }

        public bool IsCustomerPositionVisible
        {
            get
            {
                return _isCustomerPositionVisible;
            }
            set
            {
                _isCustomerPositionVisible = value;
                OnIsCustomerPositionVisibleChanged();
                NotifyPropertyChanged(_isCustomerPositionVisibleChangeArgs);
            }
        }

        public bool IsCustomerTitleVisible
        {
            get
            {
                return _isCustomerTitleVisible;
            }
            set
            {
                _isCustomerTitleVisible = value;
                OnIsCustomerTitleVisibleChanged();
                NotifyPropertyChanged(_isCustomerTitleVisibleChangeArgs);
            }
        }

        public bool IsCustomerTelVisible
        {
            get
            {
                return _isCustomerTelVisible;
            }
            set
            {
                _isCustomerTelVisible = value;
                OnIsCustomerTelVisibleChanged();
                NotifyPropertyChanged(_isCustomerTelVisibleChangeArgs);
            }
        }

        public bool IsCustomerFaxVisible
        {
            get
            {
                return _isCustomerFaxVisible;
            }
            set
            {
                _isCustomerFaxVisible = value;
                OnIsCustomerFaxVisibleChanged();
                NotifyPropertyChanged(_isCustomerFaxVisibleChangeArgs);
            }
        }

        public bool IsProductCodeVisible
        {
            get
            {
                return _isProductCodeVisible;
            }
            set
            {
                _isProductCodeVisible = value;
                OnIsProductCodeVisibleChanged();
                NotifyPropertyChanged(_isProductCodeVisibleChangeArgs);
            }
        }

        public bool IsTaxTypeStringVisible
        {
            get
            {
                return _isTaxTypeStringVisible;
            }
            set
            {
                _isTaxTypeStringVisible = value;
                OnIsTaxTypeStringVisibleChanged();
                NotifyPropertyChanged(_isTaxTypeStringVisibleChangeArgs);
            }
        }

        public bool IsTaxTypeStringEnabled
        {
            get
            {
                return _isTaxTypeStringEnabled;
            }
            set
            {
                _isTaxTypeStringEnabled = value;
                OnIsTaxTypeStringEnabledChanged();
                NotifyPropertyChanged(_isTaxTypeStringEnabledChangeArgs);
            }
        }

        public bool IsPageIndexVisible
        {
            get
            {
                return _isPageIndexVisible;
            }
            set
            {
                _isPageIndexVisible = value;
                OnIsPageIndexVisibleChanged();
                NotifyPropertyChanged(_isPageIndexVisibleChangeArgs);
            }
        }

        public bool IsMailingHouseVisible
        {
            get
            {
                return _isMailingHouseVisible;
            }
            set
            {
                _isMailingHouseVisible = value;
                OnIsMailingHouseVisibleChanged();
                NotifyPropertyChanged(_isMailingHouseVisibleChangeArgs);
            }
        }

        public bool IsConsumptionTaxVisible
        {
            get
            {
                return _isConsumptionTaxVisible;
            }
            set
            {
                _isConsumptionTaxVisible = value;
                OnIsConsumptionTaxVisibleChanged();
                NotifyPropertyChanged(_isConsumptionTaxVisibleChangeArgs);
            }
        }

        public bool IsTotalWithoutTaxVisible
        {
            get
            {
                return _isTotalWithoutTaxVisible;
            }
            set
            {
                _isTotalWithoutTaxVisible = value;
                OnIsTotalWithoutTaxVisibleChanged();
                NotifyPropertyChanged(_isTotalWithoutTaxVisibleChangeArgs);
            }
        }

        public bool IsRecieptIncludedTaxVisible
        {
            get
            {
                return _isRecieptIncludedTaxVisible;
            }
            set
            {
                _isRecieptIncludedTaxVisible = value;
                OnIsRecieptIncludedTaxVisibleChanged();
                NotifyPropertyChanged(_isRecieptIncludedTaxVisibleChangeArgs);
            }
        }

        public string FormEditErrorMessage
        {
            get
            {
                return _formEditErrorMessage;
            }
            private set
            {
                // A repeated message raises no notification.
                if (_formEditErrorMessage == value)
                {
                    return;
                }
                _formEditErrorMessage = value;
                NotifyPropertyChanged(_formEditErrorMessageChangeArgs);
            }
        }
        
        public bool IsDisplayErrorPopup
        {
            get
            {
                return _isDisplayErrorPopup;
            }
            set
            {
                // Both showing and hiding raise the notification. Only a hide goes further and may
                // schedule the next queued error.
                if (_isDisplayErrorPopup == value)
                {
                    return;
                }
                var oldValue = _isDisplayErrorPopup;
                _isDisplayErrorPopup = value;
                NotifyPropertyChanged(_IsDisplayErrorPopupChangeArgs);
                // Returns when the old value was false or the new value is true, so only a change
                // from true to false continues.
                if (!oldValue || value)
                {
                    return;
                }
                if (!PopupErrorList.Any())
                {
                    return;
                }

                // Queued at Background priority, so dispatcher work of higher priority, such as
                // layout and rendering, runs first. The callback then waits 300 ms and shows the
                // next queued error.
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(() =>
                        {
                            // The pause separates the closing of one popup from the opening of the
                            // next.
                            Thread.Sleep(300);
                            Application.Current.Dispatcher.Invoke(
                                new Action(() =>
                                    {
                                        // Checks the queue again because CloseErrorPopup or
                                        // another hide may have emptied it since the callback was
                                        // scheduled.
                                        if (!PopupErrorList.Any())
                                        {
                                            return;
                                        }
                                        // Takes the oldest entry. IsTaxWarning and the message are
                                        // set before the popup flag, so the view already has the
                                        // right content when it reopens.
                                        var nextErrorPopup = PopupErrorList.AsEnumerable().First();
                                        PopupErrorList.RemoveAt(0);
                                        IsTaxWarning = nextErrorPopup.PopupErrorType == PopupErrorType.Shouhizei;
                                        FormEditErrorMessage = nextErrorPopup.ErrorMessage;
                                        // Reopens the popup by writing the field and notifying
                                        // directly. This raises the notification even if another
                                        // call has already set the flag back to true.
                                        _isDisplayErrorPopup = true;
                                        NotifyPropertyChanged(_IsDisplayErrorPopupChangeArgs);
                                    }), DispatcherPriority.Background);
                        }), DispatcherPriority.Background);
            }
        }
        public bool IsTaxWarning
        {
            get
            {
                return _isTaxWarning;
            }
            private set
            {
                if (_isTaxWarning == value)
                {
                    return;
                }
                _isTaxWarning = value;
                NotifyPropertyChanged(_isTaxWarningChangeArgs);
            }
        }

        public bool DisableTaxWaring
        {
            get
            {
                return _disableTaxWaring;
            }
            set
            {
                if (_disableTaxWaring == value)
                {
                    return;
                }
                _disableTaxWaring = value;
                NotifyPropertyChanged(_disableTaxWaringChangeArgs);
            }
        }

        private void UpdateDisableTaxWaring(bool showTaxWarning)
        {
            DisableTaxWaring = !showTaxWarning;
        }
        #region Protected

        protected List<PopupError> PopupErrorList
        {
            get
            {
                return _popupErrorList;
            }
        }

        protected void DisplayErrorPopup(PopupErrorType errorType, string errorMessage)
        {
            // A Shouhizei error is dropped outright while tax warnings are disabled, whether or
            // not a popup is open.
            if (errorType == PopupErrorType.Shouhizei && DisableTaxWaring)
            {
                return;
            }
            // While a popup is open, an error of the same kind as the visible one is dropped. A
            // Shouhizei error is dropped when the tax warning is shown; a FukkoTokubetuZei,
            // ZeibetuShouhizei or Rounding error is dropped when a non-tax popup is shown. Any
            // other combination falls through and is queued.
            if (IsDisplayErrorPopup)
            {
                if (IsTaxWarning && errorType == PopupErrorType.Shouhizei)
                {
                    return;
                }
                else if (!IsTaxWarning && errorType == PopupErrorType.FukkoTokubetuZei)
                {
                    return;
                }
                else if (!IsTaxWarning && errorType == PopupErrorType.ZeibetuShouhizei)
                {
                    return;
                }
                else if (!IsTaxWarning && errorType == PopupErrorType.Rounding)
                {
                    return;
                }
            }
            // Shows the error at once only when no popup is open and nothing waits. For example,
            // if a Rounding popup is open and a Shouhizei error arrives, the Shouhizei error is
            // queued. Once the Rounding popup is hidden, it appears 300 ms later as the tax
            // warning.
            if (!IsDisplayErrorPopup && !PopupErrorList.Any())
            {
                // The kind and the message are set before the flag, so the popup opens with the
                // right content.
                IsTaxWarning = errorType == PopupErrorType.Shouhizei;
                FormEditErrorMessage = errorMessage;
                IsDisplayErrorPopup = true;
            }
            else
            {
                AddPopupError(errorType, errorMessage);
            }
        }

        public void CloseErrorPopup(PopupErrorType popupErrorType)
        {
            // Removes only the first queued entry of this type, so a dismissed type does not
            // reappear from the queue.
            if (PopupErrorList.Any(x => x.PopupErrorType == popupErrorType))
            {
                PopupErrorList.Remove(PopupErrorList.AsEnumerable().First(x => x.PopupErrorType == popupErrorType));
            }
            // The visible popup records only whether it is the tax warning. Any of the three
            // non-tax types therefore closes a non-tax popup, and a type of the other kind leaves
            // the popup open. Setting the flag to false triggers the setter's dequeue of the next
            // error.
            if (IsDisplayErrorPopup && IsTaxWarning && popupErrorType == PopupErrorType.Shouhizei)
            {
                IsDisplayErrorPopup = false;
            }
            else if (IsDisplayErrorPopup && !IsTaxWarning && popupErrorType == PopupErrorType.FukkoTokubetuZei)
            {
                IsDisplayErrorPopup = false;
            }
            else if (IsDisplayErrorPopup && !IsTaxWarning && popupErrorType == PopupErrorType.ZeibetuShouhizei)
            {
                IsDisplayErrorPopup = false;
            }
            else if (IsDisplayErrorPopup && !IsTaxWarning && popupErrorType == PopupErrorType.Rounding)
            {
                IsDisplayErrorPopup = false;
            }
            // Runs on every close, even one that changed nothing. SaveShowTaxWarning writes only
            // when warnings are disabled.
            SaveShowTaxWarning(!DisableTaxWaring);
        }

        protected void SaveShowTaxWarning(bool showTaxWarning)
        {
            // The parameter only decides whether to write anything. Nothing is saved when warnings
            // should show or while IsLoading is true, and any write stores false.
            if (showTaxWarning || IsLoading)
            {
                return;
            }
            // Any exception from resolving, querying or updating is caught and discarded, so
            // callers such as CloseErrorPopup carry on either way.
            try
            {
                // Resolves the DAO manager from the shared Unity container on each call. Only the
                // first setting row is updated, and nothing is written when there is none.
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var settingDao = daoManager.GetDao<ISettingDao>();
                var setting = settingDao.GetQuery().AsEnumerable().Take(1).FirstOrDefault();
                if (setting == null)
                {
                    return;
                }
                setting.FormOption.ShowTaxWarning = false;
                settingDao.Update(setting);
            }
            catch 
            {
                
            }
        }

        private void AddPopupError(PopupErrorType errorType, string errorMessage)
        {
            // An entry with the same type and message is already queued, so nothing changes.
            if (PopupErrorList.Any(x => x.PopupErrorType == errorType && x.ErrorMessage == errorMessage))
            {
                return;
            }
            // For the same type with a new message, the old entry is removed and the new one is
            // appended, so it moves behind the other types. For example, adding Rounding "c" to
            // [Rounding "a", Shouhizei "b"] gives [Shouhizei "b", Rounding "c"].
            if (PopupErrorList.Any(x => x.PopupErrorType == errorType))
            {
                PopupErrorList.Remove(PopupErrorList.AsEnumerable().First(x => x.PopupErrorType == errorType));
            }
            PopupErrorList.Add(new PopupError
                                   {
                                       ErrorMessage = errorMessage,
                                       PopupErrorType = errorType
                                   });
        }
        #endregion
        #endregion

        #region Public Virtual Methods

        /// <summary>
        /// 閉じる
        /// </summary>
        public virtual bool Close()
        {
            // The base version returns true unconditionally, and derived classes override it.
            return true;
        }

        /// <summary>
        /// 帳票上のすべての直接的な子レイアウトコントロール(テーブル内などの再帰的な要素を含まない要素)を返します
        /// </summary>
        public IEnumerable<LayoutControlViewModel> GetChildControls()
        {
            // A null Pages gives an empty sequence. As an iterator, the method reads Pages anew
            // each time the result is enumerated.
            if (Pages == null)
            {
                yield break;
            }
            foreach (var page in Pages)
            {
                foreach (var item in page.Controls)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// 子レイアウトコントロールをソートし返します
        /// </summary>
        public List<T> GetSortedChildControls<T> () where T: FormItemViewModel
        {
            // For a TileLayout only the current page counts, ordered by Y and then by X.
            var tl = Layout as TileLayout;
            if (tl != null)
            {
                return CurrentPage.Controls.OfType<T>().OrderBy(a => a.Y).ThenBy(b => b.X).ToList();
            }
            var sl = Layout as SectionLayout;
            // A SectionLayout without an enabled rest page, or with at most one page, also uses
            // only the current page.
            if (sl != null && (!sl.RestPage.IsEnable || Pages.Count <= 1))
            {
                return CurrentPage.Controls.OfType<T>().OrderBy(a => a.Y).ThenBy(b => b.X).ToList();
            }
            // With an enabled rest page, the first page's controls come first and the other page's
            // controls follow. From page 0 the other page is Pages[1]; from any other page it is
            // the current page. Union drops items already listed. For example, page-0 controls at
            // (Y 10, X 50) and (Y 10, X 5) come out as X 5, then X 50.
            if (sl != null && sl.RestPage.IsEnable)
            {
                if (CurrentPage.PageIndex == 0)
                {
                    return CurrentPage.Controls.OfType<T>().OrderBy(a => a.Y).ThenBy(b => b.X)
                        .Union(Pages[1].Controls.OfType<T>().OrderBy(a => a.Y).ThenBy(b => b.X)).ToList();
                }
                else
                {
                    return Pages[0].Controls.OfType<T>().OrderBy(a => a.Y).ThenBy(b => b.X)
                              .Union(CurrentPage.Controls.OfType<T>().OrderBy(a => a.Y).ThenBy(b => b.X)).ToList();
                }
            }
            // Any other layout, including a null Layout, returns null rather than an empty list.
            return null;
        }
        /// <summary>
        /// 帳票上のすべてのレイアウトコントロールを返します(テーブルの中の要素も含む)
        /// </summary>
        public IEnumerable<LayoutControlViewModel> GetControlsAllWithRecursive()
        {
            // The result is lazy, and controls re-runs GetChildControls for every query below, so
            // each group walks Pages again. Order: direct children, then left-align panel
            // children, then table header, footer and item-row inputs.
            var controls = GetChildControls();
            foreach (var item in controls)
            {
                yield return item;
            }
            // Goes only one level into each LeftAlignPanelViewModel.
            var leftAlignControls = controls.OfType<LeftAlignPanelViewModel>().SelectMany(l => l.Controls, (l, c) => c);
            foreach (var item in leftAlignControls)
            {
                yield return item;
            }
            var tables = controls.OfType<TableViewModel>();

            // Skips cells without an InputControl. The as cast turns an input that is not a
            // LayoutControlViewModel into a null entry.
            var headerControls = tables
                .SelectMany(t => t.TableHeaderRow.TableCells,
                            (t, c) => new { Table = t, Cell = c })
                .Where(a => a.Cell.InputControl != null)
                .Select(a => a.Cell.InputControl as LayoutControlViewModel);
            foreach (var item in headerControls)
            {
                yield return item;
            }

            // Footer inputs are included only when the row exists and the table layout shows the
            // footer.
            var footerControls = tables
                .Where(t => t.TableFooterRow != null && t.TableLayout.IsShowFooter)
                .SelectMany(t => t.TableFooterRow.TableCells,
                            (t, c) => new { Table = t, Cell = c })
                .Where(a => a.Cell.InputControl != null)
                .Select(a => a.Cell.InputControl as LayoutControlViewModel);
            foreach (var item in footerControls)
            {
                yield return item;
            }

            var itemControls = tables
                .SelectMany(t => t.TableItemRowLayout.TableCells,
                            (t, c) => new { Table = t, Cell = c })
                .Where(a => a.Cell.InputControl != null)
                .Select(a => a.Cell.InputControl as LayoutControlViewModel);
            foreach (var item in itemControls)
            {
                yield return item;
            }
        }

        /// <summary>
        /// 帳票上のすべての表の取得
        /// </summary>
        public IEnumerable<TableContentViewModel> GetTableContents()
        {
            // Yields six groups in turn: all header rows, header cells, footer rows, footer cells,
            // item-row layouts and item-row cells. Each group walks the tables again.
            var tables = GetChildControls().OfType<TableViewModel>();
            foreach (var table in tables)
            {
                yield return table.TableHeaderRow;
            }
            var headerControls = tables
                .SelectMany(t => t.TableHeaderRow.TableCells,
                            (t, c) => c);
            foreach (var item in headerControls)
            {
                yield return item;
            }

            // Footer rows are yielded for every table without a null check, while their cells are
            // read only where the row exists. Callers can therefore receive null entries here.
            foreach (var table in tables)
            {
                yield return table.TableFooterRow;
            }
            var footerControls = tables
                .Where(t => t.TableFooterRow != null)
                .SelectMany(t => t.TableFooterRow.TableCells,
                            (t, c) => c);
            foreach (var item in footerControls)
            {
                yield return item;
            }

            foreach (var table in tables)
            {
                yield return table.TableItemRowLayout;
            }
            var itemControls = tables
                .SelectMany(t => t.TableItemRowLayout.TableCells,
                            (t, c) => c);
            foreach (var item in itemControls)
            {
                yield return item;
            }
        }
        #endregion

        #region Public Virtual Methods
        /// <summary>
        /// 連続印刷の設定が変わったとき
        /// </summary>
        public virtual void OnIsSerialPrintChanged()
        {
        }

        #endregion
        #region Protected Virtual Methods

        protected override void InitializeChild(FormEditChildViewModel child)
        {
            base.InitializeChild(child);

            // After the base setup, any FormChildViewModel child gets this instance as its
            // ParentContent.
            var layoutChild = child as FormChildViewModel;
            if (layoutChild != null)
            {
                layoutChild.ParentContent = this;
            }
        }

        /// <summary>
        ///     Called when [model changed].
        /// </summary>
        protected virtual void OnModelChanged()
        {
        }

        /// <summary>
        ///     Called when the layout changed.
        /// </summary>
        protected virtual void OnLayoutChanged()
        {
        }

        #endregion

        #region Protected Methods

        protected PageViewModel CreatePage(FormType formType)
        {
            PageViewModel page;
            // Quote, DeliveryInvoice and Detailed get section pages; Receipt, AddressList6 and 集計表
            // get tile pages. Any other form type throws before a page is created.
            switch (formType)
            {
                case FormType.Quote:
                case FormType.DeliveryInvoice:
                case FormType.Detailed:
                    page = new FormSectionsViewModel();
                    break;
                case FormType.Receipt:
                case FormType.AddressList6:
                case FormType.集計表:
                    page = new TilesViewModel();
                    break;
                default:
                    throw new NotSupportedException();
            }
            // ParentContent is also assigned explicitly, so the page has it even if
            // InitializeChild's type check does not match.
            InitializeChild(page);
            page.ParentContent = this;
            return page;
        }

        protected void SaveLayoutControls()
        {
            // A TileLayout is rebuilt from the current page only. Each control's Save runs before
            // its Model is added, so the layout receives the edited state.
            var tileLayout = Layout as TileLayout;
            if (tileLayout != null)
            {
                tileLayout.Controls.Clear();
                foreach (var control in CurrentPage.Controls)
                {
                    control.Save();
                    tileLayout.Controls.Add(control.Model);
                }
            }

            var sectionLayout = Layout as SectionLayout;
            if (sectionLayout != null)
            {
                // FirstPage is rebuilt from Pages[0]. RestPage is always cleared but refilled from
                // Pages[1] only when enabled, so a disabled rest page is saved empty; an enabled
                // one requires Pages[1] to exist.
                sectionLayout.FirstPage.Controls.Clear();
                foreach (var page0Control in Pages[0].Controls)
                {
                    page0Control.Save();
                    sectionLayout.FirstPage.Controls.Add(page0Control.Model);
                }

                sectionLayout.RestPage.Controls.Clear();
                if (sectionLayout.RestPage.IsEnable)
                {
                    foreach (var page1Control in Pages[1].Controls)
                    {
                        page1Control.Save();
                        sectionLayout.RestPage.Controls.Add(page1Control.Model);
                    }
                }
            }
        }

        protected virtual void OnScaleChanged()
        {
            // The clamp is posted with BeginInvoke instead of being assigned here, so it runs
            // after the current setter has finished and notified. For example, ZoomIn at 4.0 sets
            // 4.1, then the queued call sets 4.0, whose own OnScaleChanged does nothing.
            Action<double> functionLimitMax = (s) =>
                                                  {
                                                      Application.Current.Dispatcher.BeginInvoke(
                                                                                                 new Action(
                                                                                                            () =>
                                                                                                                {
                                                                                                                    Scale = s;
                                                                                                                }));
                                                  };
            if (Scale > MAX_SCALE)
            {
                functionLimitMax(MAX_SCALE);
            }
            if (Scale < MIN_SCALE)
            {
                functionLimitMax(MIN_SCALE);
            }
        }

        protected virtual void OnIsCustomerCodeVisibleChanged()
        {
        }

        protected virtual void OnIsCustomerDepartmentVisibleChanged()
        {
        }

        protected virtual void OnIsCustomerPositionVisibleChanged()
        {
        }

        protected virtual void OnIsCustomerTitleVisibleChanged()
        {
        }

        protected virtual void OnIsCustomerTelVisibleChanged()
        {
        }

        protected virtual void OnIsCustomerFaxVisibleChanged()
        {
        }

        protected virtual void OnIsProductCodeVisibleChanged()
        {
        }

        protected virtual void OnIsTaxTypeStringVisibleChanged()
        {
        }

        protected virtual void OnIsTaxTypeStringEnabledChanged()
        {
        }

        protected virtual void OnIsPageIndexVisibleChanged()
        {
        }

        protected virtual void OnIsMailingHouseVisibleChanged()
        {
        }

        protected virtual void OnIsConsumptionTaxVisibleChanged()
        {
        }

        protected virtual void OnIsTotalWithoutTaxVisibleChanged()
        {
        }

        protected virtual void OnIsRecieptIncludedTaxVisibleChanged()
        {
        }

        protected void LoadLayoutFormat(Format format)
        {
            // Every assignment runs its hook and notification even when the value is unchanged, so
            // loading a format fires all thirteen visibility hooks.
            IsCustomerCodeVisible = format.ShowCustomerCode;
            IsCustomerDepartmentVisible = format.ShowCustomerDepartment;
            IsCustomerPositionVisible = format.ShowCustomerPosition;
            IsCustomerTitleVisible = format.ShowCustomerTitle;
            IsCustomerTelVisible = format.ShowCustomerTel;
            IsCustomerFaxVisible = format.ShowCustomerFax;
            IsProductCodeVisible = format.ShowProductCode;
            IsTaxTypeStringVisible = format.ShowTaxTypeString;
            IsPageIndexVisible = format.ShowPageNo;
            IsMailingHouseVisible = format.ShowOwnAddress;
            IsConsumptionTaxVisible = format.ShowConsumptionTax;
            IsTotalWithoutTaxVisible = format.ShowTotalWithoutTax;
            IsRecieptIncludedTaxVisible = format.ShowRecieptIncludedTax;
        }

        protected void SaveLayoutFormat(FormBase formBase)
        {
            // Besides the visibility flags, also writes Founder.IsSerialPrint into PrintSameItem.
            formBase.Format.PrintSameItem = Founder.IsSerialPrint;
            formBase.Format.ShowCustomerCode = IsCustomerCodeVisible;
            formBase.Format.ShowCustomerDepartment = IsCustomerDepartmentVisible;
            formBase.Format.ShowCustomerPosition = IsCustomerPositionVisible;
            formBase.Format.ShowCustomerTitle = IsCustomerTitleVisible;
            formBase.Format.ShowCustomerTel = IsCustomerTelVisible;
            formBase.Format.ShowCustomerFax = IsCustomerFaxVisible;
            formBase.Format.ShowProductCode = IsProductCodeVisible;
            formBase.Format.ShowTaxTypeString = IsTaxTypeStringVisible;
            formBase.Format.ShowPageNo = IsPageIndexVisible;
            formBase.Format.ShowOwnAddress = IsMailingHouseVisible;
            formBase.Format.ShowConsumptionTax = IsConsumptionTaxVisible;
            formBase.Format.ShowTotalWithoutTax = IsTotalWithoutTaxVisible;
            formBase.Format.ShowRecieptIncludedTax = IsRecieptIncludedTaxVisible;
        }

        #region Scaling

        /// <summary>
        /// Null until Loaded, SizeChanged or SetControlSize supplies a size, and the fit commands
        /// do nothing while it is null.
        /// </summary>
        protected Size? ControlSize { get; private set; }

        internal void SetControlSize(Size? size)
        {
            ControlSize = size;
        }

        #endregion

        #endregion
        #region Commands
        #region Command Functions
        public ICommand LoadedCommand { get; private set; }

        public ICommand SizeChangedCommand { get; private set; }

        public ICommand FitToPageCommand { get; private set; }

        public ICommand FitToHeightCommand { get; private set; }

        public ICommand FitToWidthCommand { get; private set; }

        public ICommand ZoomInCommand { get; private set; }

        public ICommand ZoomOutCommand { get; protected set; }

        private void InitializeCommandFunction()
        {
            // The Loaded and SizeChanged commands receive EventToCommandArgs. The fit and zoom
            // commands ignore their parameter.
            LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(OnLoaded);
            SizeChangedCommand = new SimpleCommand<object, EventToCommandArgs>(OnSizeChanged);
            FitToPageCommand = new SimpleCommand<object, object>(FitToPage);
            FitToHeightCommand = new SimpleCommand<object, object>(FitToHeight);
            FitToWidthCommand = new SimpleCommand<object, object>(FitToWidth);
            ZoomInCommand = new SimpleCommand<object, object>(ZoomIn);
            ZoomOutCommand = new SimpleCommand<object, object>(ZoomOut);
        }

        private void OnSizeChanged(EventToCommandArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (args.EventArgs == null)
            {
                return;
            }

            // Expects SizeChangedEventArgs and stores the new size of the element that raised the
            // event.
            var eventArgs = args.EventArgs as SizeChangedEventArgs;
            ControlSize = eventArgs.NewSize;
        }

        private void OnLoaded(EventToCommandArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (args.EventArgs == null)
            {
                return;
            }

            // Takes the initial size from the event source's ActualWidth and ActualHeight,
            // expecting a FrameworkElement.
            var eventArgs = args.EventArgs as RoutedEventArgs;
            var sender = eventArgs.Source as FrameworkElement;
            ControlSize = new Size(sender.ActualWidth, sender.ActualHeight);
        }

        private void FitToPage(object args)
        {
            if (ControlSize == null)
            {
                return;
            }
            if (CurrentPage == null)
            {
                return;
            }
            // The horizontal scrollbar's height comes off the height, and the vertical scrollbar's
            // width comes off the width. For example, with a 806×606 control, an 800×600 canvas
            // and 17-pixel scrollbars: width 783/800 = 0.979, height 583/600 = 0.972.
            var currentHeight = ControlSize.Value.Height - ADJUSTMENT;
            var currentWidth = ControlSize.Value.Width - ADJUSTMENT;

            var allHeight = currentHeight - SystemParameters.HorizontalScrollBarHeight;
            var allWidth = currentWidth - SystemParameters.VerticalScrollBarWidth;

            var heightScale = allHeight / CurrentPage.CanvasHeight;
            var widthScale = allWidth / CurrentPage.CanvasWidth;
            // Takes the smaller ratio so the whole page fits; in the example, 0.972.
            Scale = heightScale > widthScale ? widthScale : heightScale;
        }

        private void FitToHeight(object args)
        {
            if (ControlSize == null)
            {
                return;
            }
            if (CurrentPage == null)
            {
                return;
            }
            // The same height calculation as FitToPage, without comparing against the width.
            var currentHeight = ControlSize.Value.Height - ADJUSTMENT;
            var allHeight = currentHeight - SystemParameters.HorizontalScrollBarHeight;
            var heightScale = allHeight / CurrentPage.CanvasHeight;
            Scale = heightScale;
        }

        private void FitToWidth(object args)
        {
            if (ControlSize == null)
            {
                return;
            }
            if (CurrentPage == null)
            {
                return;
            }
            // The same width calculation as FitToPage, without comparing against the height.
            var currentWidth = ControlSize.Value.Width - ADJUSTMENT;
            var allwidth = currentWidth - SystemParameters.VerticalScrollBarWidth;
            var widthScale = allwidth / CurrentPage.CanvasWidth;
            Scale = widthScale;
        }

        private void ZoomIn(object args)
        {
            // Moves to the next tenth above. For example, 1.25 gives Floor(12.5) + 1 = 13, so 1.3.
            // Steps past 4.0 are pulled back by OnScaleChanged.
            Scale = (Math.Floor(Scale * 10) + 1) / 10;
        }

        private void ZoomOut(object args)
        {
            // Moves to the next tenth below. For example, 1.25 gives Ceiling(12.5) − 1 = 12, so
            // 1.2. At 0.1 it yields 0, which OnScaleChanged resets to 0.1.
            Scale = (Math.Ceiling(Scale * 10) - 1) / 10;
        }

        #endregion
        #endregion
        #region Dispose

        protected override void OnDispose()
        {
            // Each page is disposed before the collection is cleared.
            base.OnDispose();
            if (Pages != null)
            {
                foreach (var page in Pages)
                {
                    page.Dispose();
                }
                Pages.Clear();
            }

            // Model and layout fields are cleared directly, without running OnModelChanged or
            // OnLayoutChanged or raising notifications. Only CurrentPage goes through its setter
            // and notifies.
            _model = null;
            _layout = null;
            CurrentPage = null;
        }

        #endregion
    }
}
