/*
 * Lays out its children left to right in one row, sizing them to fit the width offered by the
 * parent. MeasureOverride first measures each child freely and sums their widths; if the sum is
 * more than the available width, it measures them all again at an equal share of that width, never
 * below MinimamItemWidth. ArrangeOverride then places each child at its measured size, one after
 * another.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.MainWindow.UIComponents
{
    /// <summary>
    /// 圧縮可能なパネル
    /// </summary>
    [Common.Core.CoverageExclusive("Viewクラスのため")]
    public class SqueezePanel : Panel
    {
        /// <summary>
        /// アイテムの最小サイズ
        /// </summary>
        public double MinimamItemWidth { get; set; }

        /// <summary>
        /// オブジェクトの測定値
        /// </summary>
        /// <param name="availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            double height = 0;
            double sumWidth = 0;

            //渡されたサイズの範囲で
            //可能な限り幅の大きさを返す
            foreach (UIElement item in this.Children)
            {
                item.Measure(availableSize);

                //最小の幅を下回った
                if (item.DesiredSize.Width < this.MinimamItemWidth)
                {
                    // A child that asks for less than the minimum width is measured again with
                    // MinimamItemWidth as its available width.
                    item.Measure(new Size(MinimamItemWidth, availableSize.Height));
                }

                //最も大きい高さを取得
                height = Math.Max(height, item.DesiredSize.Height);

                // With an infinite available width this sum can never exceed it, so the
                // compression branch below is skipped.
                sumWidth += item.DesiredSize.Width;
            }

            //幅を超過していた場合、圧縮
            if (sumWidth > availableSize.Width)
            {
                sumWidth = 0;

                // Equal share per child: 300 wide with 4 children gives 75; if MinimamItemWidth is
                // 100, the next line raises it to 100, so the row can overflow.
                double itemWidth = availableSize.Width / this.Children.Count;
                itemWidth = (itemWidth < MinimamItemWidth) ? MinimamItemWidth : itemWidth;

                //圧縮モードで測定
                foreach (UIElement item in this.Children)
                {
                    // The height found in the first pass is kept, even though children measured
                    // narrower may now ask for a different height.
                    item.Measure(new Size(itemWidth, availableSize.Height));

                    sumWidth += item.DesiredSize.Width;
                }
            }

            return new Size(sumWidth, height);
        }

        /// <summary>
        /// コントロール内に配置コントロールを配置
        /// </summary>
        /// <param name="finalSize"></param>
        /// <returns></returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Point origin = new Point();

            // Uses the widths from the last measure pass, so in compressed mode each child gets
            // its share; the panel's height plays no part here.
            foreach (UIElement item in this.Children)
            {
                //矩形情報を設定
                item.Arrange(new Rect(origin, item.DesiredSize));
                
                //新しい位置をセット
                origin.X += item.DesiredSize.Width;
            }

            return finalSize;
        }
    }
}
