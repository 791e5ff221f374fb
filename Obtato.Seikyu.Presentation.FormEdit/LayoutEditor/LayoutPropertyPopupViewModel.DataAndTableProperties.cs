/*
 * Holds the popup's selection-dependent state for data formatting, tables, seals, orientation,
 * background and lines, along with its commands. The constructor sets the caption, creates the six
 * commands and then fills the choice lists. The loaded and close-window commands toggle
 * IsLayoutPropertyOpened, and the close handler also sends ActivateMainWindowMessage through the
 * Mediator. The image commands act on every IImage in SelectedControls, and the copy command works
 * only when ParentContent is a LayoutViewModel and the user confirms. Almost every setter has one
 * shape: skip if unchanged, store, optionally call a Changed or Changing hook, then raise a cached
 * PropertyChangedEventArgs.
 */
using CommonApp.WPF.Control.Misc;
using Unity;
using System;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    public partial class LayoutPropertyPopupViewModel : ChildViewModelBase
    {
        /// <summary>
        /// Field initializers run before the constructor body, so these choice lists already exist
        /// when InitializeList runs. They are readonly, so the instance the view binds to is never
        /// replaced; content changes reach the view through the collection's change events.
        /// </summary>
        private readonly ObservableCollection<double> _fontSizes = new ObservableCollection<double>();
        private readonly ObservableCollection<PageSize> _pageSizes = new ObservableCollection<PageSize>();
        /// <summary>
        /// Section, column and row counts are separate int lists, so each selector can hold its own
        /// set of values.
        /// </summary>
        private readonly ObservableCollection<int> _sectionCounts = new ObservableCollection<int>();
        private readonly ObservableCollection<int> _columnCounts = new ObservableCollection<int>();
        private readonly ObservableCollection<int> _rowCounts = new ObservableCollection<int>();

        /// <summary>
        /// Commands are created before the lists are filled, so bindings find every command already
        /// set once the lists are populated.
        /// </summary>
        public LayoutPropertyPopupViewModel()
        {
            DisplayName = "レイアウトプロパティ";
            InitializeCommandFunction();
            InitializeList();
        }

        /// <summary>
        /// Creates every command once. The command properties have private setters, so these
        /// instances last for the life of the view model and bindings never see them change.
        /// </summary>
        private void InitializeCommandFunction()
        {
            LoadedWindowCommand = new SimpleCommand<object, object>(OnLoadedWindow);
            CloseWindowCommand = new SimpleCommand<object, object>(OnCloseWindow);
            // This is the only command whose second type argument is LayoutPropertyPopupViewModel;
            // its handler still takes a plain object.
            SelectImageComamnd = new SimpleCommand<object, LayoutPropertyPopupViewModel>(SelectImage);
            RestoreImageSizeCommand = new SimpleCommand<object, object>(RestoreImageSize);
            CopyToRestPageCommand = new SimpleCommand<object, object>(CopyToRestPage);
            CloseCommand = new SimpleCommand<object, object>(OnClose);
        }

        /// <summary>
        /// Window読み込み時のコマンド
        /// </summary>
        public ICommand LoadedWindowCommand { get; private set; }

        /// <summary>
        /// ウィンドウ閉じるときのコマンド
        /// </summary>
        public ICommand CloseWindowCommand { get; private set; }

        /// <summary>
        /// 閉じるボタンのコマンド
        /// </summary>
        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// 画像選択画面を開くコマンド
        /// </summary>
        public ICommand SelectImageComamnd { get; private set; }

        /// <summary>
        /// イメージサイズを戻すコマンド
        /// </summary>
        public ICommand RestoreImageSizeCommand { get; private set; }

        /// <summary>
        /// あとのページへコピー
        /// </summary>
        public ICommand CopyToRestPageCommand { get; private set; }
        /// <summary>
        /// Runs when the popup window has loaded. It only raises the opened flag and touches no
        /// selection or list state.
        /// </summary>
        private void OnLoadedWindow(object args)
        {
            // The setter ignores an unchanged value, so a repeated Loaded event raises no second
            // notification.
            IsLayoutPropertyOpened = true;
        }

        /// <summary>
        /// The opened flag is cleared before the main window is asked to activate, so anything
        /// reacting to that message already sees the popup as closed.
        /// </summary>
        private void OnCloseWindow(object args)
        {
            // Cleared through the property, so bindings on IsLayoutPropertyOpened see the popup
            // close; if the flag is already false, nothing is raised.
            IsLayoutPropertyOpened = false;

            // Sent with a null payload; only the message name carries meaning here.
            Mediator.Instance.NotifyColleagues<object>("ActivateMainWindowMessage", null);
        }

        /// <summary>
        /// 自身のウィンドウを閉じる
        /// </summary>
        private void OnClose(object args)
        {
            // Asks the view to close. The window's own close handling then clears the opened flag
            // and reactivates the main window.
            RaiseCloseRequest();
        }

        /// <summary>
        /// 画像選択画面を開く
        /// </summary>
        private void SelectImage(object obj)
        {
            // With no image chosen yet, the dialog is opened with Guid.Empty as the current id.
            var imageId = ImageId ?? Guid.Empty;
            // The dialog service is resolved from the Unity container on each call instead of
            // being kept in a field.
            var idialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            // Passes the current id and the UserSpecific use type; the ID of the returned object
            // becomes the new image id.
            var retval = idialog.ShowImageDisplay(imageId, ImageUseType.UserSpecific);
            // A null result means nothing was picked. The current image id and the selected images
            // stay unchanged.
            if (retval == null)
            {
                return;
            }

            // The popup's own ImageId is set first. Then every selected image gets the same id, so
            // a mixed selection ends up sharing one image.
            ImageId = retval.ID;
            // The selection is copied to a list before the loop, so writing Id cannot disturb the
            // enumeration of SelectedControls.
            new List<IImage>(SelectedControls.OfType<IImage>()).ForEach(img =>
            {
                // Each image's Id is written directly. If the selection holds no IImage, only the
                // popup's ImageId changes.
                img.Id = retval.ID;
            });
        }

        /// <summary>
        /// 画像サイズを元に戻す
        /// </summary>
        private void RestoreImageSize(object args)
        {
            // Each selected image is restored separately. With several images, Height and Width
            // end up holding the size of the last one in the selection.
            new List<IImage>(SelectedControls.OfType<IImage>()).ForEach(img =>
            {
                // Each image restores its own size first, so the values read below are the
                // restored ones.
                img.RestoreImageSize();
                // Height and Width are copied back only when both size fields are active for the
                // current selection. Otherwise the popup keeps its shown size values.
                if (IsUseHeight && IsUseWidth)
                {
                    // The size is read through ImageViewModel, because IImage is used here only
                    // for Id and RestoreImageSize.
                    var iv = img as ImageViewModel;
                    // Example: if the selection yields images restored to 50 by 100 and then 80 by
                    // 200 (height by width), Height ends at 80 and Width at 200.
                    Height = iv.Height;
                    Width = iv.Width;
                }
            });
        }

        /// <summary>
        /// あとのページへコピー
        /// </summary>
        private void CopyToRestPage(object args)
        {
            // Copying to later pages is possible only when the parent content is a
            // LayoutViewModel. For any other parent this does nothing and shows no prompt.
            var targets = ParentContent as LayoutViewModel;
            // The as cast yields null both for a parent of another type and for a null
            // ParentContent, so both cases leave here.
            if (targets == null)
            {
                return;
            }

            // Resolved only after the parent check passes, so a non-layout parent never touches
            // the container.
            var idialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            // The copy overwrites later pages, so it runs only after an explicit Yes. No, or
            // closing the box, cancels without changes.
            var result = idialog.Show(GetMainWindow(), Resources.Message004_M025, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            // The copy itself is done by the LayoutViewModel; this popup only gates it behind the
            // parent type and the Yes answer.
            targets.CopyToRestPage();
        }
        #region プロパティ変更通知
        #region Founder

        /// <summary>
        /// The event args are cached once per type and shared by every instance, which avoids
        /// allocating on each notification. The same pattern is used for every property below.
        /// </summary>
        private static readonly PropertyChangedEventArgs _founderChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Founder);
        /// <summary>
        /// FormEditViewModelのプロパティ
        /// </summary>
        public FormEditViewModel Founder
        {
            get { return _founder; }
            // Only Founder is stored; this setter does not pass the value on to ParentContent or
            // to the selection.
            set
            {
                // Assigning the same instance again raises no notification.
                if (_founder != value)
                {
                    _founder = value;
                    NotifyPropertyChanged(_founderChangeArgs);
                }
            }
        }
        #endregion
        #region ParentContent

        private static readonly PropertyChangedEventArgs _parentContentChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ParentContent);
        /// <summary>
        /// MainContentViewModelのプロパティ
        /// </summary>
        public MainContentViewModel ParentContent
        {
            // CopyToRestPage reads this to find the layout to copy. Only a LayoutViewModel value
            // lets that command do any work.
            get { return _parentContent; }
            set
            {
                // Any different instance counts as a change, including null replacing a parent,
                // and is announced.
                if (_parentContent != value)
                {
                    _parentContent = value;
                    NotifyPropertyChanged(_parentContentChangeArgs);
                }
            }
        }
        #endregion
        #region IsLayoutPropertyOpened

        private static readonly PropertyChangedEventArgs _isLayoutPropertyOpenedChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsLayoutPropertyOpened);
        /// <summary>
        /// レイアウトプロパティポップアップの表示状態
        /// </summary>
        public bool IsLayoutPropertyOpened
        {
            get { return _isLayoutPropertyOpened; }
            set
            {
                // Returns early when unchanged. OnLoadedWindow sets true and OnCloseWindow sets
                // false, so a loaded event and a close each toggle the flag at most once.
                if (this._isLayoutPropertyOpened == value)
                {
                    return;
                }
                this._isLayoutPropertyOpened = value;
                NotifyPropertyChanged(_isLayoutPropertyOpenedChangeArgs);
            }
        }
        #endregion
        #region IsLoading

        private static readonly PropertyChangedEventArgs _isLoadingChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsLoading);
        /// <summary>
        /// 読込中かどうか
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                // A plain flag with no hook: listeners learn of it only through the notification,
                // and an unchanged value raises nothing.
                if (this._isLoading == value)
                {
                    return;
                }
                this._isLoading = value;
                NotifyPropertyChanged(_isLoadingChangeArgs);
            }
        }
        #endregion
        #region SelectedControls

        private static readonly PropertyChangedEventArgs _selectedControlsChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.SelectedControls);
        /// <summary>
        /// SelectedControlsのプロパティ
        /// </summary>
        public IEnumerable<ISelectable> SelectedControls
        {
            // SelectImage and RestoreImageSize enumerate this with OfType<IImage>, so those
            // commands affect only selected items that implement IImage.
            get { return _selectedControls; }
            set
            {
                // A null assignment is ignored, so the previous selection stays in place. The
                // non-null rule means SelectedControls is null only before the first assignment.
                if (_selectedControls != value && value != null)
                {
                    // The reference is stored as given. != on the interface type compares
                    // references, so a new collection with the same items counts as a change,
                    // while adding to the same collection instance raises nothing here.
                    _selectedControls = value;
                    // OnSelectedControlsChanged runs before the notification, so the dependent
                    // fields it sets are already updated when listeners react to SelectedControls.
                    OnSelectedControlsChanged();
                    NotifyPropertyChanged(_selectedControlsChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseData

        private static readonly PropertyChangedEventArgs _isUseDataChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseData);
        /// <summary>
        /// IsUseDataのプロパティ
        /// </summary>
        public bool IsUseData
        {
            get { return _isUseData; }
            set
            {
                // bool compares by value. Example: false to true notifies, and true to true does
                // nothing; there is no hook, so only bindings react.
                if (_isUseData != value)
                {
                    _isUseData = value;
                    NotifyPropertyChanged(_isUseDataChangeArgs);
                }
            }
        }
        #endregion
        #region IsEditData

        private static readonly PropertyChangedEventArgs _isEditDataChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsEditData);
        /// <summary>
        /// IsEditDataのプロパティ
        /// </summary>
        public bool IsEditData
        {
            get { return _isEditData; }
            set
            {
                if (_isEditData != value)
                {
                    // Plain flag with no hook, stored and announced on its own like IsUseData.
                    _isEditData = value;
                    NotifyPropertyChanged(_isEditDataChangeArgs);
                }
            }
        }
        #endregion
        #region DataText

        private static readonly PropertyChangedEventArgs _dataTextChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.DataText);
        /// <summary>
        /// DataTextのプロパティ
        /// </summary>
        public string DataText
        {
            get { return _dataText; }
            set
            {
                // string != compares contents, so an equal string built elsewhere is not a change.
                // null and the empty string are different values, so moving between them runs
                // OnDataTextChanged.
                if (_dataText != value)
                {
                    _dataText = value;
                    // The change handler runs after the field is stored and before the
                    // notification. The same order applies to every "...Changed" call below.
                    OnDataTextChanged();
                    NotifyPropertyChanged(_dataTextChangeArgs);
                }
            }
        }
        #endregion
        #region FormatExample

        private static readonly PropertyChangedEventArgs _formatExampleChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.FormatExample);
        /// <summary>
        /// FormatExampleのプロパティ
        /// </summary>
        public string FormatExample
        {
            get { return _formatExample; }
            set
            {
                // Unlike DataText and the prefix and suffix setters, FormatExample has no hook, so
                // changing the example text runs none of their handlers.
                if (_formatExample != value)
                {
                    _formatExample = value;
                    NotifyPropertyChanged(_formatExampleChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseStringFormat

        private static readonly PropertyChangedEventArgs _isUseStringFormatChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseStringFormat);
        /// <summary>
        /// IsUseStringFormatのプロパティ
        /// </summary>
        public bool IsUseStringFormat
        {
            get { return _isUseStringFormat; }
            set
            {
                // Flag only, with no hook; the prefix and suffix values keep their contents when
                // it changes.
                if (_isUseStringFormat != value)
                {
                    _isUseStringFormat = value;
                    NotifyPropertyChanged(_isUseStringFormatChangeArgs);
                }
            }
        }
        #endregion
        #region StringPrefix

        private static readonly PropertyChangedEventArgs _stringPrefixChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.StringPrefix);
        /// <summary>
        /// StringPrefixのプロパティ
        /// </summary>
        public string StringPrefix
        {
            get { return _stringPrefix; }
            set
            {
                if (_stringPrefix != value)
                {
                    _stringPrefix = value;
                    // OnStringPrefixChanged runs with StringPrefix already holding the new text.
                    OnStringPrefixChanged();
                    NotifyPropertyChanged(_stringPrefixChangeArgs);
                }
            }
        }
        #endregion
        #region StringSuffix

        private static readonly PropertyChangedEventArgs _stringSuffixChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.StringSuffix);
        /// <summary>
        /// StringSuffixのプロパティ
        /// </summary>
        public string StringSuffix
        {
            get { return _stringSuffix; }
            set
            {
                // Mirrors StringPrefix. The two have separate hooks, so changing one never runs
                // the other's handler.
                if (_stringSuffix != value)
                {
                    _stringSuffix = value;
                    OnStringSuffixChanged();
                    NotifyPropertyChanged(_stringSuffixChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseNumFormat

        private static readonly PropertyChangedEventArgs _isUseNumFormatChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseNumFormat);
        /// <summary>
        /// IsUseNumFormatのプロパティ
        /// </summary>
        public bool IsUseNumFormat
        {
            get { return _isUseNumFormat; }
            set
            {
                if (_isUseNumFormat != value)
                {
                    _isUseNumFormat = value;
                    NotifyPropertyChanged(_isUseNumFormatChangeArgs);
                }
            }
        }
        #endregion
        #region IsDisplayComma

        private static readonly PropertyChangedEventArgs _isDisplayCommaChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsDisplayComma);
        /// <summary>
        /// IsDisplayCommaのプロパティ
        /// </summary>
        public bool? IsDisplayComma
        {
            get { return _isDisplayComma; }
            set
            {
                // bool? uses lifted comparison, so null is a separate value. Going from true or
                // false to null counts as a change, while null to null does not.
                if (_isDisplayComma != value)
                {
                    _isDisplayComma = value;
                    // The hook runs for every move between true, false and null, so
                    // OnIsDisplayCommaChanged can be entered with IsDisplayComma null.
                    OnIsDisplayCommaChanged();
                    NotifyPropertyChanged(_isDisplayCommaChangeArgs);
                }
            }
        }
        #endregion
        #region NumberPrefix

        private static readonly PropertyChangedEventArgs _numberPrefixChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberPrefix);
        /// <summary>
        /// NumberPrefixのプロパティ
        /// </summary>
        public NumberPrefix? NumberPrefix
        {
            get { return _numberPrefix; }
            set
            {
                // The nullable enum compares by underlying value and null differs from every
                // member, so clearing the choice runs OnNumberPrefixChanged.
                if (_numberPrefix != value)
                {
                    _numberPrefix = value;
                    OnNumberPrefixChanged();
                    NotifyPropertyChanged(_numberPrefixChangeArgs);
                }
            }
        }
        #endregion
        #region NumberSuffix

        private static readonly PropertyChangedEventArgs _numberSuffixChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberSuffix);
        /// <summary>
        /// NumberSuffixのプロパティ
        /// </summary>
        public NumberSuffix? NumberSuffix
        {
            get { return _numberSuffix; }
            set
            {
                // Same lifted comparison as NumberPrefix: setting it back to its current member
                // raises nothing.
                if (_numberSuffix != value)
                {
                    _numberSuffix = value;
                    OnNumberSuffixChanged();
                    NotifyPropertyChanged(_numberSuffixChangeArgs);
                }
            }
        }
        #endregion
        #region NumberNegate

        private static readonly PropertyChangedEventArgs _numberNegateChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberNegate);
        /// <summary>
        /// NumberNegateのプロパティ
        /// </summary>
        public NegateFormat? NumberNegate
        {
            get { return _numberNegate; }
            set
            {
                // NegateFormat? keeps null as a state of its own, so OnNumberNegateChanged sees
                // either a member or null.
                if (_numberNegate != value)
                {
                    _numberNegate = value;
                    OnNumberNegateChanged();
                    NotifyPropertyChanged(_numberNegateChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseDateFormat

        private static readonly PropertyChangedEventArgs _isUseDateFormatChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseDateFormat);
        /// <summary>
        /// IsUseDateFormatのプロパティ
        /// </summary>
        public bool IsUseDateFormat
        {
            get { return _isUseDateFormat; }
            set
            {
                if (_isUseDateFormat != value)
                {
                    _isUseDateFormat = value;
                    NotifyPropertyChanged(_isUseDateFormatChangeArgs);
                }
            }
        }
        #endregion

        #region DateFormatStrings
        private readonly ObservableCollection<string> _dateFormatStrings = new ObservableCollection<string>();
        /// <summary>
        /// DateFormatStringsのプロパティ
        /// </summary>
        public ObservableCollection<string> DateFormatStrings
        {
            // Exposes the readonly collection itself. Callers can add or remove entries but cannot
            // replace the list, so it needs no property-change notification.
            get { return _dateFormatStrings; }
        }
        #endregion
        #region DateFormatString

        private static readonly PropertyChangedEventArgs _dateFormatStringChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.DateFormatString);
        /// <summary>
        /// DateFormatStringのプロパティ
        /// </summary>
        public string DateFormatString
        {
            get { return _dateFormatString; }
            set
            {
                // String == is an ordinal comparison, so a format that differs only in letter case
                // counts as new and runs OnDateFormatStringChanged.
                if (_dateFormatString != value)
                {
                    _dateFormatString = value;
                    OnDateFormatStringChanged();
                    NotifyPropertyChanged(_dateFormatStringChangeArgs);
                }
            }
        }
        #endregion
        #region IsUsePageFormat

        private static readonly PropertyChangedEventArgs _isUsePageFormatChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUsePageFormat);
        /// <summary>
        /// IsUsePageFormatのプロパティ
        /// </summary>
        public bool IsUsePageFormat
        {
            get { return _isUsePageFormat; }
            set
            {
                if (_isUsePageFormat != value)
                {
                    _isUsePageFormat = value;
                    NotifyPropertyChanged(_isUsePageFormatChangeArgs);
                }
            }
        }
        #endregion

        #region NumberOfPagesFormats
        private readonly ObservableCollection<NumberOfPagesFormat> _numberOfPagesFormats = new ObservableCollection<NumberOfPagesFormat>();
        /// <summary>
        /// NumberOfPagesFormatsのプロパティ
        /// </summary>
        public ObservableCollection<NumberOfPagesFormat> NumberOfPagesFormats
        {
            // Get-only like DateFormatStrings; the chosen entry is held in NumberOfPagesFormat,
            // which is nullable.
            get { return _numberOfPagesFormats; }
        }
        #endregion
        #region NumberOfPagesFormat

        private static readonly PropertyChangedEventArgs _numberOfPagesFormatChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.NumberOfPagesFormat);
        /// <summary>
        /// NumberOfPagesFormatのプロパティ
        /// </summary>
        public NumberOfPagesFormat? NumberOfPagesFormat
        {
            get { return _numberOfPagesFormat; }
            set
            {
                // null is a state of its own, so clearing the choice runs
                // OnNumberOfPagesFormatChanged before the notification.
                if (_numberOfPagesFormat != value)
                {
                    _numberOfPagesFormat = value;
                    OnNumberOfPagesFormatChanged();
                    NotifyPropertyChanged(_numberOfPagesFormatChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseHideIfGensenEmpty

        private static readonly PropertyChangedEventArgs _isUseHideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseHideIfGensenEmpty);
        /// <summary>
        /// IsUseHideIfGensenEmptyのプロパティ
        /// </summary>
        public bool IsUseHideIfGensenEmpty
        {
            get { return _isUseHideIfGensenEmpty; }
            set
            {
                // Flag with no hook; HideIfGensenEmpty keeps its value when this changes.
                if (_isUseHideIfGensenEmpty != value)
                {
                    _isUseHideIfGensenEmpty = value;
                    NotifyPropertyChanged(_isUseHideIfGensenEmptyChangeArgs);
                }
            }
        }
        #endregion
        #region HideIfGensenEmpty

        private static readonly PropertyChangedEventArgs _hideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.HideIfGensenEmpty);
        /// <summary>
        /// HideIfGensenEmptyのプロパティ
        /// </summary>
        public bool? HideIfGensenEmpty
        {
            get { return _hideIfGensenEmpty; }
            set
            {
                // Three states, true, false and null; each move among them calls
                // OnHideIfGensenEmptyChanged once.
                if (_hideIfGensenEmpty != value)
                {
                    _hideIfGensenEmpty = value;
                    OnHideIfGensenEmptyChanged();
                    NotifyPropertyChanged(_hideIfGensenEmptyChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseTable

        private static readonly PropertyChangedEventArgs _isUseTableChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTable);
        /// <summary>
        /// IsUseTableのプロパティ
        /// </summary>
        public bool IsUseTable
        {
            // The four table flags here have no hooks. Each is announced only by its own args, so
            // enabling one never refreshes the others.
            get { return _isUseTable; }
            set
            {
                if (_isUseTable != value)
                {
                    _isUseTable = value;
                    NotifyPropertyChanged(_isUseTableChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseTableColumn

        private static readonly PropertyChangedEventArgs _isUseTableColumnChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableColumn);
        /// <summary>
        /// IsUseTableColumnのプロパティ
        /// </summary>
        public bool IsUseTableColumn
        {
            get { return _isUseTableColumn; }
            set
            {
                if (_isUseTableColumn != value)
                {
                    _isUseTableColumn = value;
                    NotifyPropertyChanged(_isUseTableColumnChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseTableRow

        private static readonly PropertyChangedEventArgs _isUseTableRowChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableRow);
        /// <summary>
        /// IsUseTableRowのプロパティ
        /// </summary>
        public bool IsUseTableRow
        {
            get { return _isUseTableRow; }
            set
            {
                if (_isUseTableRow != value)
                {
                    _isUseTableRow = value;
                    NotifyPropertyChanged(_isUseTableRowChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseTableFooter

        private static readonly PropertyChangedEventArgs _isUseTableFooterChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableFooter);
        /// <summary>
        /// IsUseTableFooterのプロパティ
        /// </summary>
        public bool IsUseTableFooter
        {
            get { return _isUseTableFooter; }
            set
            {
                if (_isUseTableFooter != value)
                {
                    _isUseTableFooter = value;
                    NotifyPropertyChanged(_isUseTableFooterChangeArgs);
                }
            }
        }
        #endregion
        #region TableColumnCount

        private static readonly PropertyChangedEventArgs _tableColumnCountChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableColumnCount);
        /// <summary>
        /// ColumnCountのプロパティ
        /// </summary>
        public int? TableColumnCount
        {
            get { return _tableColumnCount; }
            set
            {
                // The Changing handler runs before the field is written and gets the old and new
                // values. Inside it, TableColumnCount still returns the old value.
                if (_tableColumnCount != value)
                {
                    // The old and new values can each be null.
                    OnTableColumnCountChanging(_tableColumnCount, value);
                    // The field is written only after the hook returns. If the hook throws, the
                    // old count stays and no notification is raised.
                    _tableColumnCount = value;
                    NotifyPropertyChanged(_tableColumnCountChangeArgs);
                }
            }
        }
        #endregion
        #region ItemRowCount

        private static readonly PropertyChangedEventArgs _tableItemRowCountChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemRowCount);
        /// <summary>
        /// ItemRowCountのプロパティ
        /// </summary>
        public int? TableItemRowCount
        {
            get { return _tableItemRowCount; }
            set
            {
                if (_tableItemRowCount != value)
                {
                    // The old value is passed first and is still in the field while the handler
                    // runs, so the handler can compare the row counts.
                    OnTableItemRowCountChanging(_tableItemRowCount, value);
                    // Example: going from 3 to 5 calls the hook with (3, 5) while
                    // TableItemRowCount still returns 3; afterwards it returns 5 and the
                    // notification fires.
                    _tableItemRowCount = value;
                    NotifyPropertyChanged(_tableItemRowCountChangeArgs);
                }
            }
        }
        #endregion
        #region ItemFooterRowCount

        private static readonly PropertyChangedEventArgs _tableItemFooterRowCountChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemFooterRowCount);
        /// <summary>
        /// ItemFooterRowCountのプロパティ
        /// </summary>
        public int? TableItemFooterRowCount
        {
            get { return _tableItemFooterRowCount; }
            set
            {
                if (_tableItemFooterRowCount != value)
                {
                    // Like the other Changing hooks, this runs while the field still holds the old
                    // footer row count.
                    OnTableItemFooterRowCountChanging(_tableItemFooterRowCount, value);
                    // Example: clearing from 2 to null calls the hook with (2, null); null to null
                    // is no change and skips it.
                    _tableItemFooterRowCount = value;
                    NotifyPropertyChanged(_tableItemFooterRowCountChangeArgs);
                }
            }
        }
        #endregion
        #region IsShowTableFooter

        private static readonly PropertyChangedEventArgs _isShowTableFooterChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsShowTableFooter);
        /// <summary>
        /// IsShowTableFooterのプロパティ
        /// </summary>
        public bool? IsShowTableFooter
        {
            get { return _isShowTableFooter; }
            set
            {
                if (_isShowTableFooter != value)
                {
                    // Unlike the count setters, this writes first and then calls
                    // OnIsShowTableFooterChanged, so the hook reads the new value.
                    _isShowTableFooter = value;
                    OnIsShowTableFooterChanged();
                    NotifyPropertyChanged(_isShowTableFooterChangeArgs);
                }
            }
        }
        #endregion
        #region TableFooterColumnCount

        private static readonly PropertyChangedEventArgs _tableFooterColumnCountChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableFooterColumnCount);
        /// <summary>
        /// TableFooterColumnCountのプロパティ
        /// </summary>
        public int? TableFooterColumnCount
        {
            get { return _tableFooterColumnCount; }
            set
            {
                if (_tableFooterColumnCount != value)
                {
                    // The handler gets the old and new footer column counts before the field
                    // changes, and either one may be null.
                    OnTableFooterColumnCountChanging(_tableFooterColumnCount, value);
                    // Written after the hook, as with TableColumnCount; the notification is always
                    // the last step.
                    _tableFooterColumnCount = value;
                    NotifyPropertyChanged(_tableFooterColumnCountChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseColumn

        private static readonly PropertyChangedEventArgs _isUseColumnChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseColumn);
        /// <summary>
        /// IsUseColumnのプロパティ
        /// </summary>
        public bool IsUseColumn
        {
            get { return _isUseColumn; }
            set
            {
                if (_isUseColumn != value)
                {
                    _isUseColumn = value;
                    NotifyPropertyChanged(_isUseColumnChangeArgs);
                }
            }
        }
        #endregion
        #region ColumnWidth

        private static readonly PropertyChangedEventArgs _columnWidthChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ColumnWidth);
        /// <summary>
        /// ColumnWidthのプロパティ
        /// </summary>
        public double? ColumnWidth
        {
            get { return _columnWidth; }
            set
            {
                if (_columnWidth != value)
                {
                    // double? compares by value, so setting the same width again does not call the
                    // Changing hook.
                    OnColumnWidthChanging(_columnWidth, value);
                    // Example: NaN never equals itself, so assigning double.NaN again still counts
                    // as a change and calls the hook each time.
                    _columnWidth = value;
                    NotifyPropertyChanged(_columnWidthChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseColumnHideIfGensenEmpty

        private static readonly PropertyChangedEventArgs _isUseColumnHideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseColumnHideIfGensenEmpty);
        /// <summary>
        /// IsUseColumnHideIfGensenEmptyのプロパティ
        /// </summary>
        public bool IsUseColumnHideIfGensenEmpty
        {
            get { return _isUseColumnHideIfGensenEmpty; }
            set
            {
                if (_isUseColumnHideIfGensenEmpty != value)
                {
                    _isUseColumnHideIfGensenEmpty = value;
                    NotifyPropertyChanged(_isUseColumnHideIfGensenEmptyChangeArgs);
                }
            }
        }
        #endregion
        #region ColumnHideIfGensenEmpty

        private static readonly PropertyChangedEventArgs _columnHideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.ColumnHideIfGensenEmpty);
        /// <summary>
        /// ColumnHideIfGensenEmptyのプロパティ
        /// </summary>
        public bool? ColumnHideIfGensenEmpty
        {
            get { return _columnHideIfGensenEmpty; }
            set
            {
                if (_columnHideIfGensenEmpty != value)
                {
                    // This column-level value has its own field, hook and args, apart from
                    // HideIfGensenEmpty, so setting one leaves the other untouched.
                    _columnHideIfGensenEmpty = value;
                    OnColumnHideIfGensenEmptyChanged();
                    NotifyPropertyChanged(_columnHideIfGensenEmptyChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseTableRowPanel

        private static readonly PropertyChangedEventArgs _isUseTableRowPanelChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseTableRowPanel);
        /// <summary>
        /// IsUseTableRowPanelのプロパティ
        /// </summary>
        public bool IsUseTableRowPanel
        {
            get { return _isUseTableRowPanel; }
            set
            {
                if (_isUseTableRowPanel != value)
                {
                    // Flag with no hook, announced only by its own args.
                    _isUseTableRowPanel = value;
                    NotifyPropertyChanged(_isUseTableRowPanelChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseRow

        private static readonly PropertyChangedEventArgs _isUseRowChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseRow);
        /// <summary>
        /// IsUseRowのプロパティ
        /// </summary>
        public bool IsUseRow
        {
            get { return _isUseRow; }
            set
            {
                if (_isUseRow != value)
                {
                    _isUseRow = value;
                    NotifyPropertyChanged(_isUseRowChangeArgs);
                }
            }
        }
        #endregion
        #region TableRowSectionCount

        private static readonly PropertyChangedEventArgs _tableRowSectionCountChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableRowSectionCount);
        /// <summary>
        /// RowSectionCountのプロパティ
        /// </summary>
        public int? TableRowSectionCount
        {
            get { return _tableRowSectionCount; }
            set
            {
                if (_tableRowSectionCount != value)
                {
                    // Unlike the Changing hooks nearby, this writes the field first.
                    // OnTableRowSectionCountChanged therefore already reads the new value.
                    _tableRowSectionCount = value;
                    OnTableRowSectionCountChanged();
                    NotifyPropertyChanged(_tableRowSectionCountChangeArgs);
                }
            }
        }
        #endregion
        #region TableRowHeight

        private static readonly PropertyChangedEventArgs _tableRowHeightChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableRowHeight);
        /// <summary>
        /// RowHeightのプロパティ
        /// </summary>
        public double? TableRowHeight
        {
            get { return _tableRowHeight; }
            set
            {
                if (_tableRowHeight != value)
                {
                    // The Changing hook sees the previous height in the field and the new one as a
                    // parameter, and either one may be null.
                    OnTableRowHeightChanging(_tableRowHeight, value);
                    // Same NaN rule as ColumnWidth: a NaN height always counts as changed and
                    // reaches OnTableRowHeightChanging again.
                    _tableRowHeight = value;
                    NotifyPropertyChanged(_tableRowHeightChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseItemRowFooter

        private static readonly PropertyChangedEventArgs _isUseItemRowFooterChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseItemRowFooter);
        /// <summary>
        /// IsUseItemRowFooterのプロパティ
        /// </summary>
        public bool IsUseItemRowFooter
        {
            get { return _isUseItemRowFooter; }
            set
            {
                if (_isUseItemRowFooter != value)
                {
                    _isUseItemRowFooter = value;
                    NotifyPropertyChanged(_isUseItemRowFooterChangeArgs);
                }
            }
        }
        #endregion

        #region TableItemFooterTypes
        private readonly ObservableCollection<ItemFooterType> _tableItemFooterTypes = new ObservableCollection<ItemFooterType>();
        /// <summary>
        /// TableItemFooterTypesのプロパティ
        /// </summary>
        public ObservableCollection<ItemFooterType> TableItemFooterTypes
        {
            // Readonly list of ItemFooterType choices; the selection is TableItemFooterType, which
            // is nullable.
            get { return _tableItemFooterTypes; }
        }
        #endregion
        #region TableItemFooterType

        private static readonly PropertyChangedEventArgs _tableItemFooterTypeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemFooterType);
        /// <summary>
        /// ItemFooterTypeのプロパティ
        /// </summary>
        public ItemFooterType? TableItemFooterType
        {
            get { return _tableItemFooterType; }
            set
            {
                if (_tableItemFooterType != value)
                {
                    // OnTableItemFooterTypeChanged runs after the write, so it sees the new member
                    // or null.
                    _tableItemFooterType = value;
                    OnTableItemFooterTypeChanged();
                    NotifyPropertyChanged(_tableItemFooterTypeChangeArgs);
                }
            }
        }
        #endregion
        #region TableItemFooterText

        private static readonly PropertyChangedEventArgs _tableItemFooterTextChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TableItemFooterText);
        /// <summary>
        /// ItemFooterTextのプロパティ
        /// </summary>
        public string TableItemFooterText
        {
            get { return _tableItemFooterText; }
            set
            {
                // Strings compare by contents. The footer type and this text have separate hooks,
                // so changing the type alone does not run OnTableItemFooterTextChanged.
                if (_tableItemFooterText != value)
                {
                    _tableItemFooterText = value;
                    OnTableItemFooterTextChanged();
                    NotifyPropertyChanged(_tableItemFooterTextChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseSeal

        private static readonly PropertyChangedEventArgs _isUseSealChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseSeal);
        /// <summary>
        /// IsUseSealのプロパティ
        /// </summary>
        public bool IsUseSeal
        {
            get { return _isUseSeal; }
            set
            {
                if (_isUseSeal != value)
                {
                    _isUseSeal = value;
                    NotifyPropertyChanged(_isUseSealChangeArgs);
                }
            }
        }
        #endregion

        #region SealCounts
        private readonly ObservableCollection<int> _sealCounts = new ObservableCollection<int>();
        /// <summary>
        /// SealCountsのプロパティ
        /// </summary>
        public ObservableCollection<int> SealCounts
        {
            // Get-only readonly list of seal count choices; the chosen count is SealCount.
            get { return _sealCounts; }
        }
        #endregion
        #region SealCount

        private static readonly PropertyChangedEventArgs _sealCountChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.SealCount);
        /// <summary>
        /// SealCountのプロパティ
        /// </summary>
        public int? SealCount
        {
            get { return _sealCount; }
            set
            {
                // Nullable int compared by value; OnSealCountChanged runs once per distinct value,
                // with null counted as distinct.
                if (_sealCount != value)
                {
                    _sealCount = value;
                    OnSealCountChanged();
                    NotifyPropertyChanged(_sealCountChangeArgs);
                }
            }
        }
        #endregion
        #region StringOrientation

        private static readonly PropertyChangedEventArgs _stringOrientationChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.StringOrientation);
        /// <summary>
        /// StringOrientationのプロパティ
        /// </summary>
        public StringOrientation? StringOrientation
        {
            get { return _stringOrientation; }
            set
            {
                // Nullable enum with its hook after the write; null is a separate state and moving
                // to it runs OnStringOrientationChanged.
                if (_stringOrientation != value)
                {
                    _stringOrientation = value;
                    OnStringOrientationChanged();
                    NotifyPropertyChanged(_stringOrientationChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseBackground

        private static readonly PropertyChangedEventArgs _isUseBackgroundChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBackground);
        /// <summary>
        /// IsUseBackgroundのプロパティ
        /// </summary>
        public bool IsUseBackground
        {
            get { return _isUseBackground; }
            set
            {
                if (_isUseBackground != value)
                {
                    _isUseBackground = value;
                    NotifyPropertyChanged(_isUseBackgroundChangeArgs);
                }
            }
        }
        #endregion
        #region Background

        private static readonly PropertyChangedEventArgs _backgroundChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.Background);
        /// <summary>
        /// Backgroundのプロパティ
        /// </summary>
        public Brush Background
        {
            get { return _background; }
            set
            {
                // Brushes are compared by reference. A new brush of the same color still counts as
                // a change and runs OnBackgroundChanged.
                if (_background != value)
                {
                    _background = value;
                    // OnBackgroundChanged sees the new brush, which may be null, since null
                    // replacing a brush also counts as a change.
                    OnBackgroundChanged();
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseBackgroundTheme

        private static readonly PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBackgroundTheme);
        /// <summary>
        /// IsUseBackgroundThemeのプロパティ
        /// </summary>
        public bool? IsUseBackgroundTheme
        {
            get { return _isUseBackgroundTheme; }
            set
            {
                // This setter has no equality check. Every assignment, even of the same value,
                // runs OnIsUseBackgroundThemeChanged and raises the notification.
                _isUseBackgroundTheme = value;
                // The hook therefore also runs for repeated identical values, such as two
                // assignments of null in a row.
                OnIsUseBackgroundThemeChanged();
                NotifyPropertyChanged(_isUseBackgroundThemeChangeArgs);
            }
        }
        #endregion
        #region IsUseBackgroundStripe

        private static readonly PropertyChangedEventArgs _isUseBackgroundStripeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBackgroundStripe);
        /// <summary>
        /// 背景色の塗分けが使用可能かどうか
        /// </summary>
        public bool IsUseBackgroundStripe
        {
            get { return _isUseBackgroundStripe; }
            set
            {
                if (_isUseBackgroundStripe != value)
                {
                    _isUseBackgroundStripe = value;
                    // Flag with no hook; IsBackgroundStripe and BackgroundStripe keep their values
                    // when this changes.
                    NotifyPropertyChanged(_isUseBackgroundStripeChangeArgs);
                }
            }
        }
        #endregion
        #region IsBackgroundStripe

        private static readonly PropertyChangedEventArgs _isBackgroundStripeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsBackgroundStripe);
        /// <summary>
        /// 背景色の塗分けが有効か
        /// </summary>
        public bool? IsBackgroundStripe
        {
            get { return _isBackgroundStripe; }
            set
            {
                // null, true and false are three distinct states here, and only a move between
                // them runs OnIsBackgroundStripeChanged.
                if (_isBackgroundStripe != value)
                {
                    _isBackgroundStripe = value;
                    OnIsBackgroundStripeChanged();
                    NotifyPropertyChanged(_isBackgroundStripeChangeArgs);
                }
            }
        }
        #endregion
        #region BackgroundStripe

        private static readonly PropertyChangedEventArgs _backgroundStripeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.BackgroundStripe);
        /// <summary>
        /// 塗り分け裏のBackground
        /// </summary>
        public Brush BackgroundStripe
        {
            get { return _backgroundStripe; }
            set
            {
                // Reference comparison applies: a different brush instance with the same color
                // still runs OnBackgroundStripeChanged.
                if (_backgroundStripe != value)
                {
                    _backgroundStripe = value;
                    OnBackgroundStripeChanged();
                    NotifyPropertyChanged(_backgroundStripeChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseLine

        private static readonly PropertyChangedEventArgs _isUseLineChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLine);
        /// <summary>
        /// IsUseLineのプロパティ
        /// </summary>
        public bool IsUseLine
        {
            get { return _isUseLine; }
            set
            {
                if (_isUseLine != value)
                {
                    _isUseLine = value;
                    // Flag with no hook; LineBrush, LineType and IsUseLineTheme keep their values
                    // when this changes.
                    NotifyPropertyChanged(_isUseLineChangeArgs);
                }
            }
        }
        #endregion
        #region LineBrush

        private static readonly PropertyChangedEventArgs _lineBrushChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LineBrush);
        /// <summary>
        /// LineBrushのプロパティ
        /// </summary>
        public Brush LineBrush
        {
            get { return _lineBrush; }
            set
            {
                // Reference comparison applies: assigning a fresh brush instance always counts as
                // a change.
                if (_lineBrush != value)
                {
                    _lineBrush = value;
                    // OnLineBrushChanged runs with LineBrush already holding the new instance,
                    // which may be null.
                    OnLineBrushChanged();
                    NotifyPropertyChanged(_lineBrushChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseLineTheme

        private static readonly PropertyChangedEventArgs _isUseLineThemeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseLineTheme);
        /// <summary>
        /// IsUseLineThemeのプロパティ
        /// </summary>
        public bool? IsUseLineTheme
        {
            get { return _isUseLineTheme; }
            set
            {
                // The lifted comparison treats null as its own value, so a move to or from null
                // runs OnIsUseLineThemeChanged.
                if (_isUseLineTheme != value)
                {
                    _isUseLineTheme = value;
                    OnIsUseLineThemeChanged();
                    NotifyPropertyChanged(_isUseLineThemeChangeArgs);
                }
            }
        }
        #endregion

        #region LineTypes
        private readonly ObservableCollection<LineType> _lineTypes = new ObservableCollection<LineType>();
        /// <summary>
        /// LineTypesのプロパティ
        /// </summary>
        public ObservableCollection<LineType> LineTypes
        {
            // Readonly choices of LineType; the same LineType enum also types LeftLineType.
            get { return _lineTypes; }
        }
        #endregion
        #region LineType

        private static readonly PropertyChangedEventArgs _lineTypeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LineType);
        /// <summary>
        /// LineTypeのプロパティ
        /// </summary>
        public LineType? LineType
        {
            get { return _lineType; }
            set
            {
                if (_lineType != value)
                {
                    // OnLineTypeChanged sees the stored value. LeftLineType shares the type but
                    // has no hook, and this setter does not touch it.
                    _lineType = value;
                    OnLineTypeChanged();
                    NotifyPropertyChanged(_lineTypeChangeArgs);
                }
            }
        }
        #endregion
        #region IsUseBoxBorder

        private static readonly PropertyChangedEventArgs _isUseBoxBorderChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsUseBoxBorder);
        /// <summary>
        /// IsUseBoxBorderのプロパティ
        /// </summary>
        public bool IsUseBoxBorder
        {
            get { return _isUseBoxBorder; }
            set
            {
                if (_isUseBoxBorder != value)
                {
                    _isUseBoxBorder = value;
                    // Flag with no hook; the per-edge IsSet flags below are separate properties
                    // and do not follow it.
                    NotifyPropertyChanged(_isUseBoxBorderChangeArgs);
                }
            }
        }
        #endregion
        #region IsSetLeftLine

        private static readonly PropertyChangedEventArgs _isSetLeftLineChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetLeftLine);
        /// <summary>
        /// IsSetLeftLineのプロパティ
        /// </summary>
        public bool IsSetLeftLine
        {
            get { return _isSetLeftLine; }
            set
            {
                if (_isSetLeftLine != value)
                {
                    // Only this flag has a change handler. LeftLineBrush and LeftLineType just
                    // store the value and notify.
                    _isSetLeftLine = value;
                    OnIsSetLeftLineChanged();
                    NotifyPropertyChanged(_isSetLeftLineChangeArgs);
                }
            }
        }
        #endregion
        #region LeftLineBrush

        private static readonly PropertyChangedEventArgs _leftLineBrushChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LeftLineBrush);
        /// <summary>
        /// LeftLineBrushのプロパティ
        /// </summary>
        public Brush LeftLineBrush
        {
            get { return _leftLineBrush; }
            set
            {
                // There is no change handler here. Listeners learn of the new brush only through
                // the notification.
                if (_leftLineBrush != value)
                {
                    _leftLineBrush = value;
                    NotifyPropertyChanged(_leftLineBrushChangeArgs);
                }
            }
        }
        #endregion
        #region LeftLineType

        private static readonly PropertyChangedEventArgs _leftLineTypeChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.LeftLineType);
        /// <summary>
        /// LeftLineTypeのプロパティ
        /// </summary>
        public LineType? LeftLineType
        {
            get { return _leftLineType; }
            set
            {
                // No hook, as with LeftLineBrush; only the cached args announce the new line type.
                if (_leftLineType != value)
                {
                    _leftLineType = value;
                    NotifyPropertyChanged(_leftLineTypeChangeArgs);
                }
            }
        }
        #endregion
        #region IsSetTopLine

        private static readonly PropertyChangedEventArgs _isSetTopLineChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.IsSetTopLine);
        /// <summary>
        /// IsSetTopLineのプロパティ
        /// </summary>
        public bool IsSetTopLine
        {
            get { return _isSetTopLine; }
            set
            {
                if (_isSetTopLine != value)
                {
                    // Only this flag has a change handler. TopLineBrush just stores the value and
                    // notifies.
                    _isSetTopLine = value;
                    OnIsSetTopLineChanged();
                    NotifyPropertyChanged(_isSetTopLineChangeArgs);
                }
            }
        }
        #endregion
        #region TopLineBrush

        private static readonly PropertyChangedEventArgs _topLineBrushChangeArgs = ObservableHelper.CreateArgs<LayoutPropertyPopupViewModel>(x => x.TopLineBrush);
        /// <summary>
        /// TopLineBrushのプロパティ
        /// </summary>
        public Brush TopLineBrush
        {
            get { return _topLineBrush; }
            set
            {
                // Reference comparison with no hook. The top edge's line type is announced through
                // _topLineTypeChangeArgs, declared among the shared args rather than next to this
                // setter.
                if (_topLineBrush != value)
                {
                    _topLineBrush = value;
                    NotifyPropertyChanged(_topLineBrushChangeArgs);
                }
            }
        }
        #endregion

        #endregion
    }
}
