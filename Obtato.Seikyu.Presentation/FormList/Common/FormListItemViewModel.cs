/*
 * Represents one row of a form list: it wraps a FormItemViewModel for the data and adds view flags
 * for selection, focus and memo editing. Losing selection or focus turns memo editing off. The row
 * commands call the parent ContentsListViewModel to reset other rows before this row is marked
 * selected. The memo is backed up when editing starts and restored on cancel through the
 * IEditableObject methods. Parent must be set to a ContentsListViewModel before SetCommand is
 * called.
 */
using System.ComponentModel;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.Converter;
using Obtato.Seikyu.Presentation.FormList.DetailList;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Unity;

namespace Obtato.Seikyu.Presentation.FormList.Common
{
    /// <summary>
    /// 一覧1行ぶん VM
    /// </summary>
    public class FormListItemViewModel : ViewModelBaseEX, IEditableObject
    {
        private FormItemViewModel _item;
        /// <summary>
        /// Unlike the static event args below, this one is per instance; both kinds are built once
        /// so each notification reuses the same object.
        /// </summary>
        private PropertyChangedEventArgs _itemChangeArgs = ObservableHelper.CreateArgs<FormListItemViewModel>(x => x.Item);

        #region プロパティ

        /// <summary>
        /// 親ViewModel
        /// </summary>
        public ChildViewModelBase Parent
        {
            get;
            set;
        }

        /// <summary>
        /// Item
        /// </summary>
        public FormItemViewModel Item
        {
            get { return _item; }
            set
            {
                // Assigning the same instance raises no notification.
                if (_item != value)
                {
                    _item = value;
                    NotifyPropertyChanged(_itemChangeArgs);
                }
            }
        }

        #endregion

        #region 見た目動作フラグ

        /// <summary>
        /// 不正データフラグ
        /// </summary>
        private bool _isInvalid;
        private static PropertyChangedEventArgs _isInvalidChangeArgs = ObservableHelper.CreateArgs<FormListItemViewModel>(x => x.IsInvalid);

        /// <summary>
        /// 選択状態フラグ
        /// </summary>
        private bool _isSelected;
        private static PropertyChangedEventArgs _isSelectedChangeArgs = ObservableHelper.CreateArgs<FormListItemViewModel>(x => x.IsSelected);

        /// <summary>
        /// 備考編集モードフラグ
        /// </summary>
        private bool _isMemoEdit;
        private static PropertyChangedEventArgs _isMemoEditChangeArgs = ObservableHelper.CreateArgs<FormListItemViewModel>(x => x.IsMemoEdit);

        /// <summary>
        /// 備考にフォーカスがあたっているフラグ
        /// </summary>
        private bool _isFocusMemo;
        private static PropertyChangedEventArgs _isFocusMemoChangeArgs = ObservableHelper.CreateArgs<FormListItemViewModel>(x => x.IsFocusMemo);

        /// <summary>
        /// フォーカスがあたっているフラグ
        /// </summary>
        private bool _isFocus;
        private static PropertyChangedEventArgs _isFocusChangeArgs = ObservableHelper.CreateArgs<FormListItemViewModel>(x => x.IsFocus);

        public bool IsInvalid
        {
            get
            {
                return _isInvalid;
            }
            set
            {
                if (_isInvalid != value)
                {
                    _isInvalid = value;
                    NotifyPropertyChanged(_isInvalidChangeArgs);
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Clearing selection also leaves memo edit mode, so a row does not stay in edit
                // mode after another row takes the selection; IsSelected is announced before
                // IsMemoEdit changes.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged(_isSelectedChangeArgs);

                    // 選択解除をした場合は
                    if (!_isSelected)
                    {
                        // 備考編集モードも解除。
                        this.IsMemoEdit = false;
                    }
                }
            }
        }

        public bool IsMemoEdit
        {
            get
            {
                return _isMemoEdit;
            }
            set
            {
                // IsMemoEdit has no side effects of its own; OnSetEditMemoCommand sets it together
                // with the backup and memo focus.
                if (_isMemoEdit != value)
                {
                    _isMemoEdit = value;
                    NotifyPropertyChanged(_isMemoEditChangeArgs);
                }
            }
        }

        public bool IsFocusMemo
        {
            get
            {
                return _isFocusMemo;
            }
            set
            {
                if (_isFocusMemo != value)
                {
                    _isFocusMemo = value;
                    NotifyPropertyChanged(_isFocusMemoChangeArgs);
                }
            }
        }

        public bool IsFocus
        {
            get
            {
                return _isFocus;
            }
            set
            {
                // Losing focus ends memo edit mode the same way losing selection does; gaining
                // focus changes nothing else.
                if (_isFocus != value)
                {
                    _isFocus = value;
                    NotifyPropertyChanged(_isFocusChangeArgs);

                    // フォーカスを失った場合
                    if (!_isFocus)
                    {
                        // 備考編集モードも解除。
                        this.IsMemoEdit = false;
                    }
                }
            }
        }

        #endregion

        #region コンストラクタ

        public FormListItemViewModel()
        {
            // Item is created and given this row as its parent at construction, so it exists
            // before SetData is called.
            this.Item = new FormItemViewModel();
            this.Item.Parent = this;

            this.Parent = null;
        }

