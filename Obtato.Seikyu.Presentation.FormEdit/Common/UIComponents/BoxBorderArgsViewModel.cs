/*
 * Holds the border settings of a box for binding: three flags for outer, vertical and
 * rounded-corner lines, plus a LineArgsViewModel for each of the four sides, the four corners and
 * the vertical line. Every property follows one pattern: a backing field, a static
 * PropertyChangedEventArgs built once per class, and a setter that stores and notifies only when
 * the new value differs. The flags and the line settings are not linked; changing a flag leaves
 * the matching LineArgsViewModel as it was, and the reverse. Nothing is initialized, so flags
 * start false and every line setting starts null until assigned.
 */
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// ボックスの罫線種別を表すViewModel
    /// </summary>
    public class BoxBorderArgsViewModel : ViewModelBase
    {

        #region IsUseOuterLine 変更通知プロパティ

        /// <summary>
        /// Starts false, so a new instance reports no outer line until set.
        /// </summary>
        private bool _isUseOuterLine;

        /// <summary>
        /// IsUseOuterLine 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _isUseOuterChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.IsUseOuterLine);
        /// <summary>
        /// 外枠線を使用するかを表す値
        /// </summary>
        public bool IsUseOuterLine
        {
            get { return this._isUseOuterLine; }
            set
            {
                // Assigning the current value does nothing, so a two-way binding writing back the
                // same value raises no second notification.
                if (this._isUseOuterLine != value)
                {
                    this._isUseOuterLine = value;
                    // The cached args instance is shared by all BoxBorderArgsViewModel objects; it
                    // is created once when the type initializes, not on each change.
                    this.NotifyPropertyChanged(_isUseOuterChangeArgs);
                }
            }
        }
        #endregion


        #region IsUseVerticalLine 変更通知プロパティ

        /// <summary>
        /// Independent of VerticalLineArgs; setting this false neither clears nor replaces those
        /// line settings.
        /// </summary>
        private bool _isUseVerticalLine;

        /// <summary>
        /// IsUseVerticalLine 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _isUseVerticalLineChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.IsUseVerticalLine);
        /// <summary>
        /// 垂直線を使用するかを表す値
        /// </summary>
        public bool IsUseVerticalLine
        {
            get { return this._isUseVerticalLine; }
            set
            {
                if (this._isUseVerticalLine != value)
                {
                    this._isUseVerticalLine = value;
                    // Raised only after the field is updated, so a handler reading
                    // IsUseVerticalLine sees the new value.
                    this.NotifyPropertyChanged(_isUseVerticalLineChangeArgs);
                }
            }
        }
        #endregion
        
        #region IsUseCornerLine 変更通知プロパティ

        /// <summary>
        /// Starts false; nothing in this class sets or clears the four corner LineArgsViewModel
        /// properties when this flag changes.
        /// </summary>
        private bool _isUseCornerLine;

        /// <summary>
        /// IsUseCornerLine 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _isUseCornerLineChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.IsUseCornerLine);
        /// <summary>
        /// 角が丸い罫線であるかを表す値
        /// </summary>
        public bool IsUseCornerLine
        {
            get { return this._isUseCornerLine; }
            set
            {
                if (this._isUseCornerLine != value)
                {
                    this._isUseCornerLine = value;
                    this.NotifyPropertyChanged(_isUseCornerLineChangeArgs);
                }
            }
        }
        #endregion


        #region LeftLineArgs 変更通知プロパティ
        /// <summary>
        /// Starts null; code reading LeftLineArgs must handle a box with no left line setting.
        /// </summary>
        private LineArgsViewModel _leftLineArgs;

        /// <summary>
        /// LeftLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _leftLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.LeftLineArgs);
        /// <summary>
        /// 左の線の属性を表す値
        /// </summary>
        public LineArgsViewModel LeftLineArgs
        {
            get { return this._leftLineArgs; }
            set
            {
                // Compares the stored object with the new one, so only swapping in another
                // LineArgsViewModel notifies here; editing a property of the current one raises
                // that object's own notification, not LeftLineArgs.
                if (this._leftLineArgs != value)
                {
                    this._leftLineArgs = value;
                    // After this, a binding path such as LeftLineArgs.LineBrush is resolved again
                    // against the new object.
                    this.NotifyPropertyChanged(_leftLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region TopLineArgs 変更通知プロパティ
        private LineArgsViewModel _topLineArgs;

        /// <summary>
        /// TopLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _topLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.TopLineArgs);
        /// <summary>
        /// 上の線の属性を表す値
        /// </summary>
        public LineArgsViewModel TopLineArgs
        {
            // Returns the stored instance itself, so callers that change its properties change
            // this box's top line in place.
            get { return this._topLineArgs; }
            set
            {
                if (this._topLineArgs != value)
                {
                    // Assigning null is accepted and still notifies when a setting was present
                    // before.
                    this._topLineArgs = value;
                    this.NotifyPropertyChanged(_topLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region RightLineArgs 変更通知プロパティ
        /// <summary>
        /// Null until assigned, like the other side and corner settings.
        /// </summary>
        private LineArgsViewModel _rightLineArgs;

        /// <summary>
        /// RightLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _rightLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.RightLineArgs);
        /// <summary>
        /// 右の線の属性を表す値
        /// </summary>
        public LineArgsViewModel RightLineArgs
        {
            get { return this._rightLineArgs; }
            set
            {
                if (this._rightLineArgs != value)
                {
                    this._rightLineArgs = value;
                    // Raised with the cached args, so no new event args object is allocated per
                    // change.
                    this.NotifyPropertyChanged(_rightLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region ButtomLineArgs 変更通知プロパティ
        /// <summary>
        /// The lambda in the cached args refers to ButtomLineArgs itself, which ties the
        /// notification to this property at compile time.
        /// </summary>
        private LineArgsViewModel _buttomLineArgs;

        /// <summary>
        /// ButtomLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _buttomLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.ButtomLineArgs);
        /// <summary>
        /// 下の線の属性を表す値
        /// </summary>
        public LineArgsViewModel ButtomLineArgs
        {
            get { return this._buttomLineArgs; }
            set
            {
                // The same LineArgsViewModel may be assigned to several sides; each property then
                // points at one shared object, and editing it affects all of them.
                if (this._buttomLineArgs != value)
                {
                    this._buttomLineArgs = value;
                    this.NotifyPropertyChanged(_buttomLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region TopLeftCornerLineArgs 変更通知プロパティ
        /// <summary>
        /// One of four corner settings; IsUseCornerLine does not read or change any of them in this
        /// class.
        /// </summary>
        private LineArgsViewModel _topLeftCornerLineArgs;

        /// <summary>
        /// TopLeftCornerLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _topLeftCornerLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.TopLeftCornerLineArgs);
        /// <summary>
        /// 左上の角の線の属性を表す値
        /// </summary>
        public LineArgsViewModel TopLeftCornerLineArgs
        {
            get { return this._topLeftCornerLineArgs; }
            set
            {
                // Setting the same instance again is ignored, so reassigning after editing its
                // properties raises nothing for TopLeftCornerLineArgs.
                if (this._topLeftCornerLineArgs != value)
                {
                    this._topLeftCornerLineArgs = value;
                    this.NotifyPropertyChanged(_topLeftCornerLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region TopRightCornerLineArgs 変更通知プロパティ
        /// <summary>
        /// Starts null; a consumer drawing this corner needs a fallback when nothing was assigned.
        /// </summary>
        private LineArgsViewModel _topRightCornerLineArgs;

        /// <summary>
        /// TopRightCornerLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _topRightCornerLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.TopRightCornerLineArgs);
        /// <summary>
        /// 右上の角の線の属性を表す値
        /// </summary>
        public LineArgsViewModel TopRightCornerLineArgs
        {
            get { return this._topRightCornerLineArgs; }
            set
            {
                if (this._topRightCornerLineArgs != value)
                {
                    this._topRightCornerLineArgs = value;
                    this.NotifyPropertyChanged(_topRightCornerLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region ButtomRightCornerLineArgs 変更通知プロパティ
        /// <summary>
        /// Like the other corners, stored and notified on its own, without touching the
        /// neighbouring side settings.
        /// </summary>
        private LineArgsViewModel _buttomRightCornerLineArgs;

        /// <summary>
        /// ButtomRightCornerLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _buttomRightCornerLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.ButtomRightCornerLineArgs);
        /// <summary>
        /// 右下の角の線の属性を表す値
        /// </summary>
        public LineArgsViewModel ButtomRightCornerLineArgs
        {
            get { return this._buttomRightCornerLineArgs; }
            set
            {
                if (this._buttomRightCornerLineArgs != value)
                {
                    this._buttomRightCornerLineArgs = value;
                    this.NotifyPropertyChanged(_buttomRightCornerLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region ButtomLeftCornerLineArgs 変更通知プロパティ
        /// <summary>
        /// Starts null until a LineArgsViewModel is assigned.
        /// </summary>
        private LineArgsViewModel _buttomLeftCornerLineArgs;

        /// <summary>
        /// ButtomLeftCornerLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _buttomLeftCornerLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.ButtomLeftCornerLineArgs);
        /// <summary>
        /// 左下の角の線の属性を表す値
        /// </summary>
        public LineArgsViewModel ButtomLeftCornerLineArgs
        {
            get { return this._buttomLeftCornerLineArgs; }
            set
            {
                if (this._buttomLeftCornerLineArgs != value)
                {
                    this._buttomLeftCornerLineArgs = value;
                    // Only ButtomLeftCornerLineArgs is reported; other properties are never
                    // notified together with it.
                    this.NotifyPropertyChanged(_buttomLeftCornerLineArgsChangeArgs);
                }
            }
        }
        #endregion

        #region VerticalLineArgs 変更通知プロパティ
        /// <summary>
        /// Pairs by name with IsUseVerticalLine, but the setter below neither checks nor updates
        /// that flag.
        /// </summary>
        private LineArgsViewModel _verticalLineArgs;

        /// <summary>
        /// VerticalLineArgs 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _verticalLineArgsChangeArgs =
            ObservableHelper.CreateArgs<BoxBorderArgsViewModel>(x => x.VerticalLineArgs);
        /// <summary>
        /// 垂直線の属性を表す値
        /// </summary>
        public LineArgsViewModel VerticalLineArgs
        {
            get { return this._verticalLineArgs; }
            set
            {
                if (this._verticalLineArgs != value)
                {
                    this._verticalLineArgs = value;
                    // Notifies after the field holds the new instance, so a handler reading
                    // VerticalLineArgs gets the replacement.
                    this.NotifyPropertyChanged(_verticalLineArgsChangeArgs);
                }
            }
        }
        #endregion
    }
}
