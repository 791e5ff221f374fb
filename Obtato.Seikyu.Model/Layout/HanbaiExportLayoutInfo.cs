using System;
using System.Collections.Generic;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 販売向けにレイアウトを書き出すときの帳票情報ファイルの内容
    /// </summary>
    [Serializable]
    public class HanbaiExportLayoutInfo
    {
        public Guid FileName { get; set; }
        public string LayoutTemplateName { get; set; }
        public string Comment { get; set; }
        public FormType FormType { get; set; }
        public HanbaiExportLayoutCreaterInfo Creater { get; set; }
        public IEnumerable<HanbaiExportLayoutImageInfo> Images { get; set; }
    }

    /// <summary>
    /// 書き出したレイアウトの作成者情報
    /// </summary>
    [Serializable]
    public class HanbaiExportLayoutCreaterInfo
    {
    }

    /// <summary>
    /// 書き出したレイアウトが使う画像
    /// </summary>
    [Serializable]
    public class HanbaiExportLayoutImageInfo
    {
        public string ImageFileName { get; set; }
        public Guid Id { get; set; }
    }
}
