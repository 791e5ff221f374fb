/*
 * Maps a Seikyu16 line to a Seikyu18.Model.Line. It converts the color through
 * ConvertLayoutControlBase.ConvertColorInfo, translates the line type and copies UseLineTheme. The
 * base copiers use it for border lines and corner arcs, as do the ruled-line and stack-cell
 * converters.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.PresentationCore.Utilities;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    class ConvertLine
    {
        /// <summary> Lineをコンバートする関数 </summary>
        /// <param name="line16"></param>
        /// <returns></returns>
        internal Seikyu18.Model.Line ConvertLineModel(Seikyu16.Model.Line line16)
        {
            // A null source line is not an error. It becomes a LineType.None line with the default
            // color and the theme turned off, so this method never returns null.
            if (line16 == null)
            {
                return new Line()
                {
                    Color = ConvertLayoutControlBase.ConvertColorInfo(null),
                    LineType = LineType.None,
                    UseLineTheme = false,
                };
            }
            
            // Color goes through the shared converter, so a line whose Color is null also gets the
            // default color, while its type and theme flag are kept.
            Line line17 = new Seikyu18.Model.Line()
            {
                Color = ConvertLayoutControlBase.ConvertColorInfo(line16.Color),
                LineType = ConvertLineType(line16.LineType),
                UseLineTheme = line16.UseLineTheme,
            };

            return line17;
        }

        #region Converter

        /// <summary> ラインの種類を変換します </summary>
        /// <param name="lineType16">変換前オブジェクト</param>
        /// <returns>変換したラインの種類</returns>
        private LineType ConvertLineType(Seikyu16.Model.LineType lineType16)
        {
            // The five known values map by name. Any other value throws ConverterException and
            // stops the conversion of the control that owns the line.
            switch (lineType16)
            {
                case Seikyu16.Model.LineType.Thin:
                    return LineType.Thin;
                case Seikyu16.Model.LineType.None:
                    return LineType.None;
                case Seikyu16.Model.LineType.Dot:
                    return LineType.Dot;
                case Seikyu16.Model.LineType.Dash:
                    return LineType.Dash;
                case Seikyu16.Model.LineType.Thick:
                    return LineType.Thick;
                default:
                    throw new ConverterException();
            }
        }

        #endregion
    }
}
