/*
 * Builds a target-model image panel from a Seikyu18 image panel. It creates an empty target and
 * passes it through the shared base-class steps in turn: position and page flags, size, the four
 * border lines and the four corner arcs. It then copies the ID. A null source is rejected up
 * front, before any target is created.
 */
namespace Obtato.Seikyu.Converter.DataConvert.To19.LayoutControl
{
    using System;
    using Converter.Seikyu20.Model;

    /// <summary>
    /// 画像(ロゴ、印鑑画像、スタンプ、背景画像)　クラス
    /// </summary>
    internal class ConvertImagePanel : ConvertLayoutControlBase
    {
        /// <summary>
        /// 18の画像(ロゴ、印鑑画像、スタンプ、背景画像)から19の画像(ロゴ、印鑑画像、スタンプ、背景画像)へ変換
        /// </summary>
        /// <param name="imagePanel18">変換前の画像(ロゴ、印鑑画像、スタンプ、背景画像)</param>
        /// <returns>変換後の画像(ロゴ、印鑑画像、スタンプ、背景画像)</returns>
        internal ImagePanel ConvertImagePanelModel(Seikyu18.Model.ImagePanel imagePanel18)
        {
            if (imagePanel18 == null) throw new ArgumentNullException("imagePanel18");

            var imagePanel19 = new ImagePanel();
            // Each base step writes into the same instance and returns it typed as a base class or
            // interface, so the cast back to ImagePanel only re-types that same object.
            imagePanel19 = (ImagePanel)ConvertILayoutControl(imagePanel18, imagePanel19);
            imagePanel19 = (ImagePanel)ConvertISizeEditable(imagePanel18, imagePanel19);
            imagePanel19 = (ImagePanel)ConvertIRuledLineEditable(imagePanel18, imagePanel19);
            imagePanel19 = (ImagePanel)ConvertIRoundCornerEditable(imagePanel18, imagePanel19);

            // None of the shared steps called above copy ID, so it is set here after them.
            imagePanel19.ID = imagePanel18.ID;

            return imagePanel19;
        }
    }
}
