/*
 * Converts a Seikyu18 line (color, line type and theme flag) into the target line model. The base
 * class and other converters use it for border edges, corner arcs, stacked-cell dividers and
 * single lines. It holds no state, so callers create a new instance wherever they need one.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 線　クラス
    /// </summary>
    internal class ConvertLine
    {
        /// <summary>
        /// 18の線から19の線へ変換します
        /// </summary>
        /// <param name="line18">変換前の線</param>
        /// <returns>変換後の線</returns>
        internal Line ConvertLineModel(Seikyu18.Model.Line line18)
        {
            // A null source yields a default line with a transparent white color, LineType None
            // and UseLineTheme false, so an absent border or arc converts without error.
            if (line18 == null) return new Line { Color = ConvertLayoutControlBase.ConvertColorInfo(null), LineType = LineType.None, UseLineTheme = false };

            // Color goes through ConvertColorInfo, so a line whose own color is null still ends up
            // with transparent white rather than null.
            var line19 = new Line
                             {
                                 Color = ConvertLayoutControlBase.ConvertColorInfo(line18.Color),
                                 LineType = ConvertLineType(line18.LineType),
                                 UseLineTheme = line18.UseLineTheme
                             };

            return line19;
        }

        /// <summary>
        /// 18の線の種類から19の線の種類へ変換します
        /// </summary>
        /// <param name="lineType18">変換前の線の種類</param>
        /// <returns>変換後の線の種類</returns>
        private LineType ConvertLineType(Seikyu18.Model.LineType lineType18)
        {
            // Mapped by member name across the five types Thin, None, Dot, Dash and Thick. Any
            // other value throws ConverterException, which propagates through every caller that
            // converts lines.
            switch (lineType18)
            {
                case Seikyu18.Model.LineType.Thin:
                    return LineType.Thin;
                case Seikyu18.Model.LineType.None:
                    return LineType.None;
                case Seikyu18.Model.LineType.Dot:
                    return LineType.Dot;
                case Seikyu18.Model.LineType.Dash:
                    return LineType.Dash;
                case Seikyu18.Model.LineType.Thick:
                    return LineType.Thick;
                default:
                    throw new PresentationCore.DataConvert.ConverterException();
            }
        }
    }
}
