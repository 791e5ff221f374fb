using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 保存された画像。Visible が false の画像は一覧で選べない(サムネイルなど)。
    /// </summary>
    [Serializable]
    public class Image
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public byte[] ImageData { get; set; }
        public ImageUseType UseType { get; set; }
        public bool Visible { get; set; }
    }
}
