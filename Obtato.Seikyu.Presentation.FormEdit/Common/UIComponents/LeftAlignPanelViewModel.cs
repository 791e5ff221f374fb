/*
 * A view model for a form panel that holds an ordered list of child items alongside its own
 * background, border, line and text styles, and converts that state to and from a LeftAlignPanel
 * model. Initialize fills in defaults for a new panel, Load rebuilds the styles and child view
 * models from an existing model, and Save writes them back, saving each child first. The
 * constructor subscribes to the child collection, so every add, remove or move recomputes the
 * summed child width and the joined display text. The drop, remove and move commands wrap their
 * change in the parent page's begin and end record-changes commands, and OnDispose detaches the
 * handler before disposing and clearing the children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Seikyu.BizLogic.Undo;
using ICommand = System.Windows.Input.ICommand;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 左寄せパネルのViewModel
    /// </summary>
    public class LeftAlignPanelViewModel : FormItemViewModel

        , IBackground
        , IBoxBorder
        , ILineStyle
        , ITextStyle
        , IData
    {
        /// <summary>
        /// 文書上の表示
        /// </summary>
        private string _dataType;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _dataTypeChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.DataType);

        /// <summary>
        /// 表示用文字列
        /// </summary>
        private string _displayString;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _displayStringChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.DisplayString);

        /// <summary>
        /// 背景色
        /// </summary>
        private Brush _background;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _backgroundChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.Background);

        /// <summary>
        /// 枠の線
        /// </summary>
        private BoxBorderArgsViewModel _boxBorder;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _boxBorderChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.BoxBorder);

        /// <summary>
        /// フォントファミリー
        /// </summary>
        private FontFamily _fontFamily;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _fontFamilyChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.FontFamily);

        /// <summary>
        /// フォントサイズ
        /// </summary>
        private double _fontSize;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _fontSizeChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.FontSize);

        /// <summary>
        /// 太字
        /// </summary>
        private bool _isBold;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isBoldChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsBold);

        /// <summary>
        /// 斜体
        /// </summary>
        private bool _isItalic;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isItalicChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsItalic);

        /// <summary>
        /// 下線
        /// </summary>
        private bool _isUnderline;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUnderlineChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsUnderline);

        /// <summary>
        /// 水平位置
        /// </summary>
        private HorizontalAlignment _horizontalAlignment;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _horizontalAlignmentChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.HorizontalAlignment);

        /// <summary>
        /// 垂直位置
        /// </summary>
        private VerticalAlignment _verticalAlignment;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _verticalAlignmentChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.VerticalAlignment);

        /// <summary>
        /// 文字色
        /// </summary>
        private Brush _foreground;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _foregroundChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.Foreground);

        /// <summary>
        /// 背景色テーマ色の利用
        /// </summary>
        private bool _isUseBackgroundTheme;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsUseBackgroundTheme);

        /// <summary>
        /// フォントテーマ色の利用
        /// </summary>
        private bool _isUseFontTheme;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUseFontThemeChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsUseFontTheme);

        /// <summary>
        /// 背景スタイルの利用可否
        /// </summary>
        private bool _isUseBackground = true;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUseBackgroundChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsUseBackground);

        /// <summary>
        /// 罫線スタイルの利用可否
        /// </summary>
        private bool _isUseLine = true;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUseLineChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsUseLine);

        /// <summary>
        /// 線スタイル
        /// </summary>
        private LineArgsViewModel _lineArgs;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _lineArgsChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.LineArgs);

        /// <summary>
        /// テキストスタイルの利用可否
        /// </summary>
        private bool _isUseTextStyle = true;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUseTextStyleChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.IsUseTextStyle);

        /// <summary>
        /// 編集時の設定画面での幅
        /// </summary>
        private double _widthInEditMode;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _widthInEditModeChangeArgs
            = ObservableHelper.CreateArgs<LeftAlignPanelViewModel>(x => x.WidthInEditMode);

        /// <summary>
        /// 含むアイテムのコレクション
        /// (このコレクションを変更してはならない)
        /// </summary>
        private readonly ObservableCollection<LayoutControlViewModel> _controls
            = new ObservableCollection<LayoutControlViewModel>();

        /// <summary> ツールボックスからのドロップを受けたコマンド </summary>
        private ICommand _toolDroppedCommand;

        /// <summary> 要素除去時のコマンド </summary>
        private ICommand _removeCommand;

        /// <summary> 左へ移動するコマンド </summary>
        private ICommand _moveToLeftCommand;

        /// <summary> 右へ移動するコマンド </summary>
        private ICommand _moveToRightCommand;

        /// <summary> 削除するコマンド </summary>
        private ICommand _deleteCommand;

        /// <summary>
        /// 項目非表示判定使用可否
        /// </summary>
        private bool _isUseHideIfGensenEmpty = true;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _isUseHideIfGensenEmptyChangeArgs
            = ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseHideIfGensenEmpty);

        /// <summary>
        /// 項目非表示判定値
        /// </summary>
        private bool _hideIfGensenEmpty;

        /// <summary> PropertyChanged用引数 </summary>
        private static readonly PropertyChangedEventArgs _hideIfGensenEmptyChangeArgs
            = ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.HideIfGensenEmpty);

        #region プロパティ

        /// <summary>
        /// 文書上の表示
        /// </summary>
        public string DataType
        {
            get { return _dataType; }
            set
            {
                // String inequality compares contents, so assigning equal text raises no
                // PropertyChanged; every setter in this class follows the same pattern of
                // notifying only on a real change.
                if (_dataType != value)
                {
                    _dataType = value;
                    NotifyPropertyChanged(_dataTypeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 表示用文字列
        /// </summary>
        public string DisplayString
        {
            get { return _displayString; }
            set
            {
                if (_displayString != value)
                {
                    _displayString = value;
                    NotifyPropertyChanged(_displayStringChangeArgs);
                }
            }
        }

        /// <summary>
        /// 含むアイテムのコレクション
        /// (このコレクションを変更してはならない)
        /// </summary>
        [Hierarchy(StatusType = TargetType.List, IsListOrder = true)]
        public ObservableCollection<LayoutControlViewModel> Controls
        {
            // Always returns the one collection created with the object, so the CollectionChanged
            // subscription made in the constructor stays attached for the panel's whole life.
            get { return _controls; }
        }

        /// <summary>
        /// 背景色
        /// </summary>
        public Brush Background
        {
            get { return _background; }
            set
            {
                if (_background != value)
                {
                    _background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }

        /// <summary>
        /// 枠の線
        /// </summary>
        public BoxBorderArgsViewModel BoxBorder
        {
            get { return _boxBorder; }
            set
            {
                if (_boxBorder != value)
                {
                    _boxBorder = value;
                    NotifyPropertyChanged(_boxBorderChangeArgs);
                }
            }
        }

        /// <summary>
        /// フォントファミリー
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (_fontFamily != value)
                {
                    _fontFamily = value;
                    NotifyPropertyChanged(_fontFamilyChangeArgs);
                }
            }
        }

        /// <summary>
        /// フォントサイズ
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                // With doubles, NaN compares unequal to itself, so assigning NaN raises a
                // notification every time.
                if (_fontSize != value)
                {
                    _fontSize = value;
                    NotifyPropertyChanged(_fontSizeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 太字
        /// </summary>
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                if (_isBold != value)
                {
                    _isBold = value;
                    NotifyPropertyChanged(_isBoldChangeArgs);
                }
            }
        }

        /// <summary>
        /// 斜体
        /// </summary>
        public bool IsItalic
        {
            get { return _isItalic; }
            set
            {
                if (_isItalic != value)
                {
                    _isItalic = value;
                    NotifyPropertyChanged(_isItalicChangeArgs);
                }
            }
        }

        /// <summary>
        /// 下線
        /// </summary>
        public bool IsUnderline
        {
            get { return _isUnderline; }
            set
            {
                if (_isUnderline != value)
                {
                    _isUnderline = value;
                    NotifyPropertyChanged(_isUnderlineChangeArgs);
                }
            }
        }

        /// <summary>
        /// 水平位置
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get { return _horizontalAlignment; }
            set
            {
                if (_horizontalAlignment != value)
                {
                    _horizontalAlignment = value;
                    NotifyPropertyChanged(_horizontalAlignmentChangeArgs);
                }
            }
        }

        /// <summary>
        /// 垂直位置
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            set
            {
                if (_verticalAlignment != value)
                {
                    _verticalAlignment = value;
                    NotifyPropertyChanged(_verticalAlignmentChangeArgs);
                }
            }
        }

        /// <summary>
        /// 文字色
        /// </summary>
        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                if (_foreground != value)
                {
                    _foreground = value;
                    NotifyPropertyChanged(_foregroundChangeArgs);
                }
            }
        }

        /// <summary>
        /// 背景色テーマ色の利用
        /// </summary>
        public bool IsUseBackgroundTheme
        {
            get { return _isUseBackgroundTheme; }
            set
            {
                if (_isUseBackgroundTheme != value)
                {
                    _isUseBackgroundTheme = value;
                    NotifyPropertyChanged(_isUseBackgroundThemeChangeArgs);
                }
            }
        }

        /// <summary>
        /// フォントテーマ色の利用
        /// </summary>
        public bool IsUseFontTheme
        {
            get { return _isUseFontTheme; }
            set
            {
                if (_isUseFontTheme != value)
                {
                    _isUseFontTheme = value;
                    NotifyPropertyChanged(_isUseFontThemeChangeArgs);
                }
            }
        }

        /// <summary>
        /// 配置されているページ
        /// </summary>
        public int PageIndex 
        {
            get
            {
                // Only a PageViewModel parent supplies a page number; a null parent or any other
                // type yields 0.
                var page = Parent as PageViewModel;
                return (page == null) ? 0 : page.PageIndex;
            }
        }

        /// <summary>
        /// 背景スタイルの利用可否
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

        /// <summary>
        /// 罫線スタイルの利用可否
        /// </summary>
        public bool IsUseLine
        {
            get { return _isUseLine; }
            set
            {
                if (_isUseLine != value)
                {
                    _isUseLine = value;
                    NotifyPropertyChanged(_isUseLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// 線スタイル
        /// </summary>
        public LineArgsViewModel LineArgs
        {
            get { return _lineArgs; }
            set
            {
                if (_lineArgs != value)
                {
                    _lineArgs = value;
                    NotifyPropertyChanged(_lineArgsChangeArgs);
                }
            }
        }

        /// <summary>
        /// テキストスタイルの利用可否
        /// </summary>
        public bool IsUseTextStyle
        {
            get
            {
                return _isUseTextStyle;
            }
            set
            {
                if (_isUseTextStyle != value)
                {
                    _isUseTextStyle = value;
                    NotifyPropertyChanged(_isUseTextStyleChangeArgs);
                }
            }
        }

        /// <summary>
        /// 編集時の設定画面での幅
        /// </summary>
        public double WidthInEditMode
        {
            get { return _widthInEditMode; }
            // Private setter: only RecalcWidthInEditMode writes this value, and it does so on
            // every change to Controls.
            private set
            {
                if (_widthInEditMode != value)
                {
                    _widthInEditMode = value;
                    NotifyPropertyChanged(_widthInEditModeChangeArgs);
                }
            }
        }

        #endregion // プロパティ

        #region IData の実装

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="controlType">コントロールの種別</param>
        public override void Initialize(LayoutControlType controlType)
        {
            // The base runs first, and the DataType line below reads the LayoutControlType
            // property rather than the controlType parameter, so it relies on the state the base
            // leaves behind.
            base.Initialize(controlType);

            // 表示名
            DataType = LayoutControlTypeHelper.ToDisplayString(LayoutControlType);

            // 文字列
            DisplayString = string.Empty;

            // 背景色
            Background = Brushes.Transparent;

            // 線のスタイル
            LineArgs = CreateLineArgs();

            // 枠の線
            BoxBorder = CreateBoxBorder();

            // フォントファミリー
            FontFamily = new FontFamily("MS Mincho");

            // フォントサイズ
            FontSize = 12.0;

            // 太字
            IsBold = false;

            // 斜体
            IsItalic = false;

            // 下線
            IsUnderline = false;

            // 文字色
            Foreground = Brushes.Black;

            // 水平配置
            HorizontalAlignment = HorizontalAlignment.Left;

            // 垂直配置
            VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// 状態を保存
        /// </summary>
        public override void Save()
        {
            // モデルの作成
            if (Model == null)
                _model = new LeftAlignPanel();

            // ベース親クラスにも保存処理を呼ぶ
            base.Save();

            // モデルデータをキャスト
            var model = Model as LeftAlignPanel;
            // Model is created above only when null; if it exists but is not a LeftAlignPanel, the
            // base save still runs but none of the panel-specific values below are written.
            // Everything below dereferences BoxBorder and FontFamily, so Initialize or Load must
            // have run first.
            if (model == null)
                return;

            // 高さ
            model.Height = Height;

            // 幅
            model.Width = Width;

            // 背景色
            model.Background = BrushHelper.ToColorInfo(Background);

            // 左辺の線
            model.LeftLine = LineArgsViewModelHelper.ToLine(BoxBorder.LeftLineArgs);

            // 上辺の線
            model.TopLine = LineArgsViewModelHelper.ToLine(BoxBorder.TopLineArgs);

            // 右辺の線
            model.RightLine = LineArgsViewModelHelper.ToLine(BoxBorder.RightLineArgs);

            // 下辺の線
            model.BottomLine = LineArgsViewModelHelper.ToLine(BoxBorder.ButtomLineArgs);

            // 左上の角丸の線 (取り消し);
            model.LeftTopArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.TopLeftCornerLineArgs);

            // 右上の角丸の線 (取り消し);
            model.RightTopArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.TopRightCornerLineArgs);

            // 右下の角丸の線 (取り消し);
            model.RightBottomArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.ButtomRightCornerLineArgs);

            // 左下の角丸の線 (取り消し);
            model.LeftBottomArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.ButtomLeftCornerLineArgs);

            // フォントファミリー
            model.FontName = FontFamily.Source;
            
            // フォントサイズ
            model.FontSize = FontSize;
            
            // 太字
            model.IsBold = IsBold;
            
            // 斜体
            model.IsItalic = IsItalic;
            
            // 下線
            model.IsUnderline = IsUnderline;
            
            // 水平配置
            model.HorizontalAlignment = HorizontalAlignment;
            
            // 垂直配置
            model.VerticalAlignment = VerticalAlignment;
            
            // 文字色
            model.Color = BrushHelper.ToColorInfo(Foreground);

            // 背景色テーマ色の利用
            model.UseBackgroundTheme = IsUseBackgroundTheme;

            // フォントテーマ色の利用
            model.UseFontTheme = IsUseFontTheme;

            // 項目非表示判定
            model.HideIfGensenEmpty = HideIfGensenEmpty;

            // A new list on every save, so the model's children always match the current Controls
            // in order, and items removed from the panel do not linger from an earlier save.
            model.Controls = new ObservableCollection<FormTextBoxBase>();

            // 各内容
            foreach (var item in Controls)
            {
                // Each child saves before its Model is read, so the model added below holds that
                // child's current state.
                item.Save();

                // Children whose Model is not a FormTextBoxBase are saved but left out of the
                // panel model's list.
                var control = item.Model as FormTextBoxBase;
                if (control != null)
                    model.Controls.Add(control);
            }
        }

        /// <summary>
        /// 表示用文字列を作成
        /// </summary>
        public void UpdateDisplayString()
        {
            // Joins the non-empty display strings of the IInputtable children, each prefixed with
            // one space; children that are not IInputtable or have empty text are skipped.
            // Example: texts "A", "" and "B" build " A B", and dropping the first character gives
            // "A B". With no qualifying children the result is an empty string.
            var builder = new System.Text.StringBuilder();

            foreach (var control in Controls)
            {
                var inputtable = control as IInputtable;
                if (inputtable != null && !string.IsNullOrEmpty(inputtable.DisplayString))
                    builder.AppendFormat("{0}{1}", " ", inputtable.DisplayString);
            }

            // 先頭の空白を消す
            if (builder.Length > 0)
                builder.Remove(0, 1);

            // Called from the collection handler, so the text follows every add, remove and
            // reorder of the children.
            DisplayString = builder.ToString();
        }

        #endregion // IData の実装

        #region 内部アクセス

        /// <summary>
        /// 読込処理
        /// </summary>
        protected override void Load()
        {
            // The base load runs before anything here, and the cast below skips all panel-specific
            // loading when the model is not a LeftAlignPanel.
            base.Load();

            var model = Model as Obtato.Seikyu.Model.LeftAlignPanel;
            if (model == null)
                return;

            // 含むアイテム
            if (model.Controls.Count > 0)
            {

                // model.Controls must be non-null because its Count is read above. Each child gets
                // the common setup (IsInContainer for inputtable items) before its model is
                // attached, and each Add fires CollectionChanged, so width and display text are
                // recomputed once per loaded child. The loop appends and does not clear Controls
                // first.
                foreach (var item in model.Controls)
                {
                    // Model から ViewModel に
                    var viewModel = item.ToViewModel();

                    // 共通設定
                    InitializeChild(viewModel);

                    // モデルを系統ごと入れ替える
                    viewModel.Model = item;

                    // コレクションに追加
                    Controls.Add(viewModel);
                }
            }

            // レイアウト設置ツール
            LayoutControlType = LayoutControlType.LeftAlignPanel;

            // 高さ
            Height = model.Height;

            // 幅
            Width = model.Width;

            // 背景色
            Background = ColorInfoHelper.ToBrush(model.Background);

            // 線のスタイル
            LineArgs = CreateLineArgs();

            // 枠の線
            BoxBorder = new BoxBorderArgsViewModel();

            // 左辺の線
            BoxBorder.LeftLineArgs = LineHelper.ToLineArgsViewModel(model.LeftLine);

            // 上辺の線
            BoxBorder.TopLineArgs = LineHelper.ToLineArgsViewModel(model.TopLine);

            // 右辺の線
            BoxBorder.RightLineArgs = LineHelper.ToLineArgsViewModel(model.RightLine);

            // 下辺の線
            BoxBorder.ButtomLineArgs = LineHelper.ToLineArgsViewModel(model.BottomLine);

            // 左上の角丸の線 (取り消し);
            BoxBorder.TopLeftCornerLineArgs = LineHelper.ToLineArgsViewModel(model.LeftTopArcLine);

            // 右上の角丸の線 (取り消し);
            BoxBorder.TopRightCornerLineArgs = LineHelper.ToLineArgsViewModel(model.RightTopArcLine);

            // 右下の角丸の線 (取り消し);
            BoxBorder.ButtomRightCornerLineArgs = LineHelper.ToLineArgsViewModel(model.RightBottomArcLine);

            // 左下の角丸の線 (取り消し);
            BoxBorder.ButtomLeftCornerLineArgs = LineHelper.ToLineArgsViewModel(model.LeftBottomArcLine);

            // フォントファミリー
            FontFamily = new FontFamily(model.FontName);

            // フォントサイズ
            FontSize = model.FontSize;

            // 太字
            IsBold = model.IsBold;

            // 斜体
            IsItalic = model.IsItalic;

            // 下線
            IsUnderline = model.IsUnderline;

            // 水平配置
            HorizontalAlignment = model.HorizontalAlignment;

            // 垂直配置
            VerticalAlignment = model.VerticalAlignment;

            // 文字色
            Foreground = ColorInfoHelper.ToBrush(model.Color);

            // フォントテーマ色の利用
            IsUseFontTheme = model.UseFontTheme;

            // 背景色テーマ色の利用
            IsUseBackgroundTheme = model.UseBackgroundTheme;

            // 項目非表示判定
            HideIfGensenEmpty = model.HideIfGensenEmpty;

            // 文書上の表示
            DataType = LayoutControlTypeHelper.ToDisplayString(LayoutControlType);
        }

        /// <summary>
        /// 親情報が変更された時の呼出し
        /// </summary>
        protected override void OnParentContentChanged()
        {
            // After the base handles a parent content change, the common child setup is rerun for
            // every item already in the panel.
            base.OnParentContentChanged();

            // 含むアイテム
            InitializeControls();
        }

        /// <summary>
        /// Childの初期化 (共通部分)
        /// </summary>
        /// <param name="child">親子関係の子</param>
        protected override void InitializeChild(FormEditChildViewModel child)
        {
            // Inputtable children are flagged as living inside a container; other children get
            // only the base setup.
            base.InitializeChild(child);

            // 入力系
            var inputtable = child as IInputtable;
            if (inputtable != null)
                inputtable.IsInContainer = true;
        }

        /// <summary>
        /// 含むアイテムを初期化
        /// </summary>
        private void InitializeControls()
        {
            // Goes through InitializeChild for each item so the same rules apply here as for
            // children added during Load.
            foreach (var control in Controls)
                InitializeChild(control);
        }

        /// <summary>
        /// 各線スタイルを作成
        /// </summary>
        /// <returns>各線スタイル</returns>
        private BoxBorderArgsViewModel CreateBoxBorder()
        {
            // Default border for a new panel: the four sides are solid black, there is no vertical
            // line, and the four corners use LineType.No. Load does not use this method; it builds
            // the border from the model's eight saved lines.
            var borderArgs = new BoxBorderArgsViewModel();

            // A factory rather than one shared object, so each side gets its own LineArgsViewModel
            // and editing one side cannot change another.
            Func<LineArgsViewModel> createDefArgs = () =>
                new LineArgsViewModel()
                {
                    LineBrush = Brushes.Black,
                    LineType = LineType.Solid
                };

            // Corner arcs default to LineType.No, so by default only the four straight sides are
            // drawn.
            Func<LineArgsViewModel> createAcrArgs = () =>
                new LineArgsViewModel()
                {
                    LineBrush = Brushes.Black,
                    LineType = LineType.No
                };

            // 各線
            borderArgs.LeftLineArgs = createDefArgs();
            borderArgs.TopLineArgs = createDefArgs();
            borderArgs.RightLineArgs = createDefArgs();
            borderArgs.ButtomLineArgs = createDefArgs();

            // 縦線があるもの
            borderArgs.VerticalLineArgs = null;

            // 各角丸 (取り消し)
            borderArgs.TopLeftCornerLineArgs = createAcrArgs();
            borderArgs.TopRightCornerLineArgs = createAcrArgs();
            borderArgs.ButtomRightCornerLineArgs = createAcrArgs();
            borderArgs.ButtomLeftCornerLineArgs = createAcrArgs();

            return borderArgs;
        }

        /// <summary>
        /// 線スタイルを作成
        /// </summary>
        /// <returns>線スタイル</returns>
        private LineArgsViewModel CreateLineArgs()
        {
            // Solid black; used by both Initialize and Load, so LineArgs always starts from this
            // default and is never read from or written to the model here.
            return new LineArgsViewModel()
                   {
                       LineBrush = Brushes.Black,
                       LineType = LineType.Solid,
                   };
        }

        /// <summary>
        /// 編集時の設定画面での幅を計算
        /// </summary>
        private void RecalcWidthInEditMode()
        {
            // Adds up the Width of the children that are FormItemViewModel; other children add
            // nothing. Example: children 100 and 80 wide give 180, and an empty panel gives 0.
            double currentWidth = 0;

            foreach (var child in Controls.OfType<FormItemViewModel>())
                currentWidth += child.Width;

            WidthInEditMode = currentWidth;
        }

        #endregion // 内部アクセス

        #region コマンド

        /// <summary>
        /// ツールボックスからのドロップを受けたコマンド
        /// </summary>
        public ICommand ToolDroppedCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance; the other command properties below work the same way.
                if (_toolDroppedCommand != null)
                    return _toolDroppedCommand;

                return _toolDroppedCommand = 
                        new SimpleCommand<object, EventToCommandArgs>(OnToolDropped);
            }
        }

        /// <summary>
        /// ツールボックスからのドロップ
        /// </summary>
        /// <param name="args">ドロップ情報</param>
        private void OnToolDropped(EventToCommandArgs args)
        {
            // A null argument or missing event args ends the drop without any change.
            if (args == null)
                return;

            if (args.EventArgs == null)
                return;

            // ドロップ情報を取得
            var dropInfo = args.EventArgs as LayoutCanvasToolDroppedEventArgs;

            // チェック無しで配置
            var control = (InputFormItemViewModel)dropInfo.ViewModel;
            // The code expects drop args of type LayoutCanvasToolDroppedEventArgs carrying an
            // InputFormItemViewModel, since the results are used without a type check. Parent,
            // shared content and the container flag are set directly here, before the item enters
            // Controls and the collection handler reads it.
            control.Parent = this;
            control.ParentContent = ParentContent;
            control.IsInContainer = true;

            // The parent is expected to be a PageViewModel; its begin and end commands bracket the
            // Add, and the remove and move handlers below use the same pattern.
            var page = Parent as PageViewModel;

            page.BeginRecordChangesCommand.Execute(null);

            // コレクションに追加する
            Controls.Add(dropInfo.ViewModel);

            page.EndRecordChangesCommand.Execute(null);
        }

        /// <summary>
        /// 要素除去時のコマンド
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand != null)
                    return _removeCommand;

                return
                    _removeCommand = new SimpleCommand<object, EventToCommandArgs>(OnRemoved);
            }
        }

        /// <summary>
        /// 要素の除去
        /// </summary>
        /// <param name="args">パラメータ</param>
        private void OnRemoved(EventToCommandArgs args)
        {
            if (args == null)
                return;

            // Only LayoutControlViewModelEventArgs with a non-null ViewModel lead to a removal;
            // anything else returns without touching the page.
            var info = args.EventArgs as LayoutControlViewModelEventArgs;
            if (info == null)
                return;

            if (info.ViewModel == null)
                return;

            var page = Parent as PageViewModel;

            // Removing an item that is not in Controls leaves the collection unchanged, but the
            // begin and end commands still run.
            page.BeginRecordChangesCommand.Execute(null);

            // 要素の除去
            Controls.Remove(info.ViewModel);

            page.EndRecordChangesCommand.Execute(null);
        }

        /// <summary>
        /// 左へ移動するコマンド
        /// </summary>
        public ICommand MoveToLeftCommand
        {
            get
            {
                if (_moveToLeftCommand != null)
                    return _moveToLeftCommand;

                return
                    _moveToLeftCommand =
                        new SimpleCommand<LayoutControlViewModel, LayoutControlViewModel>(CanMoveLeft, OnMoveToLeft);
            }
        }

        /// <summary>
        /// 左へ移動できるか
        /// </summary>
        /// <param name="control">対象のコントロール</param>
        /// <returns>判定可能なら true, それ以外は false</returns>
        private bool CanMoveLeft(LayoutControlViewModel control)
        {
            if (control == null)
                return false;

            // The membership check matters: without it IndexOf would return -1, and -1 != 0 would
            // wrongly allow the move.
            if (!Controls.Contains(control))
                return false;

            int index = Controls.IndexOf(control);
            // Only the first item cannot move left. Example: with three items, index 0 gives
            // false, while indexes 1 and 2 give true.
            return index != 0;
        }

        /// <summary>
        /// 左へ移動
        /// </summary>
        /// <param name="control">対象のコントロール</param>
        private void OnMoveToLeft(LayoutControlViewModel control)
        {
            // Repeats the CanMoveLeft checks, so a call made without consulting CanExecute is
            // still ignored for null, foreign or first items.
            if (control == null)
                return;

            if (!Controls.Contains(control))
                return;

            int index = Controls.IndexOf(control);
            if (index == 0)
                return;

            var page = Parent as PageViewModel;

            page.BeginRecordChangesCommand.Execute(null);

            // Swaps the item with its left neighbour. Example: [A, B, C] with B at index 1 becomes
            // [B, A, C]. The move fires CollectionChanged, so the display text is rebuilt in the
            // new order.
            Controls.Move(index, index - 1);

            page.EndRecordChangesCommand.Execute(null);
        }

        /// <summary>
        /// 右へ移動するコマンド
        /// </summary>
        public ICommand MoveToRightCommand
        {
            get
            {
                if (_moveToRightCommand != null)
                    return _moveToRightCommand;

                return
                    _moveToRightCommand =
                        new SimpleCommand<LayoutControlViewModel, LayoutControlViewModel>(CanMoveRight, OnMoveToRight);
            }
        }

        /// <summary>
        /// 右へ移動できるか
        /// </summary>
        /// <param name="control">対象のコントロール</param>
        /// <returns>判定可能なら true, それ以外は false</returns>
        private bool CanMoveRight(LayoutControlViewModel control)
        {
            if (control == null)
                return false;

            if (!Controls.Contains(control))
                return false;

            int index = Controls.IndexOf(control);
            // Only the last item cannot move right. Example: with three items, index 2 (Count - 1)
            // gives false. An empty panel never gets here because the membership check fails
            // first.
            return index != Controls.Count - 1;
        }

        /// <summary>
        /// 右へ移動
        /// </summary>
        /// <param name="control">対象のコントロール</param>
        private void OnMoveToRight(LayoutControlViewModel control)
        {
            if (control == null)
                return;

            if (!Controls.Contains(control))
                return;

            int index = Controls.IndexOf(control);
            // Mirrors CanMoveRight, so the item at Count - 1 stays put even when the command is
            // executed directly.
            if (index == Controls.Count - 1)
                return;

            var page = Parent as PageViewModel;

            page.BeginRecordChangesCommand.Execute(null);

            // Example: [A, B, C] with B at index 1 becomes [A, C, B].
            Controls.Move(index, index + 1);

            page.EndRecordChangesCommand.Execute(null);
        }

        /// <summary>
        /// 削除するコマンド
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand != null)
                    return _deleteCommand;

                return
                    _deleteCommand =
                        new SimpleCommand<object, LayoutControlViewModel>(OnDeleted);
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="control">削除対象</param>
        private void OnDeleted(LayoutControlViewModel control)
        {
            if (control == null)
                return;

            // Removes the item directly, without the page's record-changes commands used by
            // OnRemoved. An item that is not in Controls is ignored by Remove, and a removal still
            // fires the collection handler.
            Controls.Remove(control);
        }

        /// <summary>
        /// 項目非表示判定使用可否
        /// </summary>
        public bool IsUseHideIfGensenEmpty
        {
            // Starts true from its field initializer; this class only stores and reports the
            // value.
            get { return _isUseHideIfGensenEmpty; }
            set
            {
                if (_isUseHideIfGensenEmpty != value)
                {
                    _isUseHideIfGensenEmpty = value;
                    NotifyPropertyChanged(_isUseHideIfGensenEmptyChangeArgs);
                }
            }
        }

        /// <summary>
        /// 項目非表示判定値
        /// </summary>
        public bool HideIfGensenEmpty
        {
            // Copied to the model in Save and read back in Load.
            get { return _hideIfGensenEmpty; }
            set
            {
                if (_hideIfGensenEmpty != value)
                {
                    _hideIfGensenEmpty = value;
                    NotifyPropertyChanged(_hideIfGensenEmptyChangeArgs);
                }
            }
        }

        /// <summary>
        /// インスタンスの破棄時に呼ばれる
        /// </summary>
        protected override void OnDispose()
        {
            if (Controls != null)
            {
                // The handler is detached before Clear, so emptying the collection does not rerun
                // the width and text recalculation on an object being torn down.
                Controls.CollectionChanged -= Controls_CollectionChanged;
                // Each child is disposed before the list is cleared, because after Clear the panel
                // no longer holds any reference to them.
                foreach (var child in Controls)
                    child.Dispose();
                Controls.Clear();
            }

            // The base disposal runs last, after the children are gone.
            base.OnDispose();
        }
        #endregion // コマンド

        #region イベント
        
        /// <summary>
        /// 要素数変更の通知
        /// </summary>
        void Controls_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // サイズの再計算
            RecalcWidthInEditMode();

            // 表示用文字列
            UpdateDisplayString();
        }

        #endregion

        public LeftAlignPanelViewModel()
        {
            // The collection exists before the constructor body runs because of its field
            // initializer. Subscribing here means every later change, including the adds made by
            // Load and by drops, keeps WidthInEditMode and DisplayString current.
            Controls.CollectionChanged += Controls_CollectionChanged;
        }
    }
}
