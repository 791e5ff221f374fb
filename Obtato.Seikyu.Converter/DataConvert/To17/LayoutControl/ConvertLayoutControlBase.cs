/*
 * Supplies shared property copiers that the layout-control converters combine to turn a Seikyu16
 * control into its Seikyu18 counterpart. Each protected Convert method checks both arguments for
 * null and writes one group of properties onto the target it was given. The groups are position
 * and page flags, height and width, four border lines, four corner arcs, background, and font.
 * Each method returns that same target, so callers chain the methods on one instance and cast the
 * result back. A missing color or line becomes a default value, but an unknown enum value throws
 * ConverterException.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.PresentationCore.Utilities;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    /// <summary> レイアウトコントロールの変換のベースクラスです。 </summary>
    abstract class ConvertLayoutControlBase
    {
        /// <summary> 16のカラーをコンバートする関数 </summary>
        /// <param name="colorInfo16"></param>
        /// <returns></returns>
        internal static ColorInfo ConvertColorInfo(Seikyu16.Model.ColorInfo colorInfo16)
        {
            // A missing color becomes A = 0 with R, G and B all 255, instead of null. ConvertLine
            // also gets this value by passing null for a line that is absent.
            if (colorInfo16 == null)
            {
                return new ColorInfo() { A = 0, B = 255, G = 255, R = 255 };
            }

            // Each channel is copied unchanged, so a source of A=255, R=10, G=20, B=30 yields
            // exactly those values.
            ColorInfo colorInfo17 = new ColorInfo()
            {
                A = colorInfo16.A,
                B = colorInfo16.B,
                G = colorInfo16.G,
                R = colorInfo16.R,
            };

            return colorInfo17;
        }

        #region Coverter

        /// <summary> 垂直位置を変換します </summary>
        /// <param name="verticalAlignment16">変換前オブジェクト</param>
        /// <returns>変換した垂直位置</returns>
        protected VerticalAlignment ConvertVerticalAlignment(Seikyu16.Model.VerticalAlignment verticalAlignment16)
        {
            // Each of the four source values maps to the value of the same name. Any other value,
            // such as an undefined integer cast to the enum, throws a ConverterException without a
            // message.
            switch (verticalAlignment16)
            {
                case Seikyu16.Model.VerticalAlignment.Center:
                    return VerticalAlignment.Center;
                case Seikyu16.Model.VerticalAlignment.Bottom:
                    return VerticalAlignment.Bottom;
                case Seikyu16.Model.VerticalAlignment.Justify:
                    return VerticalAlignment.Justify;
                case Seikyu16.Model.VerticalAlignment.Top:
                    return VerticalAlignment.Top;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary> 水平位置を変換します </summary>
        /// <param name="horizontalAlignment16">変換前オブテジェクト</param>
        /// <returns>変換した水平位置</returns>
        protected HorizontalAlignment ConvertHorizontalAlignment(Seikyu16.Model.HorizontalAlignment horizontalAlignment16)
        {
            // Same pattern as the vertical case: four named values map across and anything else
            // throws ConverterException.
            switch (horizontalAlignment16)
            {
                case Seikyu16.Model.HorizontalAlignment.Center:
                    return HorizontalAlignment.Center;
                case Seikyu16.Model.HorizontalAlignment.Left:
                    return HorizontalAlignment.Left;
                case Seikyu16.Model.HorizontalAlignment.Justify:
                    return HorizontalAlignment.Justify;
                case Seikyu16.Model.HorizontalAlignment.Right:
                    return HorizontalAlignment.Right;
                default:
                    throw new ConverterException();
            }
        }

        /// <summary>
        /// <para>16のレイアウトコントロールの位置と表示設定を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="layoutControl16"></param>
        /// <param name="layoutControl17"></param>
        /// <returns></returns>
        protected LayoutControlBase ConvertILayoutControl(Seikyu16.Model.LayoutControlBase layoutControl16, LayoutControlBase layoutControl17)
        {
            // Both arguments are checked before any write, so a null argument throws
            // ArgumentNullException and leaves the target untouched.
            if (layoutControl16 == null)
                throw new ArgumentNullException("layoutControl16");
            if (layoutControl17 == null)
                throw new ArgumentNullException("layoutControl17");

            // Only position (X, Y, Z) and the three page-display flags are copied here; size,
            // lines, font and background are left to the other copiers.
            layoutControl17.X = layoutControl16.X;
            layoutControl17.Y = layoutControl16.Y;
            layoutControl17.Z = layoutControl16.Z;
            layoutControl17.IsSupplyForm = layoutControl16.IsSupplyForm;
            layoutControl17.ShowOnlyFirstPage = layoutControl16.ShowOnlyFirstPage;
            layoutControl17.ShowOnlyLastPage = layoutControl16.ShowOnlyLastPage;

            // Returning the same object it received lets callers chain this with the other copiers
            // and cast back to their concrete type.
            return layoutControl17;
        }

        /// <summary>
        /// <para>16の高さと幅を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="sizeEditable16"></param>
        /// <param name="sizeEditable17"></param>
        /// <returns></returns>
        protected ISizeEditable ConvertISizeEditable(Seikyu16.Model.ISizeEditable sizeEditable16, ISizeEditable sizeEditable17)
        {
            if (sizeEditable16 == null)
                throw new ArgumentNullException("sizeEditable16");
            if (sizeEditable17 == null)
                throw new ArgumentNullException("sizeEditable17");

            // Height is set here and width is delegated to ConvertIWideEditable, so one call
            // copies both. ConvertRuledLine calls only the width copier, and so no height is
            // copied there.
            sizeEditable17.Height = sizeEditable16.Height;

            // The cast back holds because ConvertIWideEditable returns the very object it was
            // given.
            return (ISizeEditable)ConvertIWideEditable(sizeEditable16, sizeEditable17);
        }

        /// <summary>
        /// <para>16の幅を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="wideEditable16"></param>
        /// <param name="wideEditable17"></param>
        /// <returns></returns>
        protected IWideEditable ConvertIWideEditable(Seikyu16.Model.IWideEditable wideEditable16, IWideEditable wideEditable17)
        {
            if (wideEditable16 == null)
                throw new ArgumentNullException("wideEditable16");
            if (wideEditable17 == null)
                throw new ArgumentNullException("wideEditable17");

            // Width is copied unchanged, with no range check.
            wideEditable17.Width = wideEditable16.Width;

            return wideEditable17;
        }

        /// <summary>
        /// <para>16の角丸の線を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="roundCornerEditable16"></param>
        /// <param name="roundCornerEditable17"></param>
        /// <returns></returns>
        protected IRoundCornerEditable ConvertIRoundCornerEditable(Seikyu16.Model.IRoundCornerEditable roundCornerEditable16, IRoundCornerEditable roundCornerEditable17)
        {
            if (roundCornerEditable16 == null)
                throw new ArgumentNullException("roundCornerEditable16");
            if (roundCornerEditable17 == null)
                throw new ArgumentNullException("roundCornerEditable17");

            // Each missing source arc becomes a Line with LineType.None, not null, because
            // ConvertLineModel builds a default for null.
            ConvertLine convertLine = new ConvertLine();
            roundCornerEditable17.LeftTopArcLine = convertLine.ConvertLineModel(roundCornerEditable16.LeftTopArcLine);
            roundCornerEditable17.LeftBottomArcLine = convertLine.ConvertLineModel(roundCornerEditable16.LeftBottomArcLine);
            roundCornerEditable17.RightTopArcLine = convertLine.ConvertLineModel(roundCornerEditable16.RightTopArcLine);
            roundCornerEditable17.RightBottomArcLine = convertLine.ConvertLineModel(roundCornerEditable16.RightBottomArcLine);

            return roundCornerEditable17;
        }

        /// <summary>
        /// <para>16の罫線を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="ruledLineEditable16"></param>
        /// <param name="ruledLineEditable17"></param>
        /// <returns></returns>
        protected IRuledLineEditable ConvertIRuledLineEditable(Seikyu16.Model.IRuledLineEditable ruledLineEditable16, IRuledLineEditable ruledLineEditable17)
        {
            if (ruledLineEditable16 == null)
                throw new ArgumentNullException("ruledLineEditable16");
            if (ruledLineEditable17 == null)
                throw new ArgumentNullException("ruledLineEditable17");

            ConvertLine convertLine = new ConvertLine();
            // The four border lines go through ConvertLine one by one, so an unknown line type in
            // any of them throws ConverterException.
            ruledLineEditable17.TopLine = convertLine.ConvertLineModel(ruledLineEditable16.TopLine);
            ruledLineEditable17.BottomLine = convertLine.ConvertLineModel(ruledLineEditable16.BottomLine);
            ruledLineEditable17.RightLine = convertLine.ConvertLineModel(ruledLineEditable16.RightLine);
            ruledLineEditable17.LeftLine = convertLine.ConvertLineModel(ruledLineEditable16.LeftLine);

            return ruledLineEditable17;
        }

        /// <summary>
        /// <para>16の背景色を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="backgroundEditable16"></param>
        /// <param name="backgroundEditable17"></param>
        /// <returns></returns>
        protected IBackgroundEditable ConvertIBackgroundEditable(Seikyu16.Model.IBackgroundEditable backgroundEditable16, IBackgroundEditable backgroundEditable17)
        {
            if (backgroundEditable16 == null)
                throw new ArgumentNullException("backgroundEditable16");
            if (backgroundEditable17 == null)
                throw new ArgumentNullException("backgroundEditable17");

            // A null source background comes back from ConvertColorInfo as the default color with
            // A at 0 and R, G and B at 255.
            backgroundEditable17.Background = ConvertColorInfo(backgroundEditable16.Background);
            backgroundEditable17.UseBackgroundTheme = backgroundEditable16.UseBackgroundTheme;

            return backgroundEditable17;
        }

        /// <summary>
        /// <para>16のフォント設定を17.0の型に代入します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="fontEditable16"></param>
        /// <param name="fontEditable17"></param>
        /// <returns></returns>
        protected IFontEditable ConvertIFontEditable(Seikyu16.Model.IFontEditable fontEditable16, IFontEditable fontEditable17)
        {
            if (fontEditable16 == null)
                throw new ArgumentNullException("fontEditable16");
            if (fontEditable17 == null)
                throw new ArgumentNullException("fontEditable17");

            // Font name, size and style flags are copied directly. Color and both alignments go
            // through converters, so an alignment outside the four known values aborts the whole
            // control with ConverterException.
            fontEditable17.FontName = fontEditable16.FontName;
            fontEditable17.FontSize = fontEditable16.FontSize;
            fontEditable17.IsBold = fontEditable16.IsBold;
            fontEditable17.IsItalic = fontEditable16.IsItalic;
            fontEditable17.IsUnderline = fontEditable16.IsUnderline;
            fontEditable17.Color = ConvertColorInfo(fontEditable16.Color);
            fontEditable17.UseFontTheme = fontEditable16.UseFontTheme;
            fontEditable17.VerticalAlignment = ConvertVerticalAlignment(fontEditable16.VerticalAlignment);
            fontEditable17.HorizontalAlignment = ConvertHorizontalAlignment(fontEditable16.HorizontalAlignment);

            return fontEditable17;
        }

        #endregion
    }
}
