/*
 * Keeps the view-model state of one table cell in the form editor: where it sits (row, column,
 * section, footer), its text style, its background, its page flags, and an optional InputControl
 * that the cell forwards these settings to. Most style, background, DisplayString and page-flag
 * setters call an On...Changing or On...Changed hook that copies the new value onto InputControl.
 * Every one of those hooks returns early while IsLoading is true, so Initialize, Load and
 * OnInputControlChanged can fill the cell from defaults or from the control without writing the
 * values back. Load reads a TableCellInfo and looks up Column in the table's column list by index,
 * and Save writes the section, the column index and the control's saved model back. The coordinate
 * and size members that the layout interfaces require throw NotSupportedException.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    using System;
    using System.Linq;
    using System.Windows.Media;
    using Obtato.Seikyu.BizLogic.Undo;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.FormEdit.Helpers;

    /// <summary>
    /// テーブルセルクラス
    /// </summary>
    public class TableCellViewModel : TableContentViewModel, ITableFooterColumnLayout, ITableColumnLayout, ITableRowLayout, ITableCell, IEditable, IData, ITextStyle, ILayout, IBackground
    {
        /// <summary>
        /// IsLoading プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsLoadingChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsLoading);

        /// <summary>
        /// ロード中フラグ
        /// </summary>
        private bool _isLoading = false;

        /// <summary>
        /// ロード中であるかどうかを取得または設定します。
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return this._isLoading;
            }
            set
            {
                // The value is compared before it is stored, so setting the same flag twice raises
                // one notification. This flag is the guard that every forwarding hook below checks
                // before it touches InputControl.
                if (this._isLoading != value)
                {
                    this._isLoading = value;

                    this.NotifyPropertyChanged(IsLoadingChangeArgs);
                }
            }
        }

        /// <summary>
        /// DisplayString プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs DisplayStringChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.DisplayString);

        /// <summary>
        /// 表示文字列
        /// </summary>
        private string _displayString;

        /// <summary>
        /// 表示文字列を取得または設定します。
        /// </summary>
        public string DisplayString
        {
            get
            {
                return this._displayString;
            }
            set
            {
                // The hook runs before the field is stored, so it gets the incoming text as a
                // parameter. Unless the cell is loading, the hook writes that text to
                // InputControl.DisplayString. Nothing runs when the text is unchanged.
                if (this._displayString != value)
                {
                    // During OnInputControlChanged, IsLoading is true, so text read from the
                    // control is stored here without being written back to the same control.
                    this.OnDisplayStringChanging(this._displayString, value);
                    this._displayString = value;

                    this.NotifyPropertyChanged(DisplayStringChangeArgs);
                }
            }
        }

        /// <summary>
        /// データ型
        /// </summary>
        private string _dataType;

        /// <summary>
        /// データ型を取得または設定します。
        /// </summary>
        public string DataType
        {
            get
            {
                return this._dataType;
            }
            set
            {
                // OnInputControlChanged sets this from the control's IData.DataType while
                // IsLoading is true. The cell itself does not forward it anywhere.
                if (this._dataType != value)
                {
                    this._dataType = value;

                    this.NotifyPropertyChanged(DataTypeChangeArgs);
                }
            }
        }

        /// <summary>
        /// DataType プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs DataTypeChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.DataType);

        /// <summary>
        /// IsUseHideIfGensenEmpty プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseHideIfGensenEmptyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseHideIfGensenEmpty);

        /// <summary>
        /// 源泉が０の時に非表示を切り取るか
        /// </summary>
        private bool _isUseHideIfGensenEmpty;

        /// <summary>
        /// 源泉が０の時に非表示を切り取るかどう取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsUseHideIfGensenEmpty
        {
            get
            {
                return this._isUseHideIfGensenEmpty;
            }
            set
            {
                // OnIsInFooterChanged sets this flag: true when the cell moves into the footer and
                // false when it leaves.
                if (this._isUseHideIfGensenEmpty != value)
                {
                    this._isUseHideIfGensenEmpty = value;

                    this.NotifyPropertyChanged(IsUseHideIfGensenEmptyChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsUseColumnHideIfGensenEmpty プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseColumnHideIfGensenEmptyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseColumnHideIfGensenEmpty);

        /// <summary>
        /// 源泉が０の時に非表示を切り取るか
        /// </summary>
        private bool _isUseColumnHideIfGensenEmpty;

        /// <summary>
        /// 源泉が０の時に非表示を切り取るかどう取得または設定します。
        /// </summary>
        public bool IsUseColumnHideIfGensenEmpty
        {
            get
            {
                return this._isUseColumnHideIfGensenEmpty;
            }
            set
            {
                // Plain flag with change notification. No shown member of this class reads or
                // forwards it.
                if (this._isUseColumnHideIfGensenEmpty != value)
                {
                    this._isUseColumnHideIfGensenEmpty = value;

                    this.NotifyPropertyChanged(IsUseColumnHideIfGensenEmptyChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsInFooter プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsInFooterChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsInFooter);

        /// <summary>
        /// 明細内フッターにあるフラグ
        /// </summary>
        private bool _isInFooter;

        /// <summary>
        /// 明細内フッターにあるかどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsInFooter
        {
            get
            {
                return this._isInFooter;
            }
            set
            {
                // The branch choice in OnIsInFooterChanged reads this.IsInFooter, so the field
                // must be stored before the hook is called. Assigning the current value does
                // nothing, so Column and the IsUse flags are not re-evaluated.
                if (this._isInFooter != value)
                {
                    this._isInFooter = value;
                    // Re-resolves Column against the footer or the normal column list and toggles
                    // IsUseHideIfGensenEmpty, IsUseLayout, IsUsePageOnly and IsUseBackground
                    // together.
                    this.OnIsInFooterChanged();

                    this.NotifyPropertyChanged(IsInFooterChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsInItemRowFooter プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsInItemRowFooterArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsInItemRowFooter);

        /// <summary>
        /// 明細内フッターにあるフラグ
        /// </summary>
        private bool _isInItemRowFooter;

        /// <summary>
        /// 明細内行の最後の列であるかどうかを取得または設定します。
        /// </summary>
        public bool IsInItemRowFooter
        {
            get
            {
                return this._isInItemRowFooter;
            }
            set
            {
                // Only an equality check and a notification. InitializeFrom copies it from a
                // source cell, and no shown hook reacts to it.
                if (this._isInItemRowFooter != value)
                {
                    this._isInItemRowFooter = value;

                    this.NotifyPropertyChanged(IsInItemRowFooterArgs);
                }
            }
        }

        /// <summary>
        /// InputControl プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs InputControlChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.InputControl);

        /// <summary>
        /// 入力コントロール
        /// </summary>
        private IInputtable _inputControl;

        /// <summary>
        /// 入力コントロールかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public IInputtable InputControl
        {
            get
            {
                return this._inputControl;
            }
            set
            {
                // The comparison is by reference, so assigning the same control instance again
                // does not run OnInputControlChanged a second time.
                if (this._inputControl != value)
                {
                    this._inputControl = value;
                    // The hook reads this.InputControl, so it must run after the field is set. For
                    // a new IData control, the hook pulls DataType and DisplayString into the cell
                    // and marks the control as being inside a container.
                    this.OnInputControlChanged();

                    this.NotifyPropertyChanged(InputControlChangeArgs);
                }
            }
        }

        /// <summary>
        /// SectionIndex プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs SectionIndexChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.SectionIndex);

        /// <summary>
        /// 配下セクション番号
        /// </summary>
        private int _sectionIndex;

        /// <summary>
        /// 配下セクション番号を取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public int SectionIndex
        {
            get
            {
                return this._sectionIndex;
            }
            set
            {
                // Save copies this into TableCellInfo.SectionIndex, and Load restores it, so it
                // persists with the cell.
                if (this._sectionIndex != value)
                {
                    this._sectionIndex = value;

                    this.NotifyPropertyChanged(SectionIndexChangeArgs);
                }
            }
        }

        /// <summary>
        /// Column プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs ColumnChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.Column);

        /// <summary>
        /// 配置列
        /// </summary>
        private TableColumnViewModel _column;

        /// <summary>
        /// 配置列を取得または設定します
        /// </summary>
        public TableColumnViewModel Column
        {
            get
            {
                return this._column;
            }
            set
            {
                // The comparison is by reference. ColumnWidth and ColumnHideIfGensenEmpty read and
                // write through this object, so cells that share one column view model also share
                // its width.
                if (this._column != value)
                {
                    this._column = value;

                    // Only Column is announced here. A binding to ColumnWidth is refreshed by
                    // OnIsInFooterChanged, which raises ColumnWidth explicitly after it swaps the
                    // column.
                    this.NotifyPropertyChanged(ColumnChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsEditable プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsEditableChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsEditable);

        /// <summary>
        /// 編集可能か
        /// </summary>
        private bool _isEditable;

        /// <summary>
        /// 編集可能かを取得または設定します。
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return this._isEditable;
            }
            set
            {
                if (this._isEditable != value)
                {
                    // Plain flag with change notification. No shown member changes it.
                    this._isEditable = value;

                    this.NotifyPropertyChanged(IsEditableChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsEditing プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsEditingChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsEditing);

        /// <summary>
        /// 編集中
        /// </summary>
        private bool _isEditing;

        /// <summary>
        /// 編集中かを取得または設定します。
        /// </summary>
        public bool IsEditing
        {
            get
            {
                return this._isEditing;
            }
            set
            {
                if (this._isEditing != value)
                {
                    // Load resets this to false each time a TableCellInfo model is loaded.
                    this._isEditing = value;

                    this.NotifyPropertyChanged(IsEditingChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsUseTableRowPanel プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseTableRowPanelChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseTableRowPanel);

        /// <summary>
        /// テーブル行パネルのレイアウトを使用するか
        /// </summary>
        private bool _isUseTableRowPanel;

        /// <summary>
        /// テーブル行パネルのレイアウトを使用するかを取得または設定します。
        /// </summary>
        public bool IsUseTableRowPanel
        {
            get
            {
                return this._isUseTableRowPanel;
            }
            set
            {
                if (this._isUseTableRowPanel != value)
                {
                    // Taken from the new row in OnRowChanging, so changing Row keeps this in step
                    // with that row's setting.
                    this._isUseTableRowPanel = value;

                    this.NotifyPropertyChanged(IsUseTableRowPanelChangeArgs);
                }
            }
        }

        /// <summary>
        /// HideIfGensenEmpty プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs HideIfGensenEmptyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.HideIfGensenEmpty);

        /// <summary>
        /// 源泉が０の時に非表示
        /// </summary>
        private bool _hideIfGensenEmpty;

        /// <summary>
        /// 源泉が０の時に非表示かどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool HideIfGensenEmpty
        {
            get
            {
                return this._hideIfGensenEmpty;
            }
            set
            {
                // There is no equality check, so every assignment, even of the same value, runs
                // the hook and raises a notification. Unless loading, the hook copies the stored
                // value to the control's IData.HideIfGensenEmpty.
                this._hideIfGensenEmpty = value;
                this.OnHideIfGensenEmptyChanged();

                this.NotifyPropertyChanged(HideIfGensenEmptyChangeArgs);
            }
        }

        /// <summary>
        /// Row プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs RowChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.Row);

        /// <summary>
        /// 配置行
        /// </summary>
        private TableRowViewModel _row;

        /// <summary>
        /// 配置行を取得または設定します。
        /// </summary>
        public TableRowViewModel Row
        {
            get
            {
                return this._row;
            }
            set
            {
                // Compared by reference, so the hook runs only when a different row object is
                // assigned.
                if (this._row != value)
                {
                    // The hook runs before the field is stored and reads TableRowLayout and
                    // IsUseTableRowPanel from the incoming row. A new value of null therefore
                    // cannot pass through this hook.
                    this.OnRowChanging(this._row, value);
                    this._row = value;

                    this.NotifyPropertyChanged(RowChangeArgs);
                }
            }
        }

        /// <summary>
        /// ColumnWidth プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs ColumnWidthChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.ColumnWidth);

        /// <summary>
        /// 配置列の幅を取得または設定します。
        /// </summary>
        public double ColumnWidth
        {
            get
            {
                // The width is stored on the column view model, not on the cell, so Column must be
                // set before this is read or written.
                return this.Column.ColumnWidth;
            }
            set
            {
                // When the width is written through this cell, only this cell raises ColumnWidth.
                // Other cells on the same column see the new value but get no notification from
                // here.
                if (this.Column.ColumnWidth != value)
                {
                    this.Column.ColumnWidth = value;

                    this.NotifyPropertyChanged(ColumnWidthChangeArgs);
                }
            }
        }

        /// <summary>
        /// ColumnHideIfGensenEmpty プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs ColumnHideIfGensenEmptyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.ColumnHideIfGensenEmpty);

        /// <summary>
        /// 配置列入りの源泉が０の時に非表示を取得または設定します。
        /// </summary>
        public bool ColumnHideIfGensenEmpty
        {
            get
            {
                // Only a TableFooterColumnViewModel carries this setting. For any other column,
                // and for a null Column, the getter returns false.
                TableFooterColumnViewModel column = this.Column as TableFooterColumnViewModel;

                if (column == null)
                {
                    return false;
                }

                return column.ColumnHideIfGensenEmpty;
            }
            set
            {
                TableFooterColumnViewModel column = this.Column as TableFooterColumnViewModel;

                // A write is silently ignored when the column is not a footer column. No
                // notification is raised in that case either.
                if (column != null
                    && column.ColumnHideIfGensenEmpty != value)
                {
                    column.ColumnHideIfGensenEmpty = value;

                    this.NotifyPropertyChanged(ColumnHideIfGensenEmptyChangeArgs);
                }
            }
        }

        /// <summary>
        /// TableRowLayout プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs TableRowLayouttChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.TableRowLayout);

        /// <summary>
        /// テーブル行パネル設定
        /// </summary>
        private TableRowLayoutArgsViewModel _tableRowLayout;

        /// <summary>
        /// テーブル行パネル設定を取得または設定します。
        /// </summary>
        public TableRowLayoutArgsViewModel TableRowLayout
        {
            get
            {
                return this._tableRowLayout;
            }
            set
            {
                // Usually filled from the row by OnRowChanging. InitializeFrom also assigns it
                // directly from the source cell.
                if (this._tableRowLayout != value)
                {
                    this._tableRowLayout = value;

                    this.NotifyPropertyChanged(TableRowLayouttChangeArgs);
                }
            }
        }

        /// <summary>
        /// Background プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs BackgroundChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.Background);

        /// <summary>
        /// 背景色
        /// </summary>
        private System.Windows.Media.Brush _background;

        /// <summary>
        /// 背景色を取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public virtual System.Windows.Media.Brush Background
        {
            get
            {
                return this._background;
            }
            set
            {
                // There is no equality check, so the hook and the notification run on every
                // assignment. The hook reaches the control only when the control implements
                // IBackground.
                this.OnBackgroundChanging(this._background, value);
                this._background = value;

                this.NotifyPropertyChanged(BackgroundChangeArgs);
            }
        }

        /// <summary>
        /// IsUseBackground プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseBackgroundArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseBackground);

        /// <summary>
        /// 背景色使用フラグ
        /// </summary>
        private bool _isUseBackground;

        /// <summary>
        /// 背景色使用フラグを取得または設定します。
        /// </summary>
        public bool IsUseBackground
        {
            get
            {
                return this._isUseBackground;
            }
            set
            {
                // OnIsInFooterChanged turns this on for footer cells and off for other cells.
                if (this._isUseBackground != value)
                {
                    this._isUseBackground = value;

                    this.NotifyPropertyChanged(IsUseBackgroundArgs);
                }
            }
        }

        /// <summary>
        /// IsUseTextStyle プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseTextStyleChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseTextStyle);

        /// <summary>
        /// 文字装飾使用フラグ
        /// </summary>
        private bool _isUseTextStyle = true;

        /// <summary>
        /// 文字装飾使用フラグを取得または設定します。
        /// </summary>
        public bool IsUseTextStyle
        {
            get
            {
                return this._isUseTextStyle;
            }
            set
            {
                // The field starts at true, unlike the other IsUse flags, which start false. No
                // shown member changes it.
                if (this._isUseTextStyle != value)
                {
                    this._isUseTextStyle = value;

                    this.NotifyPropertyChanged(IsUseTextStyleChangeArgs);
                }
            }
        }

        /// <summary>
        /// FontFamily プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs FontFamilyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.FontFamily);

        /// <summary>
        /// 文字フォント
        /// </summary>
        private System.Windows.Media.FontFamily _fontFamily;

        /// <summary>
        /// 文字フォントを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public System.Windows.Media.FontFamily FontFamily
        {
            get
            {
                return this._fontFamily;
            }
            set
            {
                // Same pattern as the other text-style setters: the hook is called with the old
                // and new value before the field changes. Unless loading, it writes the new font
                // to InputControl when one is present. Nothing compares the values, so an equal
                // font is still forwarded and announced.
                this.OnFontFamilyChanging(this._fontFamily, value);
                this._fontFamily = value;

                this.NotifyPropertyChanged(FontFamilyChangeArgs);
            }
        }

        /// <summary>
        /// FontSize プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs FontSizeChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.FontSize);

        /// <summary>
        /// 文字フォントサイズ
        /// </summary>
        private double _fontSize;

        /// <summary>
        /// フォントサイズを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public double FontSize
        {
            get
            {
                return this._fontSize;
            }
            set
            {
                // Forwarded to InputControl.FontSize by the hook unless loading.
                // InitializeFontColorAlignment sets 12 as the default size.
                this.OnFontSizeChanging(this._fontSize, value);
                this._fontSize = value;

                this.NotifyPropertyChanged(FontSizeChangeArgs);
            }
        }

        /// <summary>
        /// IsBold プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsBoldChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsBold);

        /// <summary>
        /// 太字フラグ
        /// </summary>
        private bool _isBold;

        /// <summary>
        /// 太字かどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsBold
        {
            get
            {
                return this._isBold;
            }
            set
            {
                // Forwarded like FontSize. The value is pushed to the control before the cell's
                // own field changes.
                this.OnIsBoldChanging(this._isBold, value);
                this._isBold = value;

                this.NotifyPropertyChanged(IsBoldChangeArgs);
            }
        }

        /// <summary>
        /// IsItalic プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsItalicChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsItalic);

        /// <summary>
        /// 斜体フラグ
        /// </summary>
        private bool _isItalic;

        /// <summary>
        /// 斜体であるかどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsItalic
        {
            get
            {
                return this._isItalic;
            }
            set
            {
                // Same forwarding pattern as IsBold. With no InputControl, only the cell's field
                // changes.
                this.OnIsItalicChanging(this._isItalic, value);
                this._isItalic = value;

                this.NotifyPropertyChanged(IsItalicChangeArgs);
            }
        }

        /// <summary>
        /// IsUnderline プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUnderlineChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUnderline);

        /// <summary>
        /// 下線フラグ
        /// </summary>
        private bool _isUnderline;

        /// <summary>
        /// 下線かどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsUnderline
        {
            get
            {
                return this._isUnderline;
            }
            set
            {
                // Same forwarding pattern as IsBold. It is skipped while IsLoading is true.
                this.OnIsUnderlineChanging(this._isUnderline, value);
                this._isUnderline = value;

                this.NotifyPropertyChanged(IsUnderlineChangeArgs);
            }
        }

        /// <summary>
        /// VerticalAlignment プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs VerticalAlignmentChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.VerticalAlignment);

        /// <summary>
        /// 垂直揃え設定
        /// </summary>
        private VerticalAlignment _verticalAlignment;

        /// <summary>
        /// 垂直揃え設定を取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return this._verticalAlignment;
            }
            set
            {
                // The alignment is forwarded to InputControl.VerticalAlignment unless loading. Top
                // is the default from InitializeFontColorAlignment.
                this.OnVerticalAlignmentChanging(this._verticalAlignment, value);
                this._verticalAlignment = value;

                this.NotifyPropertyChanged(VerticalAlignmentChangeArgs);
            }
        }

        /// <summary>
        /// HorizontalAlignment プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs HorizontalAlignmentChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.HorizontalAlignment);

        /// <summary>
        /// 水平揃え設定
        /// </summary>
        private HorizontalAlignment _horizontalAlignment;

        /// <summary>
        /// 水平揃え設定を取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return this._horizontalAlignment;
            }
            set
            {
                // The alignment is forwarded to InputControl.HorizontalAlignment unless loading.
                // Left is the default from InitializeFontColorAlignment.
                this.OnHorizontalAlignmentChanging(this._horizontalAlignment, value);
                this._horizontalAlignment = value;

                this.NotifyPropertyChanged(HorizontalAlignmentChangeArgs);
            }
        }

        /// <summary>
        /// Foreground プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs ForegroundChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.Foreground);

        /// <summary>
        /// 文字色
        /// </summary>
        private System.Windows.Media.Brush _foreground;

        /// <summary>
        /// 文字色を取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public System.Windows.Media.Brush Foreground
        {
            get
            {
                return this._foreground;
            }
            set
            {
                // Forwarded to InputControl.Foreground unless loading. Load copies the control's
                // brush here, and InitializeFontColorAlignment uses Brushes.Black.
                this.OnForegroundChanging(this._foreground, value);
                this._foreground = value;

                this.NotifyPropertyChanged(ForegroundChangeArgs);
            }
        }

        /// <summary>
        /// IsUseLayout プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseLayoutChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseLayout);

        /// <summary>
        /// レイアウト設定使用フラグ
        /// </summary>
        private bool _isUseLayout;

        /// <summary>
        /// 列情報使用フラグを取得または設定します。
        /// </summary>
        public bool IsUseLayout
        {
            get
            {
                return this._isUseLayout;
            }
            set
            {
                if (this._isUseLayout != value)
                {
                    // Switched on and off together with the other footer flags in
                    // OnIsInFooterChanged.
                    this._isUseLayout = value;

                    this.NotifyPropertyChanged(IsUseLayoutChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsUseCoordinate プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseCoordinateChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseCoordinate);

        /// <summary>
        /// 座標使用フラグ
        /// </summary>
        private bool _isUseCoordinate;

        /// <summary>
        /// 座標使用フラグを取得または設定します。
        /// </summary>
        public bool IsUseCoordinate
        {
            get
            {
                return this._isUseCoordinate;
            }
            set
            {
                if (this._isUseCoordinate != value)
                {
                    // Plain flag with change notification. No shown member of this class sets it.
                    this._isUseCoordinate = value;

                    this.NotifyPropertyChanged(IsUseCoordinateChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsUseHeight プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseHeightChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseHeight);

        /// <summary>
        /// 高さ使用フラグ
        /// </summary>
        private bool _isUseHeight;

        /// <summary>
        /// 高さ使用フラグを取得または設定します。
        /// </summary>
        public bool IsUseHeight
        {
            get
            {
                return this._isUseHeight;
            }
            set
            {
                if (this._isUseHeight != value)
                {
                    // Plain flag with change notification. No shown member of this class sets it.
                    this._isUseHeight = value;

                    this.NotifyPropertyChanged(IsUseHeightChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsUseWidth プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseWidthChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseWidth);

        /// <summary>
        /// 幅使用フラグ
        /// </summary>
        private bool _isUseWidth;

        /// <summary>
        /// 幅使用フラグを取得または設定します。
        /// </summary>
        public bool IsUseWidth
        {
            get
            {
                return this._isUseWidth;
            }
            set
            {
                if (this._isUseWidth != value)
                {
                    // Plain flag with change notification. No shown member of this class sets it.
                    this._isUseWidth = value;

                    this.NotifyPropertyChanged(IsUseWidthChangeArgs);
                }
            }
        }

        /// <summary>
        /// IsUsePageOnly プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUsePageOnlyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUsePageOnly);

        /// <summary>
        /// 複数ページ設定使用フラグ
        /// </summary>
        private bool _isUsePageOnly;

        /// <summary>
        /// 複数ページ設定使用フラグを取得または設定します。
        /// </summary>
        public bool IsUsePageOnly
        {
            get
            {
                return this._isUsePageOnly;
            }
            set
            {
                if (this._isUsePageOnly != value)
                {
                    // OnIsInFooterChanged sets this true for footer cells. For a cell, it stands
                    // for IsFirstPageOnly and IsLastPageOnly together.
                    this._isUsePageOnly = value;

                    this.NotifyPropertyChanged(IsUsePageOnlyChangeArgs);
                }
            }
        }

        /// <summary>
        /// X座標
        /// </summary>
        public double X
        {
            // Each coordinate and size member below throws NotSupportedException on both read and
            // write. Code that reaches a cell through its layout interfaces must not read X, Y, Z,
            // Height, Width, MinHeight or MinWidth from it. The cell's width is taken from
            // Column.ColumnWidth instead.
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Y座標
        /// </summary>
        public double Y
        {
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Z座標
        /// </summary>
        public int Z
        {
            // Same as X and Y: both the getter and the setter throw, even though this member is
            // typed as int.
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// コントロールの高さ
        /// </summary>
        public double Height
        {
            // Size members also throw. A cell's size is not kept on the cell itself.
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// コントロールの幅
        /// </summary>
        public double Width
        {
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// コントロールの最小高さ
        /// </summary>
        public double MinHeight
        {
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// コントロールの最小幅
        /// </summary>
        public double MinWidth
        {
            get
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
            set
            {
                // 使用しない
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// IsFirstPageOnly プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsFirstPageOnlyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsFirstPageOnly);

        /// <summary>
        /// 1ページのみかどうか
        /// </summary>
        private bool _isFirstPageOnly;

        /// <summary>
        /// 1ページのみかどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsFirstPageOnly
        {
            get
            {
                return this._isFirstPageOnly;
            }
            set
            {
                // There is no equality check. The field is stored first because the hook copies
                // this.IsFirstPageOnly to the control's ILayout when the cell is not loading.
                this._isFirstPageOnly = value;
                this.OnIsFirstPageOnlyChanged();

                this.NotifyPropertyChanged(IsFirstPageOnlyChangeArgs);
            }
        }

        /// <summary>
        /// IsLastPageOnly プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsLastPageOnlyChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsLastPageOnly);

        /// <summary>
        /// 最終ページのみかどうか
        /// </summary>
        private bool _isLastPageOnly;

        /// <summary>
        /// 最終ページのみかどうかを取得または設定します。
        /// </summary>
        [Hierarchy(StatusType = TargetType.OwnerData)]
        public bool IsLastPageOnly
        {
            get
            {
                return this._isLastPageOnly;
            }
            set
            {
                // Mirrors IsFirstPageOnly: the value is stored, then forwarded to
                // ILayout.IsLastPageOnly unless loading, then announced on every assignment.
                this._isLastPageOnly = value;
                this.OnIsLastPageOnlyChanged();

                this.NotifyPropertyChanged(IsLastPageOnlyChangeArgs);
            }
        }

        /// <summary>
        /// IsUseBackgroundTheme プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseBackgroundThemeChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseBackgroundTheme);

        /// <summary>
        /// 背景色にテーマを使用するかどうか
        /// </summary>
        private bool _isUseBackgroundTheme;

        /// <summary>
        /// 背景色にテーマを使用するかどうかを取得または設定します。
        /// </summary>
        public bool IsUseBackgroundTheme
        {
            get
            {
                return this._isUseBackgroundTheme;
            }
            set
            {
                // The value is stored before the hook, which copies it to
                // IBackground.IsUseBackgroundTheme on the control unless IsLoading is set.
                this._isUseBackgroundTheme = value;
                this.OnIsUseBackgroundThemeChanged();

                this.NotifyPropertyChanged(IsUseBackgroundThemeChangeArgs);
            }
        }

        /// <summary>
        /// IsUseFontTheme プロパティ変更通知引数
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs IsUseFontThemeChangeArgs
            = Obtato.Seikyu.Presentation.Dialog.ObservableHelper.CreateArgs<TableCellViewModel>(x => x.IsUseFontTheme);

        /// <summary>
        /// フォントにテーマを使用するかどうか
        /// </summary>
        private bool _isUseFontTheme;

        /// <summary>
        /// フォントにテーマを使用するかどうかを取得または設定します。
        /// </summary>
        public bool IsUseFontTheme
        {
            get
            {
                return this._isUseFontTheme;
            }
            set
            {
                // The value is stored before the hook, which copies it to
                // ITextStyle.IsUseFontTheme on the control unless IsLoading is set.
                this._isUseFontTheme = value;
                this.OnIsUseFontThemeChanged();

                this.NotifyPropertyChanged(IsUseFontThemeChangeArgs);
            }
        }

        /// <summary>
        /// 情報を保存します。
        /// </summary>
        public override void Save()
        {
            // A cell that was never loaded has no model. A fresh TableCellInfo is put into the
            // backing field so that base.Save has an object to write into.
            if (this.Model == null)
            {
                this._model = new TableCellInfo();
            }

            // The base class saves its own part first. The cast below then guards against a model
            // of another type, and the cell-specific part is skipped in that case.
            base.Save();

            TableCellInfo model = this.Model as TableCellInfo;

            if (model == null)
            {
                return;
            }

            model.SectionIndex = this.SectionIndex;
            // Only the column's index is persisted, not the column object. Load and
            // OnIsInFooterChanged turn it back into a column with ElementAtOrDefault, so Column
            // must be set when saving.
            model.ColumnIndex = this.Column.ColumnIndex;

            LayoutControlViewModel inputControl = this.InputControl as LayoutControlViewModel;

            if (inputControl != null)
            {
                // The control saves itself first so that its Model is current before it is
                // attached to the cell's model.
                inputControl.Save();

                model.Control = inputControl.Model as TextBoxBase;
                // The cell's Background is converted with ToColorInfo and written over the control
                // model's own background. In the saved data, the cell's colour takes the place of
                // the control's.
                model.Control.Background = this.Background.ToColorInfo();
            }
            else
            {
                // When the control is not a LayoutControlViewModel, including when there is no
                // control, the saved cell has no control.
                model.Control = null;
            }
        }

        /// <summary>
        /// 新たなラベルを割り当てます。
        /// </summary>
        public void SetNewLabel()
        {
            // The helper builds the view model for LayoutControlType.Label. The cast requires that
            // view model to be a StaticLabelViewModel.
            StaticLabelViewModel label = (StaticLabelViewModel)LayoutControlTypeHelper.ToViewModel(LayoutControlType.Label);

            // The label is initialized as a child of this cell before it is assigned. The
            // assignment then runs OnInputControlChanged, which pulls DataType and DisplayString
            // from the label if it implements IData.
            this.InitializeChild(label);
            this.InputControl = label;
        }

        /// <summary>
        /// 複製を行います。
        /// </summary>
        /// <param name="cell">複製元</param>
        public void InitializeFrom(TableCellViewModel cell)
        {
            // A null source leaves this cell unchanged.
            if (cell == null)
            {
                return;
            }

            // Row goes first. Its change hook copies the row's TableRowLayout and
            // IsUseTableRowPanel, and TableRowLayout is then explicitly set from the source
            // further down.
            this.Row = cell.Row;
            this.Parent = cell.Parent;
            this.ParentContent = cell.ParentContent;
            this.Table = cell.Table;
            this.Founder = cell.Founder;
            // Column must be set before ColumnWidth, because ColumnWidth writes through Column.
            // Once both cells share a column object, the width assignment finds an equal value and
            // does nothing.
            this.Column = cell.Column;
            this.ColumnWidth = cell.ColumnWidth;
            // If the footer state differs, OnIsInFooterChanged looks up Column again by this
            // cell's own model ColumnIndex. The column copied just above can therefore be replaced
            // when this cell has a TableCellInfo model.
            this.IsInFooter = cell.IsInFooter;
            this.IsInItemRowFooter = cell.IsInItemRowFooter;
            this.SectionIndex = cell.SectionIndex;
            this.TableRowLayout = cell.TableRowLayout;
            this.TableLayout = cell.TableLayout;
            this.HideIfGensenEmpty = cell.HideIfGensenEmpty;
            // Unless IsLoading is set, each style assignment from here on is forwarded to this
            // cell's own InputControl, so an existing control takes on the source cell's style.
            this.Background = cell.Background;
            this.FontFamily = cell.FontFamily;
            this.FontSize = cell.FontSize;
            this.IsBold = cell.IsBold;
            this.IsItalic = cell.IsItalic;
            this.IsUnderline = cell.IsUnderline;
            this.VerticalAlignment = cell.VerticalAlignment;
            this.HorizontalAlignment = cell.HorizontalAlignment;
            this.Foreground = cell.Foreground;
            this.IsFirstPageOnly = cell.IsFirstPageOnly;
            this.IsLastPageOnly = cell.IsLastPageOnly;
            this.IsUseBackgroundTheme = cell.IsUseBackgroundTheme;
            this.IsUseFontTheme = cell.IsUseFontTheme;

            // InputControl is not copied from the source. The control this cell already holds is
            // initialized again as a child after the parent, table and layout references above
            // have been replaced.
            if (this.InputControl is FormEditChildViewModel)
            {
                this.InitializeChild(this.InputControl as FormEditChildViewModel);
            }
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public override void Initialize()
        {
            // The base initialization runs first. After that, IsLoading is raised so the default
            // style is stored on the cell without being pushed to InputControl.
            base.Initialize();

            this.IsLoading = true;

            this.InitializeFontColorAlignment();

            this.IsLoading = false;
        }

        /// <summary>
        /// 情報をロードします。
        /// </summary>
        protected override void Load()
        {
            // base.Load runs before the cell-specific part. IsLoading is then raised so that
            // values copied from the control below are not written back to it by the hooks.
            base.Load();

            this.IsLoading = true;

            TableCellInfo model = this.Model as TableCellInfo;

            // With no TableCellInfo model there is nothing to restore. IsLoading must still be
            // cleared here, or every later style change would stop being forwarded.
            if (model == null)
            {
                this.IsLoading = false;
                return;
            }

            this.IsEditing = false;
            this.SectionIndex = model.SectionIndex;
            // ElementAtOrDefault returns null when the stored index is past the end of
            // TableColumns. For example, index 5 on a table with 3 columns leaves Column null.
            this.Column = this.Table.TableColumns.ElementAtOrDefault(model.ColumnIndex);

            if (this.InputControl != null)
            {
                // Background and its theme flag are read only from a control that implements
                // IBackground. Otherwise the cell keeps its current background.
                IBackground background = this.InputControl as IBackground;

                if (background != null)
                {
                    this.Background = background.Background;
                    this.IsUseBackgroundTheme = background.IsUseBackgroundTheme;
                }

                // ビューモデル分の処理負荷軽減のため、実態に直接アクセスする
                this.FontFamily = this.InputControl.FontFamily;
                this.FontSize = this.InputControl.FontSize;
                this.IsBold = this.InputControl.IsBold;
                this.IsItalic = this.InputControl.IsItalic;
                this.IsUnderline = this.InputControl.IsUnderline;
                this.VerticalAlignment = this.InputControl.VerticalAlignment;
                this.HorizontalAlignment = this.InputControl.HorizontalAlignment;
                this.Foreground = this.InputControl.Foreground;

                // Each optional interface is checked separately, so a control that lacks
                // ITextStyle, IData or ILayout leaves the matching cell settings as they are.
                ITextStyle style = this.InputControl as ITextStyle;

                if (style != null)
                {
                    this.IsUseFontTheme = style.IsUseFontTheme;
                }

                IData data = this.InputControl as IData;

                if (data != null)
                {
                    this.HideIfGensenEmpty = data.HideIfGensenEmpty;
                }

                ILayout layout = this.InputControl as ILayout;

                if (layout != null)
                {
                    this.IsFirstPageOnly = layout.IsFirstPageOnly;
                    this.IsLastPageOnly = layout.IsLastPageOnly;
                }
            }
            else
            {
                // Without a control, the cell falls back to the default font, colours and
                // alignment. IsLoading is still true here, so nothing is forwarded.
                this.InitializeFontColorAlignment();
            }

            this.IsLoading = false;
        }

        /// <summary>
        /// 表示文字列変更時に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnDisplayStringChanging(string oldValue, string newValue)
        {
            // While loading, the text is being taken from the control, so it is not sent back to
            // the control.
            if (this.IsLoading)
            {
                return;
            }

            if (this.InputControl != null)
            {
                this.InputControl.DisplayString = newValue;
            }
        }

        /// <summary>
        /// 明細内フッターにあるかどうか変更された時に呼び出されます。
        /// </summary>
        protected virtual void OnIsInFooterChanged()
        {
            // The same ColumnIndex is looked up in one of two different lists. For example, index
            // 2 gives TableFooterColumns[2] for a footer cell and TableColumns[2] otherwise, or
            // null if that list is shorter.
            TableCellInfo model = this.Model as TableCellInfo;

            if (this.IsInFooter)
            {
                // Without a TableCellInfo model, the column is left as it is and only the flags
                // change.
                if (model != null)
                {
                    // 列を表示仕様に変更
                    this.Column = this.Table.TableFooterColumns.ElementAtOrDefault(model.ColumnIndex);
                }

                // These four flags go on and off together and mark which settings groups apply to
                // a cell placed in the footer.
                this.IsUseHideIfGensenEmpty = true;
                this.IsUseLayout = true;                                // 見出しの列サイズ変更などによる座標変更に対応するため
                this.IsUsePageOnly = true;
                this.IsUseBackground = true;
            }
            else
            {
                if (model != null)
                {
                    // 列を表示仕様に変更
                    this.Column = this.Table.TableColumns.ElementAtOrDefault(model.ColumnIndex);
                }

                // A cell leaving the footer loses all four flags at once, so footer-only settings
                // stop applying.
                this.IsUseHideIfGensenEmpty = false;
                this.IsUseLayout = false;
                this.IsUsePageOnly = false;
                this.IsUseBackground = false;
            }

            // ColumnWidth reads through Column, which may now be a different object, so bindings
            // are told to read it again even though no width was written.
            this.NotifyPropertyChanged(ColumnWidthChangeArgs);
        }

        /// <summary>
        /// 配置化変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnRowChanging(TableRowViewModel oldValue, TableRowViewModel newValue)
        {
            // The incoming row's layout settings are copied before the row is stored, which keeps
            // the cell's TableRowLayout and IsUseTableRowPanel in step with the row that holds it.
            this.TableRowLayout = newValue.TableRowLayout;
            this.IsUseTableRowPanel = newValue.IsUseTableRowPanel;
        }

        /// <summary>
        /// 背景色変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnBackgroundChanging(Brush oldValue, Brush newValue)
        {
            // The IsLoading check comes first, so Load and Initialize can set the background
            // without any effect on the control.
            if (IsLoading)
            {
                return;
            }

            // A control that does not implement IBackground keeps its own background. Only the
            // cell's field changes.
            IBackground inputControl = this.InputControl as IBackground;

            if (inputControl != null)
            {
                inputControl.Background = newValue;
            }
        }

        /// <summary>
        /// 文字フォント変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnFontFamilyChanging(FontFamily oldValue, FontFamily newValue)
        {
            // The font-related hooks all follow this pattern. Skip while loading, skip when there
            // is no control, otherwise write the incoming value to the matching InputControl
            // property.
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            this.InputControl.FontFamily = newValue;
        }

        /// <summary>
        /// 文字フォントサイズ変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnFontSizeChanging(double oldValue, double newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // The size is pushed to the control before the cell's own field changes. A handler on
            // the control that reads back from the cell would still see the old size.
            this.InputControl.FontSize = newValue;
        }

        /// <summary>
        /// 太字フラグ変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnIsBoldChanging(bool oldValue, bool newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // Writes the new bold flag directly to the control after the loading and null checks.
            this.InputControl.IsBold = newValue;
        }

        /// <summary>
        /// 斜体フラグ変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnIsItalicChanging(bool oldValue, bool newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // Writes the new italic flag directly to the control after the loading and null
            // checks.
            this.InputControl.IsItalic = newValue;
        }

        /// <summary>
        /// 下線フラグ変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnIsUnderlineChanging(bool oldValue, bool newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // Writes the new underline flag directly to the control after the loading and null
            // checks.
            this.InputControl.IsUnderline = newValue;
        }

        /// <summary>
        /// 垂直揃え設定変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnVerticalAlignmentChanging(VerticalAlignment oldValue, VerticalAlignment newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // The enum value is passed through unchanged to the control.
            this.InputControl.VerticalAlignment = newValue;
        }

        /// <summary>
        /// 水平揃え設定変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnHorizontalAlignmentChanging(HorizontalAlignment oldValue, HorizontalAlignment newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // The enum value is passed through unchanged to the control.
            this.InputControl.HorizontalAlignment = newValue;
        }

        /// <summary>
        /// 文字色変更前に呼び出されます。
        /// </summary>
        /// <param name="oldValue">古い値</param>
        /// <param name="newValue">新しい値</param>
        protected virtual void OnForegroundChanging(Brush oldValue, Brush newValue)
        {
            if (IsLoading)
            {
                return;
            }

            if (this.InputControl == null)
            {
                return;
            }

            // The same Brush instance is handed to the control, so the cell and the control hold
            // one object.
            this.InputControl.Foreground = newValue;
        }

        /// <summary>
        /// 源泉が０の時に非表示変更時に呼び出されます。
        /// </summary>
        protected virtual void OnHideIfGensenEmptyChanged()
        {
            // Called after the field is stored, so this.HideIfGensenEmpty already holds the new
            // value.
            if (IsLoading)
            {
                return;
            }

            IData data = this.InputControl as IData;

            if (data != null)
            {
                // The value reaches only controls that implement IData. For any other control, the
                // setting lives on the cell alone.
                data.HideIfGensenEmpty = this.HideIfGensenEmpty;
            }
        }

        /// <summary>
        /// 1ページのみの時に呼び出されます。
        /// </summary>
        protected virtual void OnIsFirstPageOnlyChanged()
        {
            if (this.IsLoading)
            {
                return;
            }

            // Only controls that implement ILayout receive the page flag.
            ILayout layout = this.InputControl as ILayout;

            if (layout != null)
            {
                layout.IsFirstPageOnly = this.IsFirstPageOnly;
            }
        }

        /// <summary>
        /// 最終ページのみの時に呼び出されます。
        /// </summary>
        protected virtual void OnIsLastPageOnlyChanged()
        {
            if (this.IsLoading)
            {
                return;
            }

            // Only controls that implement ILayout receive the page flag.
            ILayout layout = this.InputControl as ILayout;

            if (layout != null)
            {
                layout.IsLastPageOnly = this.IsLastPageOnly;
            }
        }

        /// <summary>
        /// 背景色にテーマを使用するかどうか変更された時に呼び出されます。
        /// </summary>
        protected virtual void OnIsUseBackgroundThemeChanged()
        {
            if (this.IsLoading)
            {
                return;
            }

            // Only controls that implement IBackground receive the theme flag.
            IBackground background = this.InputControl as IBackground;

            if (background != null)
            {
                background.IsUseBackgroundTheme = this.IsUseBackgroundTheme;
            }
        }

        /// <summary>
        /// フォントにテーマを使用するかどうか変更された時に呼び出されます。
        /// </summary>
        protected virtual void OnIsUseFontThemeChanged()
        {
            if (this.IsLoading)
            {
                return;
            }

            // Only controls that implement ITextStyle receive the theme flag.
            ITextStyle style = this.InputControl as ITextStyle;

            if (style != null)
            {
                style.IsUseFontTheme = this.IsUseFontTheme;
            }
        }

        /// <summary>
        /// 入力コントロール変更時に呼び出されます。
        /// </summary>
        protected virtual void OnInputControlChanged()
        {
            // A new control that is a FormEditChildViewModel is attached as a child of this cell.
            // A null control skips this step and then returns at the IData check below.
            if (this.InputControl is FormEditChildViewModel)
            {
                this.InitializeChild(this.InputControl as FormEditChildViewModel);
            }

            IData data = this.InputControl as IData;

            if (data == null)
            {
                return;
            }

            // IsLoading is raised so that copying DisplayString from the control does not push it
            // back through OnDisplayStringChanging. IsLoading is left false afterwards, whatever
            // its value was before the call.
            this.IsLoading = true;
            this.DataType = data.DataType;
            this.DisplayString = data.DisplayString;
            // Every IData control given to a cell is marked as being inside a container.
            this.InputControl.IsInContainer = true;
            this.IsLoading = false;
        }

        /// <summary>
        /// 文字フォント、文字色、配置設定を初期設定にします。
        /// </summary>
        private void InitializeFontColorAlignment()
        {
            // These are the defaults: the font family named MS Mincho, size 12, no bold, italic or
            // underline, black text on a transparent background, aligned left and top. Both
            // callers run this with IsLoading true, so the control is not touched.
            this.FontFamily = new System.Windows.Media.FontFamily("MS Mincho");
            this.FontSize = 12;
            this.IsBold = false;
            this.IsItalic = false;
            this.IsUnderline = false;
            this.Foreground = Brushes.Black;
            this.Background = Brushes.Transparent;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// オブジェクトの保持するリソースを解放します。
        /// </summary>
        protected override void OnDispose()
        {
            // The base class releases its resources first. The cell then disposes a control that
            // implements IDisposable before letting go of it.
            base.OnDispose();

            if (this.InputControl != null)
            {
                IDisposable disposable = this.InputControl as IDisposable;

                if (disposable != null)
                {
                    disposable.Dispose();
                }

                // Clearing through the property runs OnInputControlChanged with null. That hook
                // returns without work because null is neither a FormEditChildViewModel nor IData,
                // and then a change notification is raised.
                this.InputControl = null;
            }

            // Column, row and row layout are cleared through their fields, so no change
            // notifications are raised and OnRowChanging does not run.
            this._column = null;
            this._row = null;
            this._tableRowLayout = null;

            IDisposable obj = this._inputControl as IDisposable;

            if (obj != null)
            {
                obj.Dispose();
            }
        }
    }
}
