/*
 * Holds the editable state that input-type layout items share: size, background, an eight-part box
 * border, font, alignment, colors and theme flags. It also moves that state between the view and
 * the underlying model. Every property setter compares the new value with the stored one and
 * raises change notification only when they differ, using a static PropertyChangedEventArgs cached
 * per property. Initialize fills defaults for a newly placed item, while Load and Save copy values
 * from and to the model when it is a TextBoxBase. Changing IsInContainer turns five IsUse flags
 * off when the item is inside a container and back on when it is not.
 */
using System;
using System.Windows.Media;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// TextBoxなどの入力用のコントロールに共通するプロパティを持たせるための抽象クラス
    /// </summary>
    public abstract class InputFormItemViewModel : FormItemViewModel, IInputtable, IData, IBackground, IBoxBorder, ILineStyle, ITextStyle
    {
        /// <summary>
        /// These four flags start true, matching the not-in-container state, because IsInContainer
        /// begins false and OnIsInContainerChanged only runs when it changes; without these initial
        /// values the flags would disagree with IsInContainer until it was first toggled.
        /// </summary>
        private bool _isUseHideIfGensenEmpty = true;
        private bool _isUseBackground = true;
        private bool _isUseLine = true;
        private bool _isUseTextStyle = true;

        #region プロパティ群


        /// <summary>
        /// DataTypeプロパティ
        /// </summary>
        private string _dataType;
        /// <summary>
        /// Initialize sets this to the display text of the layout control type; Load and Save in
        /// this class neither read nor write it.
        /// </summary>
        public string DataType
        {
            get { return _dataType; }
            set
            {
                // The equality check keeps a repeated assignment from raising PropertyChanged;
                // every setter below follows the same compare, store, notify order, so listeners
                // always read the new value.
                if (_dataType != value)
                {
                    _dataType = value;
                    NotifyPropertyChanged(_dataTypeChangeArgs);
                }
            }
        }
        /// <summary>
        /// Built once per type from the property expression and reused for every notification
        /// instead of allocating new event args each time.
        /// </summary>
        private static PropertyChangedEventArgs _dataTypeChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.DataType);


        /// <summary>
        /// IsUseHideIfGensenEmptyプロパティ
        /// </summary>
        public bool IsUseHideIfGensenEmpty
        {
            // Not written by Save or read by Load; OnIsInContainerChanged sets it to the opposite
            // of IsInContainer.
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
        private static PropertyChangedEventArgs _isUseHideIfGensenEmptyChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseHideIfGensenEmpty);


        /// <summary>
        /// HideIfGensenEmptyプロパティ
        /// </summary>
        private bool _hideIfGensenEmpty;
        /// <summary>
        /// Persisted as the model's HideIfGensenEmpty by Save and read back by Load; Initialize
        /// leaves it at its field default of false.
        /// </summary>
        public bool HideIfGensenEmpty
        {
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
        private static PropertyChangedEventArgs _hideIfGensenEmptyChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.HideIfGensenEmpty);


        /// <summary>
        /// IsInContainerプロパティ
        /// </summary>
        private bool _isInContainer;
        public bool IsInContainer
        {
            get { return _isInContainer; }
            set
            {
                if (_isInContainer != value)
                {
                    _isInContainer = value;
                    // The hook runs before the notification, so a listener reacting to
                    // IsInContainer already sees the five IsUse flags updated; swapping these two
                    // lines would let it observe stale flags.
                    OnIsInContainerChanged();
                    NotifyPropertyChanged(_isInContainerChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _isInContainerChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsInContainer);


        /// <summary>
        /// DisplayStringプロパティ
        /// </summary>
        private string _displayString;
        /// <summary>
        /// Initialize clears it to an empty string; Load and Save in this class do not transfer it
        /// to or from the model.
        /// </summary>
        public string DisplayString
        {
            get { return _displayString; }
            set
            {
                if (_displayString != value)
                {
                    _displayString = value;
                    // Derived classes react here before listeners are notified; the base hook does
                    // nothing.
                    OnDisplayStringChanged();
                    NotifyPropertyChanged(_displayStringChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _displayStringChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.DisplayString);


        /// <summary>
        /// Backgroundプロパティ
        /// </summary>
        private Brush _background;
        /// <summary>
        /// Save converts this brush to the model's color info and Load builds a brush back from it,
        /// so only what those helper conversions keep survives a round trip.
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
        private static PropertyChangedEventArgs _backgroundChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.Background);


        /// <summary>
        /// BoxBorderプロパティ
        /// </summary>
        private BoxBorderArgsViewModel _boxBorder;
        /// <summary>
        /// Replacing the whole object notifies here; changing one side inside it goes through the
        /// BoxBorderArgsViewModel itself, not this setter. Save reads all eight parts through this
        /// property, so it must not be null when Save runs.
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
        private static PropertyChangedEventArgs _boxBorderChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.BoxBorder);


        /// <summary>
        /// FontFamilyプロパティ
        /// </summary>
        private FontFamily _fontFamily;
        /// <summary>
        /// Save stores only FontFamily.Source as the model's font name, and Load constructs a new
        /// FontFamily from that name.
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
        private static PropertyChangedEventArgs _fontFamilyChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.FontFamily);


        /// <summary>
        /// FontSizeプロパティ
        /// </summary>
        private double _fontSize;
        /// <summary>
        /// Initialize sets this to 12.0; before Initialize or Load it holds the double default of
        /// 0.
        /// </summary>
        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    NotifyPropertyChanged(_fontSizeChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _fontSizeChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.FontSize);


        /// <summary>
        /// IsBoldプロパティ
        /// </summary>
        private bool _isBold;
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
        private static PropertyChangedEventArgs _isBoldChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsBold);


        /// <summary>
        /// IsItalicプロパティ
        /// </summary>
        private bool _isItalic;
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
        private static PropertyChangedEventArgs _isItalicChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsItalic);


        /// <summary>
        /// IsUnderlineプロパティ
        /// </summary>
        private bool _isUnderline;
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
        private static PropertyChangedEventArgs _isUnderlineChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUnderline);


        /// <summary>
        /// HorizontalAlignmentプロパティ
        /// </summary>
        private HorizontalAlignment _horizontalAlignment;
        /// <summary>
        /// Initialize sets neither alignment property, so a new item keeps the enum's default value
        /// until it is changed or loaded.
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
        private static PropertyChangedEventArgs _horizontalAlignmentChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.HorizontalAlignment);


        /// <summary>
        /// VerticalAlignmentプロパティ
        /// </summary>
        private VerticalAlignment _verticalAlignment;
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
        private static PropertyChangedEventArgs _verticalAlignmentChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.VerticalAlignment);


        /// <summary>
        /// Foregroundプロパティ
        /// </summary>
        private Brush _foreground;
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
        private static PropertyChangedEventArgs _foregroundChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.Foreground);


        /// <summary>
        /// IsUseBackgroundThemeプロパティ
        /// </summary>
        private bool _isUseBackgroundTheme;
        /// <summary>
        /// The two theme flags are only copied to and from the model's UseBackgroundTheme and
        /// UseFontTheme; Initialize leaves both false.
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
        private static PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseBackgroundTheme);


        /// <summary>
        /// IsUseFontThemeプロパティ
        /// </summary>
        private bool _isUseFontTheme;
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
        private static PropertyChangedEventArgs _isUseFontThemeChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseFontTheme);


        private static PropertyChangedEventArgs _isUseBackgroundChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseBackground);


        private static PropertyChangedEventArgs _isUseLineChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseLine);


        private static PropertyChangedEventArgs _isUseTextStyleChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.IsUseTextStyle);

        /// <summary>
        /// Like IsUseLine and IsUseTextStyle, this is view-side state only: Save and Load never
        /// copy it, and OnIsInContainerChanged overwrites it whenever IsInContainer changes.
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
        /// Initialize sets this to false when the parent is a LeftAlignPanelViewModel, but any
        /// later IsInContainer change overwrites that choice with the container rule.
        /// </summary>
        public bool IsUseTextStyle
        {
            get { return _isUseTextStyle; }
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
        /// LineArgsプロパティ
        /// </summary>
        private LineArgsViewModel _lineArgs;
        /// <summary>
        /// Not persisted: both Initialize and Load replace it with a fresh solid black line, so
        /// edits to it are lost on reload.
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
        private static PropertyChangedEventArgs _lineArgsChangeArgs =
            ObservableHelper.CreateArgs<InputFormItemViewModel>(x => x.LineArgs);

        #endregion // プロパティ群

        #region ILayoutItem メンバ

        /// <summary>
        /// 集計領域に置かれる項目との初期化の違いを吸収するために、
        /// 集計領域に置かれる項目においても、必ずこのメソッドをはじめに呼ぶ。
        /// </summary>
        /// <param name="controlType"></param>
        public override void Initialize(LayoutControlType controlType)
        {
            // The base call runs first; the DataType line below reads the LayoutControlType
            // property rather than the controlType argument, so it depends on the base having
            // stored that value.
            base.Initialize(controlType);
            this.Background = Brushes.Transparent;
            // LineArgs and BoxBorder get separate fresh objects, so the default solid line and the
            // eight no-line border parts never share an instance.
            this.LineArgs = CreateLineArgs();
            this.BoxBorder = CreateBoxBorder();
            // With these defaults a new item has a transparent background and plain black MS
            // Mincho text at size 12.0.
            this.FontFamily = new FontFamily("MS Mincho");
            this.FontSize = 12.0;
            this.IsBold = false;
            this.IsItalic = false;
            this.IsUnderline = false;
            this.Foreground = Brushes.Black;
            this.DataType = Helpers.LayoutControlTypeHelper.ToDisplayString(LayoutControlType);
            this.DisplayString = string.Empty;
            // Parent must already be set for this check to take effect; with a null Parent the
            // is-test is false and text style stays enabled. Example: an item under a
            // LeftAlignPanelViewModel gets IsUseTextStyle false, while any other parent gives
            // true.
            this.IsUseTextStyle = !(this.Parent is LeftAlignPanelViewModel);
        }

        /// <summary>
        /// Base state is saved first; the text-box fields are written only when the model is a
        /// TextBoxBase, and otherwise Save stops after the base call.
        /// </summary>
        public override void Save()
        {
            base.Save();
            TextBoxBase textBox = this.Model as TextBoxBase;

            if (textBox == null)
                return;

            textBox.Height = Height;
            textBox.Width = Width;
            textBox.Background = Helpers.BrushHelper.ToColorInfo(Background);
            // Each border part maps to one model line: the four sides by name, and each corner to
            // its matching arc line (TopLeftCorner to LeftTopArcLine and so on), exactly mirroring
            // Load. BoxBorder is dereferenced here, so it must be set.
            textBox.LeftLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.LeftLineArgs);
            textBox.TopLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.TopLineArgs);
            textBox.RightLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.RightLineArgs);
            textBox.BottomLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.ButtomLineArgs);
            textBox.LeftTopArcLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.TopLeftCornerLineArgs);
            textBox.RightTopArcLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.TopRightCornerLineArgs);
            textBox.RightBottomArcLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.ButtomRightCornerLineArgs);
            textBox.LeftBottomArcLine = Helpers.LineArgsViewModelHelper.ToLine(BoxBorder.ButtomLeftCornerLineArgs);
            // FontFamily is dereferenced, so it must be set, as Initialize and Load both do.
            textBox.FontName = FontFamily.Source;
            textBox.FontSize = FontSize;
            textBox.IsBold = IsBold;
            textBox.IsItalic = IsItalic;
            textBox.IsUnderline = IsUnderline;
            textBox.HorizontalAlignment = HorizontalAlignment;
            textBox.VerticalAlignment = VerticalAlignment;
            textBox.Color = Helpers.BrushHelper.ToColorInfo(Foreground);
            // This method does not write LineArgs, DataType, DisplayString or the IsUse flags, so
            // they are not stored in the model by it.
            textBox.HideIfGensenEmpty = HideIfGensenEmpty;
            textBox.UseBackgroundTheme = IsUseBackgroundTheme;
            textBox.UseFontTheme = IsUseFontTheme;
        }

        /// <summary>
        /// Mirror of Save: after the base load, a TextBoxBase model is copied field by field into
        /// these properties, and each assignment raises change notification only when the value
        /// differs.
        /// </summary>
        protected override void Load()
        {
            base.Load();

            TextBoxBase textBox = this.Model as TextBoxBase;

            if (textBox == null)
                return;

            Height = textBox.Height;
            Width = textBox.Width;
            Background = Helpers.ColorInfoHelper.ToBrush(textBox.Background);
            // LineArgs has no model counterpart, so it is reset to the solid black default rather
            // than restored.
            LineArgs = CreateLineArgs();
            // A new BoxBorderArgsViewModel is filled part by part rather than the old one being
            // reused, so the BoxBorder change notification fires before its parts are assigned
            // from the model.
            BoxBorder = new BoxBorderArgsViewModel();
            BoxBorder.LeftLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.LeftLine);
            BoxBorder.TopLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.TopLine);
            BoxBorder.RightLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.RightLine);
            BoxBorder.ButtomLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.BottomLine);
            BoxBorder.TopLeftCornerLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.LeftTopArcLine);
            BoxBorder.TopRightCornerLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.RightTopArcLine);
            BoxBorder.ButtomRightCornerLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.RightBottomArcLine);
            BoxBorder.ButtomLeftCornerLineArgs = Helpers.LineHelper.ToLineArgsViewModel(textBox.LeftBottomArcLine);
            FontFamily = new FontFamily(textBox.FontName);
            FontSize = textBox.FontSize;
            IsBold = textBox.IsBold;
            IsItalic = textBox.IsItalic;
            IsUnderline = textBox.IsUnderline;
            HorizontalAlignment = textBox.HorizontalAlignment;
            VerticalAlignment = textBox.VerticalAlignment;
            Foreground = Helpers.ColorInfoHelper.ToBrush(textBox.Color);
            HideIfGensenEmpty = textBox.HideIfGensenEmpty;
            IsUseFontTheme = textBox.UseFontTheme;
            IsUseBackgroundTheme = textBox.UseBackgroundTheme;
        }

        #endregion

        #region プロパティ変更通知

        /// <summary>
        /// DisplayStringが変更された時に呼ばれる
        /// </summary>
        protected virtual void OnDisplayStringChanged()
        {
        }

        /// <summary>
        /// IsInContainerが変更された時に呼ばれる
        /// </summary>
        protected virtual void OnIsInContainerChanged()
        {
            // Example: IsInContainer becoming true sets IsUseBackground, IsUseLine,
            // IsUseTextStyle, IsUseLayout and IsUseHideIfGensenEmpty all to false, and becoming
            // false sets all five back to true. An override that does not call the base drops this
            // behavior.
            if (IsInContainer)
            {
                this.IsUseBackground = false;
                this.IsUseLine = false;
                this.IsUseTextStyle = false;
                this.IsUseLayout = false;
                this.IsUseHideIfGensenEmpty = false;
            }
            else
            {
                this.IsUseBackground = true;
                this.IsUseLine = true;
                this.IsUseTextStyle = true;
                this.IsUseLayout = true;
                this.IsUseHideIfGensenEmpty = true;
            }
        }

        #endregion

        #region Initialize から呼ばれるメソッド群

        /// <summary>
        /// Does nothing; an instance is not ready for Save until Initialize or Load has run, since
        /// Save dereferences BoxBorder and FontFamily.
        /// </summary>
        protected InputFormItemViewModel()
        {
        }

        /// <summary>
        /// ボックスの全線をブラック、線なしの状態で作成するメソッド
        /// </summary>
        /// <returns>ボックスの辺ごとのLineArgsViewModel</returns>
        private BoxBorderArgsViewModel CreateBoxBorder()
        {
            BoxBorderArgsViewModel boxBorder = new BoxBorderArgsViewModel();
            // The factory returns a new black, no-line LineArgsViewModel on every call, so each of
            // the eight parts gets its own object and editing one side cannot change another.
            Func<LineArgsViewModel> createLineArgs = () => new LineArgsViewModel()
            {
                LineBrush = Brushes.Black,
                LineType = LineType.No
            };
            boxBorder.LeftLineArgs = createLineArgs();
            boxBorder.TopLineArgs = createLineArgs();
            boxBorder.RightLineArgs = createLineArgs();
            boxBorder.ButtomLineArgs = createLineArgs();
            boxBorder.TopLeftCornerLineArgs = createLineArgs();
            boxBorder.TopRightCornerLineArgs = createLineArgs();
            boxBorder.ButtomRightCornerLineArgs = createLineArgs();
            boxBorder.ButtomLeftCornerLineArgs = createLineArgs();
            return boxBorder;
        }

        /// <summary>
        /// ブラック、実線の状態のLineArgsViewModelを作成するメソッド
        /// </summary>
        /// <returns></returns>
        private LineArgsViewModel CreateLineArgs()
        {
            // Called by both Initialize and Load; each call returns a new instance, so no two
            // items share a LineArgs object.
            return new LineArgsViewModel()
            {
                LineBrush = Brushes.Black,
                LineType = LineType.Solid
            };
        }

        #endregion // Initialize から呼ばれるメソッド群
    }
}
