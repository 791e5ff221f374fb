/*
 * Builds a target left-align panel from a Seikyu18 one. It runs the base steps for position, size,
 * ruled lines, corner arcs, font and background, copies HideIfGensenEmpty, and converts each child
 * text control through ConvertTextBoxLabel. There is no null check up front, so a null source
 * fails with ArgumentNullException inside ConvertILayoutControl.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using System.Linq;
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 左寄領域　クラス
    /// </summary>
    internal class ConvertLeftAlignPanel : ConvertLayoutControlBase
    {
        /// <summary>
        /// 18の左寄領域から19の左寄領域へ変換
        /// </summary>
        /// <param name="leftAlignPanel18">変換前の左寄領域</param>
        /// <returns>変換後の左寄領域</returns>
        internal LeftAlignPanel ConvertLeftAlignPanelModel(Seikyu18.Model.LeftAlignPanel leftAlignPanel18)
        {
            var leftAlignPanel19 = new LeftAlignPanel();

            leftAlignPanel19 = (LeftAlignPanel)ConvertILayoutControl(leftAlignPanel18, leftAlignPanel19);
            leftAlignPanel19 = (LeftAlignPanel)ConvertISizeEditable(leftAlignPanel18, leftAlignPanel19);
            leftAlignPanel19 = (LeftAlignPanel)ConvertIRuledLineEditable(leftAlignPanel18, leftAlignPanel19);
            leftAlignPanel19 = (LeftAlignPanel)ConvertIRoundCornerEditable(leftAlignPanel18, leftAlignPanel19);
            leftAlignPanel19 = (LeftAlignPanel)ConvertIFontEditable(leftAlignPanel18, leftAlignPanel19);
            leftAlignPanel19 = (LeftAlignPanel)ConvertIBackgroundEditable(leftAlignPanel18, leftAlignPanel19);

            leftAlignPanel19.HideIfGensenEmpty = leftAlignPanel18.HideIfGensenEmpty;

            // Controls always gets a new empty collection before the early return. A null or empty
            // source list therefore yields an empty, non-null collection rather than null.
            leftAlignPanel19.Controls = new System.Collections.ObjectModel.ObservableCollection<FormTextBoxBase>();
            if (leftAlignPanel18.Controls == null || !leftAlignPanel18.Controls.Any())
            {
                return leftAlignPanel19;
            }
            var textBoxLabel = new ConvertTextBoxLabel();
            // Children are added in source order, one converted control for each source entry, so
            // a source holding three controls yields three.
            foreach (var control18 in leftAlignPanel18.Controls)
            {
                leftAlignPanel19.Controls.Add(textBoxLabel.ConvertIFormTextBox(control18));
            }

            return leftAlignPanel19;
        }
    }
}
