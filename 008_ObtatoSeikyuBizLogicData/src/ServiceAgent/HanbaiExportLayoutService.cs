using System.Linq;
using System.Xml.Linq;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 帳票情報ファイル(XML)を書き出すサービス: the layout's file name (its ID), template name,
    /// comment, form type, creator, and the images with their file names and IDs (the image files
    /// are written beside it under their IDs).
    /// </summary>
    public class HanbaiExportLayoutService : IHanbaiExportLayoutService
    {
        public void Serialize(string fileName, HanbaiExportLayoutInfo info)
        {
            var images = info.Images ?? Enumerable.Empty<HanbaiExportLayoutImageInfo>();
            var document = new XDocument(
                new XElement("HanbaiExportLayoutInfo",
                    new XElement("FileName", info.FileName),
                    new XElement("LayoutTemplateName", info.LayoutTemplateName),
                    new XElement("Comment", info.Comment),
                    new XElement("FormType", info.FormType),
                    new XElement("Creater"),
                    new XElement("Images",
                        images.Select(x => new XElement("Image",
                            new XElement("ImageFileName", x.ImageFileName),
                            new XElement("Id", x.Id))))));
            document.Save(fileName);
        }
    }
}
