/*
 * Draws one line of text itself in OnRender instead of using child elements. MeasureOverride and
 * OnRender both build the text through CreateFormattedText from the same properties, so the
 * measured size and the drawn size agree. When the text is wider than the area inside TextMargin,
 * it is squeezed horizontally only, with its height unchanged. It is then placed by the model's
 * own alignment values and clipped to the control's bounds. Every registered property uses
 * AffectsRender, so changing any of them redraws the control.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents
{
    /// <summary>
    /// 中身の大きさを枠に合わせる方法
    /// </summary>
    public enum AdjustMode
    {
        /// <summary>合わせない</summary>
        None,
        /// <summary>枠に収まらない時だけ縮める</summary>
        Shrink,
    }

    /// <summary>
    /// 枠に収まらない文字列を横方向に縮めて描く文字列表示。帳票の印刷と表示に使う。
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public class AdjustText : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AdjustText),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 表示する文字列
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextMarginProperty =
            DependencyProperty.Register("TextMargin", typeof(Thickness), typeof(AdjustText),
                new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 枠と文字列の間の余白
        /// </summary>
        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }

        public static readonly DependencyProperty IsUnderLineProperty =
            DependencyProperty.Register("IsUnderLine", typeof(bool), typeof(AdjustText),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 下線を引くかどうか
        /// </summary>
        public bool IsUnderLine
        {
            get { return (bool)GetValue(IsUnderLineProperty); }
            set { SetValue(IsUnderLineProperty, value); }
        }

        /// <summary>
        /// This uses the model's alignment enum, not the WPF one, so OnRender maps each value to a
        /// position itself.
        /// </summary>
        public static readonly DependencyProperty TextVerticalAlignmentProperty =
            DependencyProperty.Register("TextVerticalAlignment", typeof(Obtato.Seikyu.Model.VerticalAlignment), typeof(AdjustText),
                new FrameworkPropertyMetadata(Obtato.Seikyu.Model.VerticalAlignment.Center, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 文字列の縦の位置
        /// </summary>
        public Obtato.Seikyu.Model.VerticalAlignment TextVerticalAlignment
        {
            get { return (Obtato.Seikyu.Model.VerticalAlignment)GetValue(TextVerticalAlignmentProperty); }
            set { SetValue(TextVerticalAlignmentProperty, value); }
        }

        public static readonly DependencyProperty TextHorizontalAlignmentProperty =
            DependencyProperty.Register("TextHorizontalAlignment", typeof(Obtato.Seikyu.Model.HorizontalAlignment), typeof(AdjustText),
                new FrameworkPropertyMetadata(Obtato.Seikyu.Model.HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 文字列の横の位置
        /// </summary>
        public Obtato.Seikyu.Model.HorizontalAlignment TextHorizontalAlignment
        {
            get { return (Obtato.Seikyu.Model.HorizontalAlignment)GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// This is separate from Control.Background; with the null default no background rectangle
        /// is drawn.
        /// </summary>
        public static readonly DependencyProperty DrawingBackgroundProperty =
            DependencyProperty.Register("DrawingBackground", typeof(Brush), typeof(AdjustText),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 枠全体に塗る背景
        /// </summary>
        public Brush DrawingBackground
        {
            get { return (Brush)GetValue(DrawingBackgroundProperty); }
            set { SetValue(DrawingBackgroundProperty, value); }
        }

        static AdjustText()
        {
            // The Foreground default becomes black and the FontSize default becomes the system
            // message font size; Inherits still lets parents pass their values down, and FontSize
            // also re-runs MeasureOverride.
            ForegroundProperty.OverrideMetadata(typeof(AdjustText), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            FontSizeProperty.OverrideMetadata(typeof(AdjustText), new FrameworkPropertyMetadata(SystemFonts.MessageFontSize, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));
        }

        private FormattedText CreateFormattedText()
        {
            // A new FormattedText is built on every call from the current properties; a null Text
            // or Foreground falls back to empty text or black.
            var text = new FormattedText(
                this.Text ?? string.Empty,
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch),
                this.FontSize,
                this.Foreground ?? Brushes.Black);
            if (this.IsUnderLine)
            {
                text.SetTextDecorations(TextDecorations.Underline);
            }
            return text;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var text = this.CreateFormattedText();
            // Trailing whitespace counts here so that ending spaces take up width, the same width
            // OnRender uses to decide on squeezing.
            var width = text.WidthIncludingTrailingWhitespace + this.TextMargin.Left + this.TextMargin.Right;
            var height = text.Height + this.TextMargin.Top + this.TextMargin.Bottom;
            // Overflow is clamped to the constraint rather than reported: 120 of text plus 4 of
            // margin against a 100 constraint gives a desired width of 100, and OnRender then
            // squeezes the text to fit.
            return new Size(Math.Min(width, constraint.Width), Math.Min(height, constraint.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var size = this.RenderSize;
            if (this.DrawingBackground != null)
            {
                // The background covers the whole render size, including the margin area.
                drawingContext.DrawRectangle(this.DrawingBackground, null, new Rect(size));
            }

            var text = this.CreateFormattedText();
            // The widths are clamped at zero because margins larger than the control would
            // otherwise give a negative size, which Rect rejects with an exception.
            var area = new Rect(
                this.TextMargin.Left,
                this.TextMargin.Top,
                Math.Max(0, size.Width - this.TextMargin.Left - this.TextMargin.Right),
                Math.Max(0, size.Height - this.TextMargin.Top - this.TextMargin.Bottom));

            // 収まらない時は横方向だけ縮める
            double textWidth = text.WidthIncludingTrailingWhitespace;
            // Example: text 150 wide in an area 100 wide gives a scale of 0.667 and a drawn width
            // of 100; text that fits keeps scale 1. A zero-width area gives scale 0, so nothing
            // visible is drawn.
            double scale = (textWidth > area.Width && textWidth > 0) ? area.Width / textWidth : 1d;
            double drawnWidth = textWidth * scale;

            double x;
            switch (this.TextHorizontalAlignment)
            {
                case Obtato.Seikyu.Model.HorizontalAlignment.Center:
                    // Centring uses the drawn width, so squeezed text, whose drawn width equals
                    // the area width, starts at area.Left under every alignment.
                    x = area.Left + (area.Width - drawnWidth) / 2;
                    break;
                case Obtato.Seikyu.Model.HorizontalAlignment.Right:
                    x = area.Right - drawnWidth;
                    break;
                default:
                    // Left and any other value fall here.
                    x = area.Left;
                    break;
            }

            double y;
            switch (this.TextVerticalAlignment)
            {
                case Obtato.Seikyu.Model.VerticalAlignment.Top:
                    y = area.Top;
                    break;
                case Obtato.Seikyu.Model.VerticalAlignment.Bottom:
                    // Height is never scaled, so text taller than the area starts above area.Top
                    // here; the clip below cuts off anything outside the control.
                    y = area.Bottom - text.Height;
                    break;
                default:
                    // Center and any other value fall here.
                    y = area.Top + (area.Height - text.Height) / 2;
                    break;
            }

            // The clip is pushed first in control coordinates, then the move, then the scale, so
            // the squeeze is taken around the text's own origin at (x, y). Example: with x = 10
            // and scale 0.5, a glyph at 40 lands at 30. The three Pops undo the pushes in reverse
            // order.
            drawingContext.PushClip(new RectangleGeometry(new Rect(size)));
            drawingContext.PushTransform(new TranslateTransform(x, y));
            drawingContext.PushTransform(new ScaleTransform(scale, 1d));
            drawingContext.DrawText(text, new Point(0, 0));
            drawingContext.Pop();
            drawingContext.Pop();
            drawingContext.Pop();
        }
    }
}
