using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 宛名出力モジュールに渡す宛先 1 件。
    /// </summary>
    [Serializable]
    public class Person
    {
        /// <summary>姓(得意先コード)</summary>
        public string Code { get; set; }
        /// <summary>名(担当者名)</summary>
        public string Name { get; set; }
        /// <summary>敬称</summary>
        public string Suffix { get; set; }
        /// <summary>連絡先タイプ</summary>
        public string ContactType { get; set; }
        public string OfficeAddressCode { get; set; }
        public string OfficeAddress1 { get; set; }
        public string OfficeAddress2 { get; set; }
        public string OfficePhone { get; set; }
        public string OfficeFAX { get; set; }
        public string OfficeMemo { get; set; }
        /// <summary>取引先名</summary>
        public string Oranization { get; set; }
        public string OranizationHurigana { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
    }
}
