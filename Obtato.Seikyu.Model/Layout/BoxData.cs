using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// ボックスに表示するデータとその書式。Data には固定の文字、または流し込む項目の LayoutControlType の名前が入る。
    /// </summary>
    [Serializable]
    public class BoxData
    {
        public string Data { get; set; }
        public BoxDataType DataType { get; set; }
        public BoxFormatType FormatType { get; set; }
        public string FormatString { get; set; }
        public bool NumberDisplayComma { get; set; }
        public NegateFormat NumberNegate { get; set; }
        public NumberPrefix NumberPrefix { get; set; }
        public NumberSuffix NumberSuffix { get; set; }
        public string StringPrefix { get; set; }
        public string StringSuffix { get; set; }
    }
}
