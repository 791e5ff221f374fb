/*
 * Converts a Seikyu18 seal layout into the target model. It uses the base steps for position,
 * size, corner arcs and background, plus its own steps for stacked-cell lines and text
 * orientation, and then copies Count. Each shown step writes different properties, so their order
 * only decides which exception surfaces first. There is no null check up front, so a null source
 * fails with ArgumentNullException inside ConvertILayoutControl.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using System;
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 担印　クラス
    /// </summary>
    internal class ConvertSalesPersonSealLayout : ConvertLayoutControlBase
    {
        /// <summary>
        /// 18の担印から19の担印へ変換
        /// </summary>
        /// <param name="salesPersonSealLayout18">変換前の担印</param>
        /// <returns>変換後の担印</returns>
        internal SalesPersonSealLayout ConvertSalesPersonSealLayoutModel(
            Seikyu18.Model.SalesPersonSealLayout salesPersonSealLayout18)
        {
            var salesPersonSealLayout19 = new SalesPersonSealLayout();

            salesPersonSealLayout19 = (SalesPersonSealLayout)ConvertILayoutControl(salesPersonSealLayout18,
                                                                                   salesPersonSealLayout19);
            salesPersonSealLayout19 = (SalesPersonSealLayout)ConvertISizeEditable(salesPersonSealLayout18,
                                                                                  salesPersonSealLayout19);
            salesPersonSealLayout19 = (SalesPersonSealLayout)ConvertIRoundCornerEditable(salesPersonSealLayout18,
                                                                                         salesPersonSealLayout19);
            // This local step also converts the four edge lines, so the base
            // ConvertIRuledLineEditable is not called separately here.
            salesPersonSealLayout19 = (SalesPersonSealLayout)ConvertIStackCellRuledLineEditable(
                salesPersonSealLayout18,
                salesPersonSealLayout19);
            salesPersonSealLayout19 = (SalesPersonSealLayout)ConvertIBackgroundEditable(salesPersonSealLayout18,
                                                                                        salesPersonSealLayout19);

            // Count is copied as is, with no range check.
            salesPersonSealLayout19.Count = salesPersonSealLayout18.Count;
            salesPersonSealLayout19.StringOrientation =
                ConvertStringOrientation(salesPersonSealLayout18.StringOrientation);

            return salesPersonSealLayout19;
        }

        /// <summary>
        /// 18の担印IStackCellRuledLineEditableから19の担印IStackCellRuledLineEditableへ変換
        /// </summary>
        /// <param name="stackCellRuledLineEditable18">変換前の担印IStackCellRuledLineEditable</param>
        /// <param name="stackCellRuledLineEditable19">変換後の担印IStackCellRuledLineEditable</param>
        /// <returns>19の担印IStackCellRuledLineEditable</returns>
        private IStackCellRuledLineEditable ConvertIStackCellRuledLineEditable(
            Seikyu18.Model.IStackCellRuledLineEditable stackCellRuledLineEditable18, IStackCellRuledLineEditable stackCellRuledLineEditable19)
        {
            // Both sides must be non-null. A null target would otherwise fail at the VerticalLine
            // assignment with NullReferenceException instead of ArgumentNullException.
            if (stackCellRuledLineEditable18 == null) throw new ArgumentNullException("stackCellRuledLineEditable18");
            if (stackCellRuledLineEditable19 == null) throw new ArgumentNullException("stackCellRuledLineEditable19");

            var line = new ConvertLine();

            // The divider line is converted first; a null divider becomes a default None line.
            stackCellRuledLineEditable19.VerticalLine = line.ConvertLineModel(stackCellRuledLineEditable18.VerticalLine);

            // The four outer edges are delegated to the base helper. The cast back is valid
            // because that helper returns the same instance it was given.
            return (IStackCellRuledLineEditable)ConvertIRuledLineEditable(stackCellRuledLineEditable18,
                                                                          stackCellRuledLineEditable19);
        }

        /// <summary>
        /// 18の文字の向きから19の文字の向きへ変換
        /// </summary>
        /// <param name="stringOrientation18">文字の向き</param>
        /// <returns>変換後の文字の向き</returns>
        private StringOrientation ConvertStringOrientation(
            Seikyu18.Model.StringOrientation stringOrientation18)
        {
            var convertStringOrientation = stringOrientation18;
            // Only Horizontal and Vertical are mapped; any other value throws ConverterException.
            // This runs after all other properties are filled, so the partly built target is lost
            // along with the exception.
            switch (convertStringOrientation)
            {
                case Seikyu18.Model.StringOrientation.Horizontal:
                    return StringOrientation.Horizontal;
                case Seikyu18.Model.StringOrientation.Vertical:
                    return StringOrientation.Vertical;
                default:
                    throw new PresentationCore.DataConvert.ConverterException();
            }
        }
    }
}
