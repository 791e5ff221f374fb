/*
 * Builds a Seikyu18.Model.ImagePanel from a Seikyu16 one. It runs one new object through the base
 * class's copiers for position, size, ruled lines and round corners in turn, then copies the ID.
 */
using System;
using Obtato.Seikyu.Converter.Seikyu16.Model;
using Obtato.Seikyu.Converter.Seikyu18.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.DataConvert.To17.LayoutControl
{
    class ConvertImagePanel : ConvertLayoutControlBase
    {
        /// <summary> ImagePanelをコンバートする関数 </summary>
        /// <param name="imagePanel16"></param>
        /// <returns></returns>
        internal Seikyu18.Model.ImagePanel ConvertImagePanelModel(Seikyu16.Model.ImagePanel imagePanel16)
        {
            // The null check comes before any copying, so a null argument leaves no partly filled
            // object behind.
            if (imagePanel16 == null)
                throw new ArgumentNullException("imagePanel16");

            Seikyu18.Model.ImagePanel imagePanel17 = new Seikyu18.Model.ImagePanel();
            // Each copier fills the object it is given and returns that same object typed as a
            // base or interface, which is why the result is cast back.
            imagePanel17 = (Seikyu18.Model.ImagePanel)ConvertILayoutControl(imagePanel16, imagePanel17);
            imagePanel17 = (Seikyu18.Model.ImagePanel)ConvertISizeEditable(imagePanel16, imagePanel17);
            imagePanel17 = (Seikyu18.Model.ImagePanel)ConvertIRuledLineEditable(imagePanel16, imagePanel17);
            imagePanel17 = (Seikyu18.Model.ImagePanel)ConvertIRoundCornerEditable(imagePanel16, imagePanel17);
            // The ID is set separately because none of the base copiers carries it over.
            imagePanel17.ID = imagePanel16.ID;


            return imagePanel17;
        }
    }
}
