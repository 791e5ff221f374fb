/*
 * Keeps the editable state of a seal-box form item: how many seal places it has, the text
 * orientation, the background, a line style, a box border made of nine line settings, and a
 * collection of child seal view models. Initialize fills in defaults for a new item. Save copies
 * the state into a SalesPersonSealLayout model, creating one when none exists, and Load rebuilds
 * the state from such a model. Assigning Seals pads the collection up to SealCount, and OnDispose
 * releases the border, the child seals and the line style.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 複数印鑑
    /// </summary>
    public class SalesPersonSealsViewModel
        : FormItemViewModel,
          ISeal,
          IBackground,
          IBoxBorder,
          ILineStyle
    {

        /// <summary>
        /// 印鑑箇所
        /// </summary>
        private int _sealCount;
        /// <summary>
        /// 印鑑箇所数変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _sealCountChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.SealCount);
        /// <summary>
        /// 印鑑箇所
        /// </summary>
        public int SealCount
        {
            get
            {
                return _sealCount;
            }
            set
            {
                // Changing SealCount alone adds no seals; the Seals collection is only padded up
                // to the count when Seals itself is assigned.
                if (_sealCount != value)
                {
                    _sealCount = value;
                    NotifyPropertyChanged(_sealCountChangeArgs);
                }
            }
        }

        /// <summary>
        /// 文字列の向き
        /// </summary>
        private StringOrientation _stringOrientation;

        /// <summary>
        /// 文字列の向き変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _stringOrientationChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.StringOrientation);
        /// <summary>
        /// 文字列の向き
        /// </summary>
        public StringOrientation StringOrientation
        {
            get
            {
                return _stringOrientation;
            }
            set
            {
                if (_stringOrientation != value)
                {
                    _stringOrientation = value;
                    NotifyPropertyChanged(_stringOrientationChangeArgs);
                }
            }
        }

        /// <summary>
        /// 背景色を使用するか
        /// </summary>
        private bool _isUseBackground = true;
        /// <summary>
        /// 背景色を使用するか変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _isUseBackgroundChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.IsUseBackground);
        /// <summary>
        /// 背景色を使用するか
        /// </summary>
        public bool IsUseBackground
        {
            get
            {
                return _isUseBackground;
            }
            set
            {
                // The field starts as true, so the background is in use until something sets it to
                // false.
                if (_isUseBackground != value)
                {
                    _isUseBackground = value;
                    NotifyPropertyChanged(_isUseBackgroundChangeArgs);
                }
            }
        }

        /// <summary>
        /// 背景色
        /// </summary>
        private Brush _background;

        /// <summary>
        /// 背景色変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _backgroundChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.Background);
        /// <summary>
        /// 背景色
        /// </summary>
        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                // Brush is compared by reference, so a different Brush instance of the same colour
                // still counts as a change and raises a notification.
                if (_background != value)
                {
                    _background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }

        /// <summary>
        /// テーマの色を使用するか
        /// </summary>
        private bool _isUseBackgroundTheme;

        /// <summary>
        /// テーマの色を使用するか変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.IsUseBackgroundTheme);
        /// <summary>
        /// テーマの色を使用するか
        /// </summary>
        public bool IsUseBackgroundTheme
        {
            get
            {
                return _isUseBackgroundTheme;
            }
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
        /// 線を使用するか
        /// </summary>
        private bool _isUseLine = true;

        /// <summary>
        /// 線を使用するか変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _isUseLineChangeArgs
            = ObservableHelper.CreateArgs<TableContentViewModel>(x => x.IsUseLine);
        /// <summary>
        /// 線を使用するか
        /// </summary>
        public bool IsUseLine
        {
            get
            {
                return _isUseLine;
            }
            set
            {
                // The field starts as true, so lines are drawn by default.
                if (_isUseLine != value)
                {
                    _isUseLine = value;
                    NotifyPropertyChanged(_isUseLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// 枠線
        /// </summary>
        private BoxBorderArgsViewModel _boxBorder;

        /// <summary>
        /// 枠線変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _boxBorderChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.BoxBorder);
        /// <summary>
        /// 枠線
        /// </summary>
        public BoxBorderArgsViewModel BoxBorder
        {
            get
            {
                return _boxBorder;
            }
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
        /// 複数箇所
        /// </summary>
        private ObservableCollection<SalesPersonSealViewModel> _seals;
        /// <summary>
        /// 複数箇所変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _sealsChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.Seals);
        /// <summary>
        /// 複数箇所プロパティ
        /// </summary>
        public ObservableCollection<SalesPersonSealViewModel> Seals
        {
            get
            {
                return _seals;
            }
            set
            {
                if (_seals != value)
                {
                    // OnSealsChanged runs before the notification, so listeners reacting to it
                    // already see the padded collection.
                    _seals = value;
                    OnSealsChanged();
                    NotifyPropertyChanged(_sealsChangeArgs);
                }
            }
        }
        /// <summary>
        /// 複数箇所変更時処理
        /// </summary>
        protected virtual void OnSealsChanged()
        {
            // A null collection is allowed and left as it is; nothing is created in its place.
            if (Seals == null)
            {
                return;
            }

            // Adds new seals until the count reaches SealCount and never removes any. With
            // SealCount 3 and one seal present, two are added; with five present, nothing changes.
            while (Seals.Count < SealCount)
            {
                var item = new SalesPersonSealViewModel();
                // Each new seal is passed to InitializeChild before Add, so that call has already
                // run when the collection reports the new item.
                InitializeChild(item);
                Seals.Add(item);
            }
        }

        /// <summary>
        /// 線スタイル
        /// </summary>
        private LineArgsViewModel _lineArgs;
        /// <summary>
        /// 線スタイル変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _lineArgsChangeArgs
            = ObservableHelper.CreateArgs<SalesPersonSealsViewModel>(x => x.LineArgs);

        /// <summary>
        /// 線スタイル
        /// </summary>
        public LineArgsViewModel LineArgs
        {
            get
            {
                return _lineArgs;
            }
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
        /// 初期化処理
        /// </summary>
        public override void Initialize(LayoutControlType controlType)
        {
            // Defaults for a new item are one seal place, vertical text, a transparent background,
            // a solid black line, and a box with solid sides and corners turned off. Seals is not
            // created here.
            base.Initialize(controlType);
            SealCount = 1;
            StringOrientation = StringOrientation.Vertical;
            Background = Brushes.Transparent;
            LineArgs = CreateLineArgs();
            BoxBorder = CreateBoxBorder();
        }

        public override void Save()
        {
            // The model is created before base.Save so the base class writes its own values into
            // the same object.
            if (Model == null)
            {
                _model = new SalesPersonSealLayout();
            }
            base.Save();

            // When Model is some other layout type, only base.Save has written anything.
            var info = Model as SalesPersonSealLayout;
            if (info == null)
            {
                return;
            }
            // Size, count, orientation and background are copied, and the brush goes through
            // BrushHelper.ToColorInfo. LineArgs is not written; Load rebuilds it instead.
            info.Height = Height;
            info.Width = Width;
            info.Count = SealCount;
            info.StringOrientation = StringOrientation;
            info.Background = BrushHelper.ToColorInfo(Background);

            // All nine border settings are converted with LineArgsViewModelHelper.ToLine, so
            // BoxBorder must already exist, as Initialize and Load create it. Corners map by
            // position, for example TopLeftCorner to LeftTopArcLine, and Load reads back the same
            // pairs.
            info.LeftLine = LineArgsViewModelHelper.ToLine(BoxBorder.LeftLineArgs);
            info.TopLine = LineArgsViewModelHelper.ToLine(BoxBorder.TopLineArgs);
            info.RightLine = LineArgsViewModelHelper.ToLine(BoxBorder.RightLineArgs);
            info.BottomLine = LineArgsViewModelHelper.ToLine(BoxBorder.ButtomLineArgs);
            info.VerticalLine = LineArgsViewModelHelper.ToLine(BoxBorder.VerticalLineArgs);
            info.LeftTopArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.TopLeftCornerLineArgs);
            info.RightTopArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.TopRightCornerLineArgs);
            info.RightBottomArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.ButtomRightCornerLineArgs);
            info.LeftBottomArcLine = LineArgsViewModelHelper.ToLine(BoxBorder.ButtomLeftCornerLineArgs);      
        }

        protected override void Load()
        {
            base.Load();
            // A model of another type keeps the values set by base.Load, and loading stops here.
            var info = Model as SalesPersonSealLayout;
            if (info == null)
            {
                return;
            }
            // The control type is set to CorpSeals for every loaded seal layout, whatever value it
            // had before.
            LayoutControlType = LayoutControlType.CorpSeals;
            Height = info.Height;
            Width = info.Width;
            // Only the count is read; Seals is not rebuilt here, so padding happens when Seals is
            // next assigned.
            SealCount = info.Count;
            StringOrientation = info.StringOrientation;
            Background = ColorInfoHelper.ToBrush(info.Background);


            // The model holds no line style, so it always comes back as the default solid black
            // line from CreateLineArgs.
            LineArgs = CreateLineArgs();

            // A new border object replaces the current one. Each side, the divider and the four
            // corners are converted back with LineHelper.ToLineArgsViewModel, using the same pairs
            // written in Save.
            BoxBorder = new BoxBorderArgsViewModel();
            BoxBorder.LeftLineArgs = LineHelper.ToLineArgsViewModel(info.LeftLine);
            BoxBorder.TopLineArgs = LineHelper.ToLineArgsViewModel(info.TopLine);
            BoxBorder.RightLineArgs = LineHelper.ToLineArgsViewModel(info.RightLine);
            BoxBorder.ButtomLineArgs = LineHelper.ToLineArgsViewModel(info.BottomLine);
            BoxBorder.VerticalLineArgs = LineHelper.ToLineArgsViewModel(info.VerticalLine);
            BoxBorder.TopLeftCornerLineArgs = LineHelper.ToLineArgsViewModel(info.LeftTopArcLine);
            BoxBorder.TopRightCornerLineArgs = LineHelper.ToLineArgsViewModel(info.RightTopArcLine);
            BoxBorder.ButtomRightCornerLineArgs = LineHelper.ToLineArgsViewModel(info.RightBottomArcLine);
            BoxBorder.ButtomLeftCornerLineArgs = LineHelper.ToLineArgsViewModel(info.LeftBottomArcLine);
            // The divider flag is not stored in the model, so it is forced on here, as
            // CreateBoxBorder does for new items.
            BoxBorder.IsUseVerticalLine = true;

        }
        /// <summary>
        /// 枠線作成
        /// </summary>
        /// <returns>枠線</returns>
        private BoxBorderArgsViewModel CreateBoxBorder()
        {
            var box = new BoxBorderArgsViewModel();
            // Sides and the divider get a single black line; corners get the same brush with
            // LineType.No, so a new box starts with square corners.
            Func<LineArgsViewModel> create = () => { return new LineArgsViewModel() { LineBrush = Brushes.Black, LineType = LineType.Solid }; };
            Func<LineArgsViewModel> createCorner = () => { return new LineArgsViewModel() { LineBrush = Brushes.Black, LineType = LineType.No }; };

            // Each call to create or createCorner makes a new LineArgsViewModel, so the nine
            // settings are separate objects and editing one side leaves the others unchanged.
            box.LeftLineArgs = create();
            box.TopLineArgs = create();
            box.RightLineArgs = create();
            box.ButtomLineArgs = create();
            box.VerticalLineArgs = create();
            box.TopLeftCornerLineArgs = createCorner();
            box.TopRightCornerLineArgs = createCorner();
            box.ButtomRightCornerLineArgs = createCorner();
            box.ButtomLeftCornerLineArgs = createCorner();
            // Turns the vertical divider on, the same value Load sets.
            box.IsUseVerticalLine = true;
            return box;

        }
        /// <summary>
        /// 線スタイル作成
        /// </summary>
        /// <returns>線スタイル</returns>
        private LineArgsViewModel CreateLineArgs()
        {
            // Returns a new object on every call, so Initialize and Load never share a line style
            // between items.
            return new LineArgsViewModel() { LineBrush = Brushes.Black, LineType = LineType.Solid };
        }
        protected override void OnDispose()
        {
            // base.OnDispose runs before the objects held by this item are released.
            base.OnDispose();

            if (_boxBorder != null)
            {
                _boxBorder.Dispose();
                _boxBorder = null;
            }
            if (_seals != null)
            {
                foreach (var seal in _seals)
                {
                    seal.Dispose();
                }
                // The Seals collection is emptied but the field keeps the same collection object,
                // while the border and line-style fields are set to null.
                _seals.Clear();
            }
            if (_lineArgs != null)
            {
                _lineArgs.Dispose();
                _lineArgs = null;
            }
        }
    }
}
