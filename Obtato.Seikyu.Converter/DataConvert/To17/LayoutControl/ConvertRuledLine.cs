/*
 * Builds a Seikyu18 RuledLine from a Seikyu16 one. It copies position and page flags, then width
 * only, then the single line through ConvertLine.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;
using Obtato.Seikyu.PresentationCore.Utilities;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    class ConvertRuledLine : ConvertLayoutControlBase
    {
        /// <summary> RuledLineをコンバートする関数 </summary>
        /// <param name="ruledLine16"></param>
        /// <returns></returns>
        internal Seikyu18.Model.RuledLine ConvertRuledLineModel(Seikyu16.Model.RuledLine ruledLine16)
        {
            // The explicit check names ruledLine16, which would otherwise surface as
            // layoutControl16 from ConvertILayoutControl.
            if (ruledLine16 == null)
                throw new ArgumentNullException("ruledLine16");

            Seikyu18.Model.RuledLine ruledLine17 = new Seikyu18.Model.RuledLine();
            ruledLine17 = (Seikyu18.Model.RuledLine)ConvertILayoutControl(ruledLine16, ruledLine17);
            // Only the width copier is used, so no height is carried over for a ruled line.
            ruledLine17 = (Seikyu18.Model.RuledLine)ConvertIWideEditable(ruledLine16, ruledLine17);
            ruledLine17 = (Seikyu18.Model.RuledLine)ConvertILineEditableModel(ruledLine16, ruledLine17);
            return ruledLine17;
        }

        #region Converter

        /// <summary>
        /// <para>17.0に変更された罫線の線種、線色を17.0での型に変換します。</para>
        /// <para>引数にnull参照を与えると失敗します。</para>
        /// </summary>
        /// <param name="lineEditable16"></param>
        /// <param name="lineEditable17"></param>
        /// <returns></returns>
        private ILineEditable ConvertILineEditableModel(Seikyu16.Model.ILineEditable lineEditable16, ILineEditable lineEditable17)
        {
            // Both arguments are checked before the line is written, so a null argument leaves the
            // target unchanged.
            if (lineEditable16 == null)
                throw new ArgumentNullException("lineEditable16");
            if (lineEditable17 == null)
                throw new ArgumentNullException("lineEditable17");

            ConvertLine convertLine = new ConvertLine();

            // A null source line becomes a LineType.None line with the default color, and an
            // unknown line type throws ConverterException.
            lineEditable17.Line = convertLine.ConvertLineModel(lineEditable16.Line);

            return lineEditable17;
        }

        #endregion
    }
}
