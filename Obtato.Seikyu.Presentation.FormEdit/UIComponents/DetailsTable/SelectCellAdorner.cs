/*
 * Draws a 2-unit rounded border around the adorned cell to mark it as selected. The border brush
 * is created once for the class and frozen.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// 選択セル枠線クラス
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class SelectCellAdorner : Adorner
    {
        // 枠色
        private static readonly SolidColorBrush _selectBorderBrush;

        static SelectCellAdorner()
        {
            // The brush is built once in the static constructor and shared by every instance.
            _selectBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFF93A2"));
            // A frozen brush cannot be changed afterwards, which lets WPF share it across
            // instances and threads without tracking changes.
            _selectBorderBrush.Freeze();
        }

        #region コンストラクタ

        /// <summary>
        /// SelectCellAdornerクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Panelに添付します</param>
        public SelectCellAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 詳細部SelectCellAdornerの領域を描画します。
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush borderBrush = _selectBorderBrush;

            Pen borderPen = new Pen(borderBrush, 2.0);

            //左と上端の線とセルの間に隙間が空くため-1ずらして枠を表示する
            double borderAdjust = -1.0;
            // The offset of -1 on each side grows the rectangle by 2. A cell of 100×20 gets a
            // rectangle from (-1,-1) with size 102×22.
            Rect rect = new Rect(new Point(borderAdjust, borderAdjust), new Size(this.AdornedElement.RenderSize.Width - borderAdjust * 2, this.AdornedElement.RenderSize.Height - borderAdjust * 2));

            double cornerRadius = 3.0;

            // A null fill draws only the outline, so the cell's content stays visible inside the
            // border.
            drawingContext.DrawRoundedRectangle(null, borderPen, rect, cornerRadius, cornerRadius);
        }
        #endregion
    }
}
