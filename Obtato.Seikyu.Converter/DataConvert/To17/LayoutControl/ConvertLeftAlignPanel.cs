/*
 * Builds a Seikyu18 LeftAlignPanel from a Seikyu16 one. The base copiers fill position, size,
 * ruled lines, corners, font and background on one new object. HideIfGensenEmpty is then copied,
 * and each child text box is converted by ConvertTextBoxLabel into a fresh collection.
 */
using System;
using System.Linq;
using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    class ConvertLeftAlignPanel : ConvertLayoutControlBase
    {
        /// <summary> LeftAlignPanelをコンバートする関数 </summary>
        /// <param name="leftAlignPanel16"></param>
        /// <returns></returns>
        internal Seikyu18.Model.LeftAlignPanel ConvertLeftAlignPanelModel(Seikyu16.Model.LeftAlignPanel leftAlignPanel16)
        {
            // There is no null check here: a null argument reaches ConvertILayoutControl, which
            // throws ArgumentNullException naming layoutControl16.
            Seikyu18.Model.LeftAlignPanel leftAlignPanel17 = new Seikyu18.Model.LeftAlignPanel();
            leftAlignPanel17 = (Seikyu18.Model.LeftAlignPanel)ConvertILayoutControl(leftAlignPanel16, leftAlignPanel17);
            leftAlignPanel17 = (Seikyu18.Model.LeftAlignPanel)ConvertISizeEditable(leftAlignPanel16, leftAlignPanel17);
            leftAlignPanel17 = (Seikyu18.Model.LeftAlignPanel)ConvertIRuledLineEditable(leftAlignPanel16, leftAlignPanel17);
            leftAlignPanel17 = (Seikyu18.Model.LeftAlignPanel)ConvertIRoundCornerEditable(leftAlignPanel16, leftAlignPanel17);
            leftAlignPanel17 = (Seikyu18.Model.LeftAlignPanel)ConvertIFontEditable(leftAlignPanel16, leftAlignPanel17);
            leftAlignPanel17 = (Seikyu18.Model.LeftAlignPanel)ConvertIBackgroundEditable(leftAlignPanel16, leftAlignPanel17);
            leftAlignPanel17.HideIfGensenEmpty = leftAlignPanel16.HideIfGensenEmpty;

            // The target always gets a new collection, so a null or empty source Controls yields
            // an empty collection rather than null.
            leftAlignPanel17.Controls = new System.Collections.ObjectModel.ObservableCollection<Seikyu18.Model.FormTextBoxBase>();
            if (leftAlignPanel16.Controls != null && leftAlignPanel16.Controls.Any())
            {
                ConvertTextBoxLabel convertTextBoxLabel = new ConvertTextBoxLabel();
                // Children keep their source order. One ConvertTextBoxLabel instance serves all of
                // them.
                foreach (Seikyu16.Model.FormTextBoxBase formTextBoxBase16 in leftAlignPanel16.Controls)
                {
                    leftAlignPanel17.Controls.Add(convertTextBoxLabel.ConvertIFormTextBox(formTextBoxBase16));
                }
            }

            return leftAlignPanel17;
        }
    }
}
