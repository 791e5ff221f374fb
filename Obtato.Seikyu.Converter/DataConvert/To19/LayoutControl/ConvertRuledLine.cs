/*
 * Converts a Seikyu18 ruled line into the target model. Position and flags come from the base
 * class, then the width, then its single line through ConvertLine. A null source throws
 * ArgumentNullException before any target is created.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using System;
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 罫線　クラス
    /// </summary>
    internal class ConvertRuledLine : ConvertLayoutControlBase
    {
        /// <summary>
        /// 18の罫線を19の罫線へ変換
        /// </summary>
        /// <param name="ruledLine18">変換前の罫線</param>
        /// <returns>変換後の罫線</returns>
        internal RuledLine ConvertRuledLineModel(Seikyu18.Model.RuledLine ruledLine18)
        {
            if (ruledLine18 == null) throw new ArgumentNullException("ruledLine18");

            var ruledLine19 = new RuledLine();
            ruledLine19 = (RuledLine)ConvertILayoutControl(ruledLine18, ruledLine19);
            // Only Width is copied, through ConvertIWideEditable rather than ConvertISizeEditable,
            // so no Height is transferred.
            ruledLine19 = (RuledLine)ConvertIWideEditable(ruledLine18, ruledLine19);
            ruledLine19 = (RuledLine)ConvertILineEditableModel(ruledLine18, ruledLine19);

            return ruledLine19;
        }

        /// <summary>
        /// 18の罫線ILineEditableから19の罫線ILineEditableへ変換
        /// </summary>
        /// <param name="lineEditable18">変換前の罫線ILineEditable</param>
        /// <param name="lineEditable19">変換後の罫線ILineEditable</param>
        /// <returns>19の罫線ILineEditable</returns>
        private ILineEditable ConvertILineEditableModel(Seikyu18.Model.ILineEditable lineEditable18, ILineEditable lineEditable19)
        {
            // Both sides are checked even though the caller has already checked the source, so
            // this step also fails clearly when used on its own.
            if (lineEditable18 == null) throw new ArgumentNullException("lineEditable18");
            if (lineEditable19 == null) throw new ArgumentNullException("lineEditable19");

            var line = new ConvertLine();

            // A null Line on the source becomes a default line with LineType None.
            lineEditable19.Line = line.ConvertLineModel(lineEditable18.Line);

            return lineEditable19;
        }
    }
}
