/*
 * Converts a Seikyu18 square by running the base steps for position, size, corner arcs, border
 * lines and background on a new target. No font, child controls or ID are copied. A null source
 * throws ArgumentNullException from ConvertILayoutControl.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 四角形　クラス
    /// </summary>
    internal class ConvertSquare : ConvertLayoutControlBase
    {
        /// <summary>
        /// 18の四角形から19の四角形へ変換
        /// </summary>
        /// <param name="square18">変換前の四角形</param>
        /// <returns>変換後の四角形</returns>
        internal Square ConvertSquareModel(
            Seikyu18.Model.Square square18)
        {
            var square19 = new Square();

            square19 = (Square)ConvertILayoutControl(square18, square19);
            square19 = (Square)ConvertISizeEditable(square18, square19);
            // Corner arcs and edges write separate properties, so converting the arcs before the
            // edges gives the same result as the reverse order.
            square19 = (Square)ConvertIRoundCornerEditable(square18, square19);
            square19 = (Square)ConvertIRuledLineEditable(square18, square19);
            square19 = (Square)ConvertIBackgroundEditable(square18, square19);

            return square19;
        }
    }
}
