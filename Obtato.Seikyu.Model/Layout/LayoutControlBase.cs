using System;
using System.Xml.Serialization;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// レイアウト部品の基底クラス(位置、重なり順、表示するページ)
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(RuledLine))]
    [XmlInclude(typeof(Square))]
    [XmlInclude(typeof(ImagePanel))]
    [XmlInclude(typeof(SalesPersonSealLayout))]
    [XmlInclude(typeof(LeftAlignPanel))]
    [XmlInclude(typeof(ItemBox))]
    [XmlInclude(typeof(TextBox))]
    [XmlInclude(typeof(Label))]
    [XmlInclude(typeof(PageLabel))]
    [XmlInclude(typeof(CountingLabel))]
    [XmlInclude(typeof(TablePanel))]
    public abstract class LayoutControlBase
    {
        public double X { get; set; }
        public double Y { get; set; }
        public int Z { get; set; }
        public bool IsSupplyForm { get; set; }
        public bool ShowOnlyFirstPage { get; set; }
        public bool ShowOnlyLastPage { get; set; }
    }
}
