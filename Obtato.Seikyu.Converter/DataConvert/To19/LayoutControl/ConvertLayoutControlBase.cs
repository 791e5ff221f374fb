/*
 * Shared helpers that copy one part of a Seikyu18 layout control onto a target-model control. Each
 * part matches one interface: position, size, width, ruled lines, round corners, background or
 * font. Derived converters create an empty target and call the helpers they need in turn; each
 * helper mutates and returns that same target, which lets the caller cast it back. Every helper
 * throws ArgumentNullException for a null source or target. Missing colors and lines are replaced
 * with defaults rather than failing. The enum mappings throw ConverterException for any value that
 * has no named match.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using System;
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 変換レイアウトコントロール(共通処理)　クラス
    /// </summary>
    internal abstract class ConvertLayoutControlBase
    {
        /// <summary>
        /// PresentationクラスからModelクラスへの変換(色情報)
        /// </summary>
        /// <param name="colorInfo18">変換元</param>
        /// <returns>変換後</returns>
        internal static ColorInfo ConvertColorInfo(Seikyu18.Model.ColorInfo colorInfo18)
        {
            // A null source color becomes A=0 with R, G and B at 255, which is fully transparent
            // white. Background, font color and line conversion all pass through here, so none of
            // them store a null color.
            if (colorInfo18 == null)
            {
                return new ColorInfo { A = 0, B = 255, G = 255, R = 255 };
            }
            // Each channel is copied unchanged, so a source of A=128, R=10, G=20, B=30 yields
            // exactly those four values in the target.
            var colorInfo19 = new ColorInfo { A = colorInfo18.A, B = colorInfo18.B, G = colorInfo18.G, R = colorInfo18.R };
            return colorInfo19;
        }

        /// <summary>
        /// 18のVerticalAlignment(垂直位置)から19のVerticalAlignment(垂直位置)に変換します
        /// </summary>
        /// <param name="verticalAlignment18">18のVerticalAlignment(垂直位置)</param>
        /// <returns>19のVerticalAlignment(垂直位置)</returns>
        protected VerticalAlignment ConvertVerticalAlignment(
            Seikyu18.Model.VerticalAlignment verticalAlignment18)
        {
            // Values are mapped by member name, not by numeric value, so the order of members in
            // the two enums doesn't matter. A value outside Center, Bottom, Justify and Top, for
            // example an integer cast to the enum, reaches default and throws ConverterException,
            // which aborts the whole control's conversion.
            switch (verticalAlignment18)
            {
                case Seikyu18.Model.VerticalAlignment.Center:
                    return VerticalAlignment.Center;
                case Seikyu18.Model.VerticalAlignment.Bottom:
                    return VerticalAlignment.Bottom;
                case Seikyu18.Model.VerticalAlignment.Justify:
                    return VerticalAlignment.Justify;
                case Seikyu18.Model.VerticalAlignment.Top:
                    return VerticalAlignment.Top;
                default:
                    throw new PresentationCore.DataConvert.ConverterException();
            }
        }

        /// <summary>
        /// 18のHorizontalAlignment(水平位置)から19のHorizontalAlignment(水平位置)に変換します
        /// </summary>
        /// <param name="horizontalAlignment18">18のHorizontalAlignment(水平位置)</param>
        /// <returns>19のHorizontalAlignment(水平位置)</returns>
        protected HorizontalAlignment ConvertHorizontalAlignment(
            Seikyu18.Model.HorizontalAlignment horizontalAlignment18)
        {
            // Mapped by member name in the same way: only Center, Left, Justify and Right are
            // accepted, and any other value throws ConverterException.
            switch (horizontalAlignment18)
            {
                case Seikyu18.Model.HorizontalAlignment.Center:
                    return HorizontalAlignment.Center;
                case Seikyu18.Model.HorizontalAlignment.Left:
                    return HorizontalAlignment.Left;
                case Seikyu18.Model.HorizontalAlignment.Justify:
                    return HorizontalAlignment.Justify;
                case Seikyu18.Model.HorizontalAlignment.Right:
                    return HorizontalAlignment.Right;
                default:
                    throw new PresentationCore.DataConvert.ConverterException();
            }
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(ILayoutControlインターフェース共通)
        /// </summary>
        /// <param name="layoutControl18">変換元</param>
        /// <param name="layoutControl19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected LayoutControlBase ConvertILayoutControl(Seikyu18.Model.LayoutControlBase layoutControl18,
                                                          LayoutControlBase layoutControl19)
        {
            // Both sides are checked, because derived converters pass their source straight
            // through without checking it themselves; this is where a null source first fails for
            // them.
            if (layoutControl18 == null) throw new ArgumentNullException("layoutControl18");
            if (layoutControl19 == null) throw new ArgumentNullException("layoutControl19");

            // Only position (X, Y, Z) and the three display flags are copied here. ID is not, so a
            // converter that needs it, such as ConvertImagePanel, sets it itself.
            layoutControl19.X = layoutControl18.X;
            layoutControl19.Y = layoutControl18.Y;
            layoutControl19.Z = layoutControl18.Z;
            layoutControl19.IsSupplyForm = layoutControl18.IsSupplyForm;
            layoutControl19.ShowOnlyFirstPage = layoutControl18.ShowOnlyFirstPage;
            layoutControl19.ShowOnlyLastPage = layoutControl18.ShowOnlyLastPage;

            return layoutControl19;
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(ISizeEditableインターフェース共通)
        /// </summary>
        /// <param name="sizeEditable18">変換元</param>
        /// <param name="sizeEditable19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected ISizeEditable ConvertISizeEditable(Seikyu18.Model.ISizeEditable sizeEditable18, ISizeEditable sizeEditable19)
        {
            // Both sides must be non-null, otherwise ArgumentNullException is thrown before any
            // property is written.
            if (sizeEditable18 == null) throw new ArgumentNullException("sizeEditable18");
            if (sizeEditable19 == null) throw new ArgumentNullException("sizeEditable19");

            sizeEditable19.Height = sizeEditable18.Height;

            // Width is delegated to ConvertIWideEditable, so a size conversion always covers both
            // Height and Width. The cast is valid because the same instance comes back.
            return (ISizeEditable)ConvertIWideEditable(sizeEditable18, sizeEditable19);
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(IWideEditableインターフェース共通)
        /// </summary>
        /// <param name="wideEditable18">変換元</param>
        /// <param name="wideEditable19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected IWideEditable ConvertIWideEditable(Seikyu18.Model.IWideEditable wideEditable18, IWideEditable wideEditable19)
        {
            // Converters whose target carries only a width call this directly; ConvertRuledLine is
            // one of them.
            if (wideEditable18 == null) throw new ArgumentNullException("wideEditable18");
            if (wideEditable19 == null) throw new ArgumentNullException("wideEditable19");

            wideEditable19.Width = wideEditable18.Width;

            return wideEditable19;
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(IRoundCornerEditableインターフェース共通)
        /// </summary>
        /// <param name="roundCornerEditable18">変換元</param>
        /// <param name="roundCornerEditable19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected IRoundCornerEditable ConvertIRoundCornerEditable(
            Seikyu18.Model.IRoundCornerEditable roundCornerEditable18, IRoundCornerEditable roundCornerEditable19)
        {
            if (roundCornerEditable18 == null) throw new ArgumentNullException("roundCornerEditable18");
            if (roundCornerEditable19 == null) throw new ArgumentNullException("roundCornerEditable19");

            // ConvertLine holds no state, so a fresh instance per call is enough. A null arc on
            // the source becomes a default line with LineType None instead of causing an error.
            var line = new ConvertLine();

            roundCornerEditable19.LeftTopArcLine = line.ConvertLineModel(roundCornerEditable18.LeftTopArcLine);
            roundCornerEditable19.LeftBottomArcLine = line.ConvertLineModel(roundCornerEditable18.LeftBottomArcLine);
            roundCornerEditable19.RightTopArcLine = line.ConvertLineModel(roundCornerEditable18.RightTopArcLine);
            roundCornerEditable19.RightBottomArcLine = line.ConvertLineModel(roundCornerEditable18.RightBottomArcLine);

            return roundCornerEditable19;
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(IRuledLineEditableインターフェース共通)
        /// </summary>
        /// <param name="ruledLineEditable18">変換元</param>
        /// <param name="ruledLineEditable19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected IRuledLineEditable ConvertIRuledLineEditable(Seikyu18.Model.IRuledLineEditable ruledLineEditable18,
                                                               IRuledLineEditable ruledLineEditable19)
        {
            if (ruledLineEditable18 == null) throw new ArgumentNullException("ruledLineEditable18");
            if (ruledLineEditable19 == null) throw new ArgumentNullException("ruledLineEditable19");

            // Each of the four edges is converted on its own, so a null edge on the source becomes
            // a default None line while the others keep their values.
            var line = new ConvertLine();

            ruledLineEditable19.TopLine = line.ConvertLineModel(ruledLineEditable18.TopLine);
            ruledLineEditable19.BottomLine = line.ConvertLineModel(ruledLineEditable18.BottomLine);
            ruledLineEditable19.RightLine = line.ConvertLineModel(ruledLineEditable18.RightLine);
            ruledLineEditable19.LeftLine = line.ConvertLineModel(ruledLineEditable18.LeftLine);

            return ruledLineEditable19;
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(IBackgroundEditableインターフェース共通)
        /// </summary>
        /// <param name="backgroundEditable18">変換元</param>
        /// <param name="backgroundEditable19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected IBackgroundEditable ConvertIBackgroundEditable(
            Seikyu18.Model.IBackgroundEditable backgroundEditable18, IBackgroundEditable backgroundEditable19)
        {
            if (backgroundEditable18 == null) throw new ArgumentNullException("backgroundEditable18");
            if (backgroundEditable19 == null) throw new ArgumentNullException("backgroundEditable19");

            // A null source background becomes transparent white through ConvertColorInfo.
            // UseBackgroundTheme is copied unchanged.
            backgroundEditable19.Background = ConvertColorInfo(backgroundEditable18.Background);
            backgroundEditable19.UseBackgroundTheme = backgroundEditable18.UseBackgroundTheme;

            return backgroundEditable19;
        }

        /// <summary>
        /// Presentationから変換したModelクラスへ変換(IFontEditableインターフェース共通)
        /// </summary>
        /// <param name="fontEditable18">変換元</param>
        /// <param name="fontEditable19">変換後</param>
        /// <returns>Presentationから変換したModelクラス</returns>
        protected IFontEditable ConvertIFontEditable(Seikyu18.Model.IFontEditable fontEditable18,
                                                     IFontEditable fontEditable19)
        {
            if (fontEditable18 == null) throw new ArgumentNullException("fontEditable18");
            if (fontEditable19 == null) throw new ArgumentNullException("fontEditable19");

            // The font name, size and style flags are copied as they are. Color and both
            // alignments go through the converters above. An unmapped alignment throws
            // ConverterException after the earlier fields have already been written to the target.
            fontEditable19.FontName = fontEditable18.FontName;
            fontEditable19.FontSize = fontEditable18.FontSize;
            fontEditable19.IsBold = fontEditable18.IsBold;
            fontEditable19.IsItalic = fontEditable18.IsItalic;
            fontEditable19.IsUnderline = fontEditable18.IsUnderline;
            fontEditable19.Color = ConvertColorInfo(fontEditable18.Color);
            fontEditable19.UseFontTheme = fontEditable18.UseFontTheme;
            fontEditable19.VerticalAlignment = ConvertVerticalAlignment(fontEditable18.VerticalAlignment);
            fontEditable19.HorizontalAlignment = ConvertHorizontalAlignment(fontEditable18.HorizontalAlignment);

            return fontEditable19;
        }
    }
}
