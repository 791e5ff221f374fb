/*
 * Builds a Seikyu18 SalesPersonSealLayout from a Seikyu16 one. It chains the base copiers for
 * position, size, corner arcs and background with a local copier for the stack-cell lines, then
 * copies Count and converts StringOrientation. The local copier sets VerticalLine itself and
 * passes the four border lines to ConvertIRuledLineEditable. That method returns the same object
 * it received, so its result can be cast back. Each enum conversion here throws ConverterException
 * for a value outside the known ones.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    class ConvertSalesPersonSealLayout : ConvertLayoutControlBase
    {
        /// <summary> SalesPersonSealLayoutをコンバートする関数 </summary>
        /// <param name="salesPersonSealLayout16"></param>
        /// <returns></returns>
        internal Seikyu18.Model.SalesPersonSealLayout ConvertSalesPersonSealLayoutModel(Seikyu16.Model.SalesPersonSealLayout salesPersonSealLayout16)
        {
            // There is no null check: a null source fails in ConvertILayoutControl with
            // ArgumentNullException naming layoutControl16.
            Seikyu18.Model.SalesPersonSealLayout SalesPersonSealLayout17 = new Seikyu18.Model.SalesPersonSealLayout();
            SalesPersonSealLayout17 = (Seikyu18.Model.SalesPersonSealLayout)ConvertILayoutControl(salesPersonSealLayout16, SalesPersonSealLayout17);
            SalesPersonSealLayout17 = (Seikyu18.Model.SalesPersonSealLayout)ConvertISizeEditable(salesPersonSealLayout16, SalesPersonSealLayout17);
            SalesPersonSealLayout17 = (Seikyu18.Model.SalesPersonSealLayout)ConvertIRoundCornerEditable(salesPersonSealLayout16, SalesPersonSealLayout17);
            // This step covers the four border lines as well, through ConvertIRuledLineEditable,
            // so no separate ruled-line call is made.
            SalesPersonSealLayout17 = (Seikyu18.Model.SalesPersonSealLayout)ConvertIStackCellRuledLineEditable(salesPersonSealLayout16, SalesPersonSealLayout17);
            SalesPersonSealLayout17 = (Seikyu18.Model.SalesPersonSealLayout)ConvertIBackgroundEditable(salesPersonSealLayout16, SalesPersonSealLayout17);

            // Count is copied as is, with no range check.
            SalesPersonSealLayout17.Count = salesPersonSealLayout16.Count;
            SalesPersonSealLayout17.StringOrientation = ConvertStringOrientation(salesPersonSealLayout16.StringOrientation);

            return SalesPersonSealLayout17;
        }

        #region Converter

        /// <summary>
        /// この関数で17.0での型に変換できない場合は失敗する。
        /// </summary>
        /// <param name="stackCellRuledLineEditable16"></param>
        /// <param name="stackCellRuledLineEditable17"></param>
        /// <returns></returns>
        private Seikyu18.Model.IStackCellRuledLineEditable ConvertIStackCellRuledLineEditable(Seikyu16.Model.IStackCellRuledLineEditable stackCellRuledLineEditable16, Seikyu18.Model.IStackCellRuledLineEditable stackCellRuledLineEditable17)
        {
            if (stackCellRuledLineEditable16 == null)
                throw new ArgumentNullException("stackCellRuledLineEditable16");
            if (stackCellRuledLineEditable17 == null)
                throw new ArgumentNullException("stackCellRuledLineEditable17");


            ConvertLine convertLine = new ConvertLine();
            // The vertical line is converted like any other line, so a null one becomes a
            // LineType.None line rather than null.
            stackCellRuledLineEditable17.VerticalLine = convertLine.ConvertLineModel(stackCellRuledLineEditable16.VerticalLine);

            // The cast back holds because ConvertIRuledLineEditable returns the object it was
            // passed, which is the stack-cell target.
            return (Seikyu18.Model.IStackCellRuledLineEditable)ConvertIRuledLineEditable(stackCellRuledLineEditable16, stackCellRuledLineEditable17);
        }

        /// <summary>
        /// この関数で17.0での型に変換できない場合は失敗する。
        /// </summary>
        /// <param name="stringOrientation16"></param>
        /// <returns></returns>
        private Seikyu18.Model.StringOrientation ConvertStringOrientation(Seikyu16.Model.StringOrientation stringOrientation16)
        {
            // Only Horizontal and Vertical map across. Any other value throws ConverterException,
            // which aborts the whole layout conversion.
            switch (stringOrientation16)
            {
                //横
                case Seikyu16.Model.StringOrientation.Horizontal:
                    return Seikyu18.Model.StringOrientation.Horizontal;
                //縦
                case Seikyu16.Model.StringOrientation.Vertical:
                    return Seikyu18.Model.StringOrientation.Vertical;
                default:
                    throw new Seikyu.PresentationCore.DataConvert.ConverterException();
            }
        }

        #endregion
    }
}
