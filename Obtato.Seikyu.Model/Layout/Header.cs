using System;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 住所録ファイルの差出人(自社)情報
    /// </summary>
    [Serializable]
    public class Header
    {
        public string CompanyName { get; set; }
        public string CompanyAddressCode { get; set; }
        public string CompanyAddress1 { get; set; }
        public string CompanyAddress2 { get; set; }
        public string CompanyPhone { get; set; }
    }
}
