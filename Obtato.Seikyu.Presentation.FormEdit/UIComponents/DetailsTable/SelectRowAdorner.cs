/*
 * Marks a selected row by covering the whole adorned element with a half-transparent filled
 * rectangle that has no outline.
 */
using Obtato.Common.Core;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.DetailsTable
{
    /// <summary>
    /// 選択行枠線クラス
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class SelectRowAdorner : Adorner
    {
        #region コンストラクタ

        /// <summary>
        /// SelectRowAdornerクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="adornedElement">Panelに添付します</param>
        public SelectRowAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }
        #endregion

        #region メソッド
        /// <summary>
        /// 詳細部SelectRowAdornerの領域を描画します。
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The brush is built on each render from the hex color string. Its opacity of 0.5 lets
            // the row content show through.
            Brush selectBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFB6C1"));
            selectBrush.Opacity = 0.5; 
            // A null pen means only the fill is drawn, with no border.
            drawingContext.DrawRectangle(selectBrush, null,  new Rect(0, 0, this.AdornedElement.RenderSize.Width, this.AdornedElement.RenderSize.Height));
        }
        #endregion
    }
}
