/*
 * Bindable settings for one line: whether a theme is used, the brush and the line type. Each
 * setter stores the value and raises PropertyChanged with a cached args object only when it
 * differs, and the three values are independent of one another. BoxBorderArgsViewModel holds one
 * of these for each side, each corner and the vertical line.
 */
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Windows.Media;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 罫線種別を表すViewModel
    /// </summary>
    public class LineArgsViewModel : ViewModelBase
    {
        #region IsUseLineTheme 変更通知プロパティ

        /// <summary>
        /// Starts false; turning it on does not clear or replace LineBrush or LineType here.
        /// </summary>
        private bool _isUseLineTheme;

        /// <summary>
        /// IsUseLineTheme 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _isUseLineThemeChangeArgs =
            ObservableHelper.CreateArgs<LineArgsViewModel>(x => x.IsUseLineTheme);
        /// <summary>
        /// 線のテーマを使用するかを表す値
        /// </summary>
        public bool IsUseLineTheme
        {
            get { return this._isUseLineTheme; }
            set
            {
                if (this._isUseLineTheme != value)
                {
                    this._isUseLineTheme = value;
                    this.NotifyPropertyChanged(_isUseLineThemeChangeArgs);
                }
            }
        }
        #endregion

        #region LineBrush 変更通知プロパティ
        /// <summary>
        /// Starts null until a brush is assigned.
        /// </summary>
        private Brush _lineBrush;

        /// <summary>
        /// LineBrush 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _lineBrushChangeArgs =
            ObservableHelper.CreateArgs<LineArgsViewModel>(x => x.LineBrush);
        /// <summary>
        /// 線の色を表す値
        /// </summary>
        public Brush LineBrush
        {
            get { return this._lineBrush; }
            set
            {
                // Brush does not overload equality, so two separate brushes of the same colour
                // count as different and the second assignment still notifies.
                if (this._lineBrush != value)
                {
                    this._lineBrush = value;
                    this.NotifyPropertyChanged(_lineBrushChangeArgs);
                }
            }
        }
        #endregion

        #region LineType 変更通知プロパティ
        /// <summary>
        /// Starts at the LineType enum's zero value, since no initializer or constructor sets it.
        /// </summary>
        private LineType _lineType;

        /// <summary>
        /// LineType 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _lineTypeChangeArgs =
            ObservableHelper.CreateArgs<LineArgsViewModel>(x => x.LineType);
        /// <summary>
        /// 線の種類を表す値
        /// </summary>
        public LineType LineType
        {
            get { return this._lineType; }
            set
            {
                if (this._lineType != value)
                {
                    this._lineType = value;
                    this.NotifyPropertyChanged(_lineTypeChangeArgs);
                }
            }
        }
        #endregion
    }
}
