/*
 * A rectangle item in the form editor, with its background, its four sides, its four corner lines
 * and a default line style as bindable properties. Each setter raises a change notification only
 * when the new value differs from the stored one. Initialize fills defaults for a newly placed
 * item. Save copies the view-model state onto a Square model, creating one if needed, and Load
 * does the reverse after the base class has restored the shared fields.
 */
using Obtato.Seikyu.Model;
using System;
using System.Windows.Media;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class RectangleViewModel : FormItemViewModel, IBackground, IBoxBorder, ILineStyle
    {

        #region IBackground メンバ

        private Brush _background;
        /// <summary>
        /// These change-notification args are static, so all instances share one object per
        /// property, and they are built once in the static constructor. A new property needs its
        /// args created there as well.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventArgs _backgroundChangeArgs;
        public Brush Background
        {
            get { return _background; }
            set
            {
                // Assigning the same value again is skipped, so re-setting a property raises no
                // notification.
                if (_background != value)
                {
                    _background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }

        private bool _isUseBackgroundTheme;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBackgroundThemeChangeArgs;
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
        #endregion

        #region IBoxBorder メンバ
        private BoxBorderArgsViewModel _boxBorder;
        private static System.ComponentModel.PropertyChangedEventArgs _boxBorderChangeArgs;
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
        #endregion

        #region ILineStyle

        /// <summary>
        /// Unlike IsUseBackgroundTheme, this flag and IsUseLine start as true. Neither is written
        /// by Save or read by Load, so they keep their defaults across a save and load.
        /// </summary>
        private bool _isUseBackground = true;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseBackgroundChangeArgs;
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

        private bool _isUseLine = true;
        private static System.ComponentModel.PropertyChangedEventArgs _isUseLineChangeArgs;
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
        /// Save does not store this default line style in the Square. Load rebuilds it as black
        /// solid instead of reading it from the model.
        /// </summary>
        private LineArgsViewModel _lineArgs;
        private static System.ComponentModel.PropertyChangedEventArgs _lineArgsChangeArgs;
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

        #endregion

        /// <summary>
        /// Each args object is made from a lambda naming its property, once per type rather than
        /// once per instance.
        /// </summary>
        static RectangleViewModel()
        {
            _backgroundChangeArgs = ObservableHelper.CreateArgs<RectangleViewModel>(x => x.Background);
            _isUseBackgroundThemeChangeArgs = ObservableHelper.CreateArgs<RectangleViewModel>(x => x.IsUseBackgroundTheme);
            _boxBorderChangeArgs = ObservableHelper.CreateArgs<RectangleViewModel>(x => x.BoxBorder);
            _isUseBackgroundChangeArgs = ObservableHelper.CreateArgs<RectangleViewModel>(x => x.IsUseBackground);
            _isUseLineChangeArgs = ObservableHelper.CreateArgs<RectangleViewModel>(x => x.IsUseLine);
            _lineArgsChangeArgs = ObservableHelper.CreateArgs<RectangleViewModel>(x => x.LineArgs);
        }

        /// <summary>
        /// The base state is set up first. Then background, line style and border get concrete
        /// defaults, because Save reads Background and BoxBorder without null checks.
        /// </summary>
        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);

            this.Background = Brushes.Transparent;
            this.LineArgs = CreateLineArgs();
            this.BoxBorder = CreateBoxBorder();
        }

        public override void Save()
        {
            // A new Square is stored in the backing field before base.Save runs, so the base class
            // writes its shared fields into the same object this method fills afterwards.
            if (this.Model == null)
            {
                this._model = new Square();
            }

            base.Save();

            // If the model is some other type, only the base fields are saved and the
            // rectangle-specific values are skipped.
            var square = this.Model as Square;
            if (square == null)
            {
                return;
            }
            square.Width = this.Width;
            square.Height = this.Height;
            square.Background = this.Background.ToColorInfo();
            // Sides map by name. Each corner maps the view model's TopLeftCorner-style name onto
            // the model's LeftTopArc-style name, and Load applies the same pairing in reverse.
            square.LeftLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.LeftLineArgs);
            square.TopLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.TopLineArgs);
            square.RightLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.RightLineArgs);
            square.BottomLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.ButtomLineArgs);
            square.LeftTopArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.TopLeftCornerLineArgs);
            square.RightTopArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.TopRightCornerLineArgs);
            square.RightBottomArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.ButtomRightCornerLineArgs);
            square.LeftBottomArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.ButtomLeftCornerLineArgs);
            square.UseBackgroundTheme = IsUseBackgroundTheme;
        }
        protected override void Load()
        {
            // The base fields are loaded before the cast, so shared state is restored even when
            // the model is not a Square.
            base.Load();
            var square = this.Model as Square;
            if (square == null)
            {
                return;
            }
            // The control type is set here from the model's concrete type, not read back from
            // stored data.
            this.LayoutControlType = LayoutControlType.Rectangle;
            this.Width = square.Width;
            this.Height = square.Height;
            this.Background = square.Background.ToBrush();
            this.LineArgs = CreateLineArgs();
            // A fresh border object is assigned, which raises its notification, and its eight line
            // args are filled in afterwards, one side or corner at a time.
            this.BoxBorder = new BoxBorderArgsViewModel();
            this.BoxBorder.LeftLineArgs = square.LeftLine.ToLineArgsViewModel();
            this.BoxBorder.TopLineArgs = square.TopLine.ToLineArgsViewModel();
            this.BoxBorder.RightLineArgs = square.RightLine.ToLineArgsViewModel();
            this.BoxBorder.ButtomLineArgs = square.BottomLine.ToLineArgsViewModel();
            this.BoxBorder.TopLeftCornerLineArgs = square.LeftTopArcLine.ToLineArgsViewModel();
            this.BoxBorder.TopRightCornerLineArgs = square.RightTopArcLine.ToLineArgsViewModel();
            this.BoxBorder.ButtomRightCornerLineArgs = square.RightBottomArcLine.ToLineArgsViewModel();
            this.BoxBorder.ButtomLeftCornerLineArgs = square.LeftBottomArcLine.ToLineArgsViewModel();
            // This mirrors the last step of Save, so the theme flag round-trips along with the
            // geometry and lines.
            this.IsUseBackgroundTheme = square.UseBackgroundTheme;
        }

        /// <summary>
        /// Builds a border for a new rectangle, with every side and corner set to a solid black
        /// line.
        /// </summary>
        private BoxBorderArgsViewModel CreateBoxBorder()
        {
            var bbox = new BoxBorderArgsViewModel();

            // The factory returns a new instance on each call, so every side and corner gets its
            // own object and editing one does not change the others.
            Func<LineArgsViewModel> create = () =>
                new LineArgsViewModel()
                {
                    LineBrush = Brushes.Black,
                    LineType = LineType.Solid,
                };

            bbox.LeftLineArgs = create();
            bbox.TopLineArgs = create();
            bbox.RightLineArgs = create();
            bbox.ButtomLineArgs = create();
            // The vertical line is set to null on purpose. Neither Save nor Load reads or writes
            // it for a rectangle.
            bbox.VerticalLineArgs = null;
            bbox.TopLeftCornerLineArgs = create();
            bbox.TopRightCornerLineArgs = create();
            bbox.ButtomRightCornerLineArgs = create();
            bbox.ButtomLeftCornerLineArgs = create();

            return bbox;
        }

        /// <summary>
        /// Builds the default line style, solid black like the border lines. Both Initialize and
        /// Load use it.
        /// </summary>
        private LineArgsViewModel CreateLineArgs()
        {
            return new LineArgsViewModel()
            {
                LineBrush = System.Windows.Media.Brushes.Black,
                LineType = LineType.Solid,
            };
        }

    }
}
