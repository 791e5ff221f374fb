using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// レイアウト部品の基底クラス(位置、重なり順、表示するページ)
    /// </summary>
    [Serializable]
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
