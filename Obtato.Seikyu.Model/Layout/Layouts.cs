using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Obtato.Seikyu.Model.Helpers;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// レイアウト(帳票テンプレート)の基底クラス。データ層がシリアライズして保存する。
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(SectionLayout))]
    [XmlInclude(typeof(TileLayout))]
    public abstract class LayoutBase
    {
        public Guid ID { get; set; }
        public FormType FormType { get; set; }
        public string LayoutName { get; set; }
        public bool UsuallyUse { get; set; }
        public bool CanChange { get; set; }
        public bool Visibility { get; set; }
        public bool Deleted { get; set; }
        public Guid? ImageID { get; set; }
        /// <summary>レイアウトを最後に変更した日時(テンプレートの更新確認に使う)</summary>
        public DateTime LayoutModifiedDate { get; set; }
        public PageSize PageSize { get; set; }
        public double PageHeight { get; set; }
        public double PageWidth { get; set; }
        public ColorInfo LineTheme { get; set; }
        public ColorInfo BackgroundTheme { get; set; }
        public ColorInfo FontTheme { get; set; }

        /// <summary>
        /// レイアウト上のすべての部品を、左詰めパネルと表の中の部品も含めて返す。
        /// </summary>
        public IEnumerable<LayoutControlBase> GetControlsAllWithRecursive()
        {
            return LayoutHelper.GetControlsAllWithRecursive(this);
        }
    }

    /// <summary>
    /// セクションレイアウトのページ。IsEnable が false の 2 ページ目以降は 1 ページ目の部品で印刷する。
    /// </summary>
    [Serializable]
    public class SectionPage
    {
        public SectionPage()
        {
            Controls = new ObservableCollection<LayoutControlBase>();
        }

        public bool IsEnable { get; set; }
        public ObservableCollection<LayoutControlBase> Controls { get; set; }
    }

    /// <summary>
    /// 1 ページ目と 2 ページ目以降(RestPage)を持つレイアウト
    /// </summary>
    [Serializable]
    public class SectionLayout : LayoutBase
    {
        public SectionLayout()
        {
            FirstPage = new SectionPage { IsEnable = true };
            RestPage = new SectionPage();
        }

        public int SectionCount { get; set; }
        public SectionPage FirstPage { get; set; }
        public SectionPage RestPage { get; set; }
    }

    /// <summary>
    /// 一枚の用紙に同じ内容を縦横に並べるレイアウト(宛名ラベルなど)
    /// </summary>
    [Serializable]
    public class TileLayout : LayoutBase
    {
        public TileLayout()
        {
            Controls = new ObservableCollection<LayoutControlBase>();
        }

        public int TileColumnCount { get; set; }
        public int TileRowCount { get; set; }
        public double TopBottomMargin { get; set; }
        public double RightLeftMargin { get; set; }
        public ObservableCollection<LayoutControlBase> Controls { get; set; }
    }

    /// <summary>
    /// レイアウトテンプレートの一覧用情報
    /// </summary>
    [Serializable]
    public class LayoutTemplateInfo
    {
        public Guid ID { get; set; }
        public string LayoutName { get; set; }
        public FormType FormType { get; set; }
        public Guid? ImageID { get; set; }
        public bool UsuallyUse { get; set; }
        public bool CanChange { get; set; }
        public bool Visibility { get; set; }
        public bool Deleted { get; set; }
        public int OrderNo { get; set; }
        public DateTime LayoutModifiedDate { get; set; }
    }
}