        /// <summary>
        /// コマンド登録
        /// </summary>
        public void SetCommand()
        {
            // This reuses the parent's OpenFormCommand so every row shares one command; Parent
            // must already be a ContentsListViewModel, otherwise the cast yields null and this
            // line throws.
            this.OpenFormCommand = (this.Parent as ContentsListViewModel).OpenFormCommand;
        }

        /// <summary>
        /// データセット
        /// </summary>
        public void SetData(FormInfo proxy)
        {
            // Clearing selection first also clears memo edit mode, so a reused row does not keep
            // edit state from earlier data.
            this.IsSelected = false;
            this.Item.SetData(proxy);
        }

        /// <summary>
        /// 編集開始時値バックアップ
        /// </summary>
        public void BeginEdit()
        {
            // Only the memo is backed up, since it is the field the memo commands edit.
            _backupMemo = this.Item.Memo;
        }

        /// <summary>
        /// 編集キャンセル時値戻し
        /// </summary>
        public void CancelEdit()
        {
            // Called without a prior BeginEdit, this sets the memo to the unset backup, which is
            // null.
            this.Item.Memo = _backupMemo;
        }

        /// <summary>
        /// Ending an edit keeps the current memo; there is nothing to commit here.
        /// </summary>
        public void EndEdit()
        {
        }

        #endregion

        #region コマンド

        /// <summary>
        /// 開くボタンコマンド
        /// </summary>
        public SimpleCommand<object, object> OpenFormCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 行選択等コマンド
        /// </summary>
        public SimpleCommand<object, object> SelectFormCommand
        {
            get
            {
                // The command is created on first access and then reused, so bindings always get
                // the same instance.
                if (this._selectFormCommand == null)
                {
                    this._selectFormCommand = new SimpleCommand<object, object>(OnSelectFormCommand);
                }

                return this._selectFormCommand;
            }
        }
        private SimpleCommand<object, object> _selectFormCommand;
        private void OnSelectFormCommand(object sender)
        {
            // Order matters: the parent's ResetSelected runs before this row sets IsSelected, so
            // whatever the parent clears, this row ends up selected; ResetEditMode runs after
            // that.
            this.IsFocus = true;
            if (this.Parent != null)
            {
                (this.Parent as ContentsListViewModel).ResetSelected();
            }
            this.IsSelected = true;
            if (this.Parent != null)
            {
                (this.Parent as ContentsListViewModel).ResetEditMode();
            }
        }

        /// <summary>
        /// 備考編集点行コマンド
        /// </summary>
        public SimpleCommand<object, object> SetEditMemoCommand
        {
            get
            {
                if (this._setEditMemoCommand == null)
                {
                    this._setEditMemoCommand = new SimpleCommand<object, object>(OnSetEditMemoCommand);
                }

                return this._setEditMemoCommand;
            }
        }
        private SimpleCommand<object, object> _setEditMemoCommand;
        /// <summary>
        /// Selects this row the same way as OnSelectFormCommand but does not set IsFocus;
        /// IsFocusMemo is set at the end instead.
        /// </summary>
        private void OnSetEditMemoCommand(object sender)
        {
            (this.Parent as ContentsListViewModel).ResetSelected();
            this.IsSelected = true;
            if (this.Parent != null)
            {
                (this.Parent as ContentsListViewModel).ResetEditMode();
            }

            // The backup is taken before edit mode is switched on, so a later cancel restores the
            // memo as it was before this edit session.
            this.BeginEdit();
            this.IsMemoEdit = true;
            this.IsFocusMemo = true;
        }

        /// <summary>
        /// 備考編集終了コマンド
        /// </summary>
        public SimpleCommand<object, object> EndEditMemoCommand
        {
            get
            {
                if (this._endEditMemoCommand == null)
                {
                    this._endEditMemoCommand = new SimpleCommand<object, object>(OnEndEditMemoCommand);
                }

                return this._endEditMemoCommand;
            }
        }
        private SimpleCommand<object, object> _endEditMemoCommand;
        private void OnEndEditMemoCommand(object sender)
        {
            // This only leaves edit mode; the edited memo stays in Item.
            this.IsMemoEdit = false;
        }

        /// <summary>
        /// 備考編集キャンセルコマンド
        /// </summary>
        public SimpleCommand<object, object> CancelEditMemoCommand
        {
            get
            {
                if (this._cancelEditMemoCommand == null)
                {
                    this._cancelEditMemoCommand = new SimpleCommand<object, object>(OnCancelEditMemoCommand);
                }

                return this._cancelEditMemoCommand;
            }
        }
        public SimpleCommand<object, object> _cancelEditMemoCommand;
        private string _backupMemo;
        /// <summary>
        /// The parent is notified before the flags change; IsFocus is set before IsMemoEdit is
        /// cleared, and the memo is restored last from the backup taken in BeginEdit.
        /// </summary>
        private void OnCancelEditMemoCommand(object sender)
        {
            if (this.Parent != null)
            {
                (this.Parent as ContentsListViewModel).SetCancelEditMemo();
            }
            this.IsFocus = true;
            this.IsMemoEdit = false;
            this.CancelEdit();
        }

        #endregion

    }
}
