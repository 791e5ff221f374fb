/*
 * Writes and reads the layout information XML with LINQ to XML. Serialize builds a
 * HanbaiExportLayoutInfo root holding the file name, template name, comment, form type, an empty
 * Creater element and an Images list, then saves it to the given path. Deserialize reads the same
 * element names back, parsing GUIDs and the FormType enum name. The two methods must stay in step,
 * since renaming an element on one side breaks the other.
 */
using System;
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
            // Null Images is written as an empty Images element, so Deserialize always finds that
            // element.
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

        public HanbaiExportLayoutInfo Deserialize(string fileName)
        {
            var root = XDocument.Load(fileName).Root;
            return new HanbaiExportLayoutInfo
            {
                FileName = Guid.Parse((string)root.Element("FileName")),
                LayoutTemplateName = (string)root.Element("LayoutTemplateName"),
                Comment = (string)root.Element("Comment"),
                FormType = (FormType)Enum.Parse(typeof(FormType), (string)root.Element("FormType")),
                Creater = new HanbaiExportLayoutCreaterInfo(),
                Images = root.Element("Images").Elements("Image")
                    .Select(x => new HanbaiExportLayoutImageInfo
                    {
                        ImageFileName = (string)x.Element("ImageFileName"),
                        Id = Guid.Parse((string)x.Element("Id")),
                    })
                    .ToList(),
            };
        }
    }
}
